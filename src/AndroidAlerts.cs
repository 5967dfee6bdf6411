using UnityEngine;

/// <summary>
/// Each method asks the configured activity class to show the dialog. Callers must only reach these
/// on an Android player, since AndroidJavaClass needs the Android Java runtime.
/// </summary>
public class AndroidAlerts {
#region alerts
	/// <summary>
	/// Shows an AndroidAlert Dialog with the specified title, message and buttons.
	/// </summary>
	/// <param name='title'>
	/// Title of the alert, large white bold text.
	/// </param>
	/// <param name='message'>
	/// Message of the alert, smaller light grey text.  Optional parameter, set to empty string ""
	/// if unused.
	/// </param>
	/// <param name='okButton'>
	/// Text for "okay" button that closes the alert. Set to empty
	/// string if unused.
	/// </param>
	public static void ShowDialogOK(string title, string message, string okButton) {
		// The activity name is read from settings on every call, so a changed setting applies to
		// the next dialog. The using block disposes the Java class handle once the call returns.
		using (AndroidJavaClass activity = new AndroidJavaClass(GameConfiguration.GetGameSettings<GameSettingsAndroid>().activityName)) {
			// CallStatic picks the Java static method by name and argument count and types. Any
			// change to the name or argument order here must match the activity, or it fails at
			// runtime rather than at compile time.
			activity.CallStatic("ShowDialogOK", title, message, okButton);
		}
	}
	
	/// <summary>
	/// Shows an AndroidAlert Dialog with the specified title, message and buttons.
	/// </summary>
	/// <param name='title'>
	/// Title of the alert, large white bold text.
	/// </param>
	/// <param name='message'>
	/// Message of the alert, smaller light grey text.  Optional parameter, set to empty string ""
	/// if unused.
	/// </param>
	/// <param name='okButton'>
	/// Text for "okay" button that closes the alert and calls the callback. Set to empty
	/// string if unused.
	/// </param>
	/// <param name='callbackObj'>
	/// GameObject to use as a callback from the native dialog.  Can be arbitrary gameobject, 
	/// but must support the callbackFunc method
	/// </param>
	/// <param name='callbackFunc'>
	/// Method to call on the specified callbackObj
	/// </param>
	public static void ShowDialogOK(string title, string message, string okButton, string callbackObj, string callbackFunc) {
		using (AndroidJavaClass activity = new AndroidJavaClass(GameConfiguration.GetGameSettings<GameSettingsAndroid>().activityName)) {
			// This has the same Java name as the three-string call, so only the argument count
			// selects the overload with callbacks.
			activity.CallStatic("ShowDialogOK", title, message, okButton, callbackObj, callbackFunc);
		}
	}
	
	/// <summary>
	/// Shows an AndroidAlert Dialog with the specified title, message and buttons. Callback is called if the user hits anything besides
	/// the cancel button.
	/// </summary>
	/// <param name='title'>
	/// Title of the alert, large white bold text.
	/// </param>
	/// <param name='message'>
	/// Message of the alert, smaller light grey text.  Optional parameter, set to empty string ""
	/// if unused.
	/// </param>
	/// <param name='okButton'>
	/// Text for "okay" button that closes the alert and calls the callback. Set to empty
	/// string if unused.
	/// </param>
	/// <param name='cancelButton'>
	/// Text for a cancel button, after user hits cancelButton no callback is supplied.  Set to empty
	/// string if unused.
	/// </param>
	/// <param name='callbackObj'>
	/// GameObject to use as a callback from the native dialog.  Can be arbitrary gameobject, 
	/// but must support the callbackFunc method
	/// </param>
	/// <param name='callbackFunc'>
	/// Method to call on the specified callbackObj.
	/// </param>
	public static void ShowDialogOKCancel(string title, string message, string okButton, string cancelButton, string callbackObj, string callbackFunc) {
		using (AndroidJavaClass activity = new AndroidJavaClass(GameConfiguration.GetGameSettings<GameSettingsAndroid>().activityName)) {
			// The callback object and method are passed as plain names, not references. Renaming
			// the scene object or method breaks the link with no compile error.
			activity.CallStatic("ShowDialogOKCancel", title, message, okButton, cancelButton, callbackObj, callbackFunc);
		}
	}

	/// <summary>
	/// Shows an AndroidAlert Dialog with the specified title, message and buttons. Either the success, failure
	/// or alt callback are called depending on which button the user presses.  Any of these buttons can be configured
	/// to have empty text/no callback if you don't want to use them.
	/// </summary>
	/// <param name='title'>
	/// Title of the alert, large white bold text.
	/// </param>
	/// <param name='message'>
	/// Message of the alert, smaller light grey text.  Optional parameter, set to empty string ""
	/// if unused.
	/// </param>
	/// <param name='okButton'>
	/// Text for "okay" button.  Set to empty
	/// string if unused.
	/// </param>
	/// <param name='cancelButton'>
	/// Text for a cancel button.  Set to empty
	/// string if unused.
	/// </param>
	/// <param name='altButton'>
	/// Text for an alternative button.  Set to empty
	/// string if unused.
	/// </param>
	/// <param name='callbackObj'>
	/// GameObject to use as a callback from the native dialog.  Can be arbitrary gameobject, 
	/// but must support the callback methods.  This is the object that callbackSuccessFunc, callbackFailureFunc,
	/// and callBackAltFunc are called on.
	/// </param>
	/// <param name='callbackSuccessFunc'>
	/// Method to call on the specified callbackObj, on success.
	/// </param>
	/// <param name='callbackFailureFunc'>
	/// Method to call on the specified callbackObj, on failure.
	/// </param>
	/// <param name='callBackAltFunc'>
	/// Method to call on the specified callbackObj, on alt.
	/// </param>
	public static void ShowDialogComplex(string title, string message, string okButton, string cancelButton, string altButton, string callbackObj,
		string callbackSuccessFunc, string callbackFailureFunc, string callBackAltFunc) {
		
		using (AndroidJavaClass activity = new AndroidJavaClass(GameConfiguration.GetGameSettings<GameSettingsAndroid>().activityName)) {
			activity.CallStatic("ShowDialogComplex", title, message, okButton, cancelButton, altButton, callbackObj, callbackSuccessFunc, callbackFailureFunc, callBackAltFunc);
		}
	}
	
	/// <summary>
	/// This takes the same arguments as ShowDialogComplex but calls a different Java method, so the
	/// two cannot be merged.
	/// </summary>
	public static void ShowDialog(string title, string message, string okButton, string cancelButton, string altButton, string callbackObj,	
		string callbackSuccessFunc, string callbackFailureFunc, string callbackAltFunc) {
		
		using (AndroidJavaClass activity = new AndroidJavaClass(GameConfiguration.GetGameSettings<GameSettingsAndroid>().activityName)) {
			// The callback names follow the same order as the button texts: ok, cancel, alt.
			activity.CallStatic("ShowDialog", title, message, okButton, cancelButton, altButton, callbackObj, callbackSuccessFunc, callbackFailureFunc, callbackAltFunc);
		}
	}
#endregion

}
