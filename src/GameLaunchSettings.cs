/*
 * On Awake, applies launch settings: it turns off multi-touch, sets the time scale and frame rate,
 * clears stored data in the editor when asked, warns if hacks are on, and calls Events.AppDidLoad
 * last.
 */
using UnityEngine;

public class GameLaunchSettings : MonoBehaviour {

	public bool clearUserDefaultsOnLaunch;
	
	public const float maxSupportedAspectRatio = 3.0f/4.0f;
	public const float minSupportedAspectRatio = 9.0f/16.0f;
	
	public float androidTimeScale = 1.1f;
	
	public int TargetFrameRate = 30;
	
	private static float defaultTimeScale = 1.0f;
	public static float DefaultTimeScale {
		get { return GameLaunchSettings.defaultTimeScale; }
	}
	
	void Awake() {
		Input.multiTouchEnabled = false;
		
		Time.timeScale = androidTimeScale;
		// This records the scale actually applied, so other code can restore it through
		// DefaultTimeScale.
		defaultTimeScale = Time.timeScale;
		
		Application.targetFrameRate = TargetFrameRate;

		if (Application.isEditor && clearUserDefaultsOnLaunch) {
			PersistantStore.ClearAllData();
		}
		
		if (HackUtils.AreAnyHacksEnabled) {
			if (Debug.isDebugBuild) {
				Debug.LogWarning("WARNING: One or more hacks are enabled!");
			} else {
				Alert.ShowInfoAlert("HACKS ENABLED!", "WARNING: One or more hacks are enabled!", "OK");
			}
		}
		
		Events.AppDidLoad();
	}
}
