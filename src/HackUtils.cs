/// <summary>
/// Developer hacks. All are off in this build and nothing can turn them on.
/// </summary>
public class HackUtils
{
	public static bool IsUnlockAllPacksEnabled { get { return false; } }
	public static bool WillSkipFreeUnlockDialog { get { return false; } }
	public static bool IsLevelPhotoShootEnabled { get { return false; } }
	public static bool IsForceCompleteLevelHackEnabled { get { return false; } }
	public static bool WillForceNeedsFeedToDisplay { get { return false; } }
	public static bool WillSkipRateMyAppDialog { get { return false; } }
	
	public static bool AreAnyHacksEnabled {
		get {
			return IsUnlockAllPacksEnabled || WillSkipFreeUnlockDialog || IsLevelPhotoShootEnabled ||
				IsForceCompleteLevelHackEnabled || WillForceNeedsFeedToDisplay || WillSkipRateMyAppDialog;
		}
	}
}
