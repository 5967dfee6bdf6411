/*
 * Turns a release of the Escape key, which Unity also reports for the hardware back button, into
 * quitting on Android and Windows Phone 8 and removes itself elsewhere. Without confirmation it
 * quits at once. With confirmation it interrupts any HandyHint and shows a confirm alert, but only
 * while menu or title input is enabled. The alert reports back by GameObject name and method name
 * to CancelQuit or ConfirmQuit.
 */
using UnityEngine;

public class TerminateWithBackButton : MonoBehaviour {
	
	public bool showConfirmDialog = false;

	void Awake()
	{
		// Only required on Android and Windows Phone platforms
		if(!DeviceUtils.IsAndroid && !DeviceUtils.IsWP8){
			// Destroys only this component, leaving the GameObject in place.
			Destroy (this);
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp (KeyCode.Escape)) {
			if (!showConfirmDialog) {
				Application.Quit ();
			}
			else {
				if (MenuManager.MenuInputEnabled || MenuManager.TitleScreenInputEnabled) {
					// Pauses the hand hint so it does not run behind the alert.
					HandyHint handyHint = FindObjectOfType (typeof(HandyHint)) as HandyHint;

					if (handyHint != null) {
						handyHint.InteruptHandHint ();
					}

					// The title is empty except on Windows Phone 8; the callbacks are found by
					// this GameObject's name, so it must stay unique.
					Alert.ShowConfirmAlert(DeviceUtils.IsWP8 ? Strings.QuitTitle : string.Empty, Strings.QuitMessage, Strings.Cancel, Strings.InfoDialogDismiss, gameObject.name, "CancelQuit", "ConfirmQuit");
				}
			}
		}
	}

	void CancelQuit()
	{
		// Lets the hand hint resume after the alert is dismissed without quitting.
		HandyHint handyHint = FindObjectOfType (typeof(HandyHint)) as HandyHint;
		
		if (handyHint != null) {
			handyHint.CheckToRetriggerHandHint ();
		}
	}

	void ConfirmQuit()
	{
		Application.Quit();
	}
}
