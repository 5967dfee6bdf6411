using System;
using UnityEngine;

/// <summary>
/// Questions about the device the game runs on.
/// </summary>
public class DeviceUtils
{
	public enum IPhoneGenType
	{
		IPHONE,
		IPOD,
		IPAD,
	}
	
	private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	
	public static bool IsAndroid {
		get { return Application.platform == RuntimePlatform.Android; }
	}
	
	public static bool IsWP8 {
		get { return Application.platform == RuntimePlatform.WP8Player; }
	}
	
	public static bool IsInternetReachable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
	
	/// <summary>
	/// Wall-clock seconds (UTC), so stored times stay valid across runs.
	/// </summary>
	public static long SecondsSinceEpoch {
		get { return (long)(DateTime.UtcNow - Epoch).TotalSeconds; }
	}
	
	public static SystemLanguage GetCurrentLanguage()
	{
		return Application.systemLanguage;
	}
	
	/// <summary>
	/// True only on an iOS device whose model name starts with that kind, e.g. "iPad3,1".
	/// </summary>
	public static bool IsIPhoneGenType(IPhoneGenType type)
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer) {
			return false;
		}
		return SystemInfo.deviceModel.StartsWith(type.ToString(), StringComparison.OrdinalIgnoreCase);
	}
	
	public static void OpenFacebookLink()
	{
		if (IsAndroid) {
			AndroidUtils.OpenFacebookAppPageLink();
		} else {
			Application.OpenURL("http://www.facebook.com/ExamplePage");
		}
	}
}
