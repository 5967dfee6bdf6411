using UnityEngine;

/// <summary>
/// Sorts the device by platform and screen, and sizes touch thresholds for it.
/// </summary>
public class DeviceDiagnosis
{
	public enum DeviceType
	{
		OTHER,
		ANDROID,
		IOS_1136x640,
		IOS_OTHER,
	}
	
	/// <summary>
	/// A drag must pass this physical distance before it counts as a swipe.
	/// </summary>
	private const float MIN_DRAG_INCHES = 0.08f;
	/// <summary>
	/// Used when the screen reports no density.
	/// </summary>
	private const float DEFAULT_DPI = 160f;
	
	private static DeviceDiagnosis instance;
	
	public static DeviceDiagnosis Instance {
		get {
			if (instance == null) {
				instance = new DeviceDiagnosis();
			}
			return instance;
		}
	}
	
	public DeviceType GetPlatform()
	{
		if (Application.platform == RuntimePlatform.Android) {
			return DeviceType.ANDROID;
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			int longSide = Mathf.Max(Screen.width, Screen.height);
			int shortSide = Mathf.Min(Screen.width, Screen.height);
			return (longSide == 1136 && shortSide == 640) ? DeviceType.IOS_1136x640 : DeviceType.IOS_OTHER;
		}
		return DeviceType.OTHER;
	}
	
	/// <summary>
	/// In screen pixels: for example 12.8 on a 160 dpi screen and 25.6 on a 320 dpi one.
	/// </summary>
	public float GetMinDragDistanceForDevice()
	{
		float dpi = Screen.dpi > 0 ? Screen.dpi : DEFAULT_DPI;
		return dpi * MIN_DRAG_INCHES;
	}
}
