using UnityEngine;

/// <summary>
/// The screen's size in pixels.
/// </summary>
public class ScreenUtil
{
	public static Vector2 Size {
		get { return new Vector2(Screen.width, Screen.height); }
	}
	
	public static float Height {
		get { return Screen.height; }
	}
	
	/// <summary>
	/// Width over height, e.g. 0.5625 for a 720 x 1280 portrait screen.
	/// </summary>
	public static float CurrentRatio {
		get { return (float)Screen.width / Screen.height; }
	}
}
