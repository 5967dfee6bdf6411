using UnityEngine;

/// <summary>
/// The player's sound setting, saved between runs. PlaySound and PlayLoopingSound check it.
/// </summary>
public static class Mute
{
	private const string SOUNDS_ENABLED_KEY = "Sounds_Enabled";
	
	public static event System.Action muteChanged;
	
	public static bool AreSoundsEnabled()
	{
		return PersistantStore.GetBool(SOUNDS_ENABLED_KEY, true);
	}
	
	public static void ToggleMute()
	{
		PersistantStore.SaveBool(SOUNDS_ENABLED_KEY, !AreSoundsEnabled());
		PersistantStore.Sync();
		if (muteChanged != null) {
			muteChanged();
		}
	}
}
