/*
 * Reference-counts requests for a native busy indicator, so nested Show/Hide pairs share one
 * indicator. Only the Show that raises the count from zero and the Hide that brings it back to
 * zero reach the platform layer. On Android both calls go to static methods on the Java class
 * named in the Android game settings; other platforms only log a warning.
 */
using UnityEngine;

public class ActivityIndicator
{
	static int showCount = 0;

	public static bool IsWaitingForActivity()
	{
		return (showCount > 0);
	}

	public static void ForceDismiss()
	{
		// Drops every outstanding Show at once, so later Hide calls no longer have matching Shows.
		showCount = 0;
		InternalHide ();
	}

	public static void Show(bool withBackground, float percentFromLeft, float percentFromTop)
	{
		if (showCount == 0)
		{
			// Only the first of several overlapping Show calls positions the indicator; later
			// calls just bump the count.
			InternalShow (withBackground, percentFromLeft, percentFromTop);
		}
		
		++showCount;
	}

	public static void Hide()
	{
		if (--showCount == 0)
		{
			InternalHide ();
		}
	}

	static void InternalShow(bool backgroundEnabled, float percentFromLeft, float percentFromTop)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// Converts the fraction into a pixel offset from the top, e.g. 0.1 on a
			// 1920-pixel-high screen gives 192.
			int top = Mathf.RoundToInt(Screen.height * percentFromTop);
			// The Java class handle is disposed right after the call by the using block.
			using (AndroidJavaClass activity = new AndroidJavaClass(GameConfiguration.GetGameSettings<GameSettingsAndroid>().activityName))
			{
				activity.CallStatic("ShowActivityIndicator", top);
			}
		}
		else
		{
			Debug.LogWarning("ActivityIndicator has not been implemented for this platform");
		}
	}

	static void InternalHide()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass activity = new AndroidJavaClass(GameConfiguration.GetGameSettings<GameSettingsAndroid>().activityName))
			{
				activity.CallStatic("HideActivityIndicator");
			}
		}
		else
		{
			Debug.LogWarning("ActivityIndicator has not been implemented for this platform");
		}
	}
}
