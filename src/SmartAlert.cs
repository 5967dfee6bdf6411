using UnityEngine;

/// <summary>
/// An OK/Cancel dialog that can be polled from a coroutine. It lives on its own GameObject, which
/// the native dialog answers by name; GetResponseAndDie destroys it.
/// </summary>
public class SmartAlert : MonoBehaviour
{
	public enum State
	{
		Waiting,
		OK,
		Cancel,
	}
	
	private static int alertCount;
	
	private string heading;
	private string message;
	private string okButton;
	private string cancelButton;
	private State state = State.Waiting;
	
	public static SmartAlert CreateAlertDialog(string heading, string message, string okButton, string cancelButton)
	{
		GameObject go = new GameObject("SmartAlert" + (++alertCount));
		SmartAlert alert = go.AddComponent<SmartAlert>();
		alert.heading = heading;
		alert.message = message;
		alert.okButton = okButton;
		alert.cancelButton = cancelButton;
		return alert;
	}
	
	public void ShowAlert()
	{
		state = State.Waiting;
		if (DeviceUtils.IsAndroid) {
			AndroidAlerts.ShowDialog(heading, message, okButton, cancelButton, string.Empty, gameObject.name, "AlertOK", "AlertCancel", string.Empty);
		} else {
			// With no native dialog the question cannot be asked, so it counts as declined.
			Debug.LogWarning("No native dialog on " + Application.platform + ": " + heading);
			state = State.Cancel;
		}
	}
	
	public bool HasResponse()
	{
		return state != State.Waiting;
	}
	
	public State GetResponseAndDie()
	{
		Destroy(gameObject);
		return state;
	}
	
	private void AlertOK()
	{
		state = State.OK;
	}
	
	private void AlertCancel()
	{
		state = State.Cancel;
	}
}
