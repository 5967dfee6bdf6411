/*
 * Sends the player back one menu screen when menu input is enabled, on click or on Escape release
 * under DeviceUtils.IsAndroid or IsWP8.
 */
using UnityEngine;

public class MenuManagerGoBack : MonoBehaviour {

	private void AttemptToGoBack()
	{
		if (MenuManager.MenuInputEnabled) {
			MenuManager.GoBack();
		}
	}

	void OnClick(){
		AttemptToGoBack();
	}
	
    void Update() {
		if (DeviceUtils.IsAndroid || DeviceUtils.IsWP8) {
			if (Input.GetKeyUp(KeyCode.Escape)) {
				AttemptToGoBack();
			}
		}
    }
}
