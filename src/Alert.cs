using UnityEngine;

/// <summary>
/// Native dialogs. Buttons answer by calling the named method on the GameObject named
/// callbackObject; an empty method name means the button only closes the dialog.
/// </summary>
public class Alert
{
	public static void ShowInfoAlert(string title, string message, string button)
	{
		if (DeviceUtils.IsAndroid) {
			AndroidAlerts.ShowDialogOK(title, message, button);
		} else {
			LogUnshown(title, message);
		}
	}
	
	public static void ShowInfoAlert(string title, string message, string button, string callbackObject, string callbackMethod)
	{
		if (string.IsNullOrEmpty(callbackObject) || string.IsNullOrEmpty(callbackMethod)) {
			ShowInfoAlert(title, message, button);
		} else if (DeviceUtils.IsAndroid) {
			AndroidAlerts.ShowDialogOK(title, message, button, callbackObject, callbackMethod);
		} else {
			LogUnshown(title, message);
		}
	}
	
	/// <summary>
	/// The cancel button comes first, as on iOS; each of the two buttons has its own callback.
	/// </summary>
	public static void ShowConfirmAlert(string title, string message, string cancelButton, string okButton,
		string callbackObject, string cancelMethod, string okMethod)
	{
		if (DeviceUtils.IsAndroid) {
			AndroidAlerts.ShowDialog(title, message, okButton, cancelButton, string.Empty, callbackObject, okMethod, cancelMethod, string.Empty);
		} else {
			LogUnshown(title, message);
		}
	}
	
	/// <summary>
	/// Button n calls method n. The first is the cancel button and the second the confirming one.
	/// </summary>
	public static void ShowComplexAlert(string title, string message, string button1, string button2, string button3,
		string callbackObject, string method1, string method2, string method3)
	{
		if (DeviceUtils.IsAndroid) {
			AndroidAlerts.ShowDialogComplex(title, message, button2, button1, button3, callbackObject, method2, method1, method3);
		} else {
			LogUnshown(title, message);
		}
	}
	
	static void LogUnshown(string title, string message)
	{
		Debug.LogWarning("No native dialog on " + Application.platform + ": " + title + " - " + message);
	}
}
