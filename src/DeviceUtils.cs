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
	private static double clock;
	private static float clockReadAt;
	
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
	/// The device's clock: it runs with the player's time (Time.realtimeSinceStartup, which a new start sets back
	/// to 0) and never falls behind the wall clock (UTC), so stored times stay valid across runs.
	/// </summary>
	public static long SecondsSinceEpoch {
		get {
			clock = Math.Max((DateTime.UtcNow - Epoch).TotalSeconds, clock + Math.Max(0f, Time.realtimeSinceStartup - clockReadAt));
			clockReadAt = Time.realtimeSinceStartup;
			return (long)clock;
		}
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
