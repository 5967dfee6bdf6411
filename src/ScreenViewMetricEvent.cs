public partial class ScreenViewMetricEvent
{
    private enum LateBool
    {
        UNINITIALISED,
        YES, 
        NO
    }

    public enum SCREEN
    {
        TITLE_SCREEN,
        INSTRUCTIONS_SCREEN,
        PACK_SELECT_SCREEN,
    }

    private const string HAS_USER_BOOTED_APP = "HAS_USER_BOOTED_APP";

    /// <summary>
    /// Starts as UNINITIALISED, the first enum member.
    /// </summary>
    private static LateBool isFirstBoot;
    /// <summary>
    /// Caps screen, pack and level events at 8 per run. SawTutorialMessage checks the cap but does
    /// not decrement it.
    /// </summary>
    private static int totalEventCount = 8;

    public static void SawTutorialMessage(bool didFollow)
    {
        if (IsFirstBoot() && totalEventCount > 0)
        {
            GameMetrics.SendEvent("Welcome Tutorial", new string[]{
                "Followed Tute", (didFollow) ? "Yes" : "No"
            });
        }
    }
    
    public static void PostScreenViewEvent(SCREEN screen)
    {
        if (IsFirstBoot() && totalEventCount > 0)
        {
            GameMetrics.SendEvent("Visit " + screen.ToString());
            totalEventCount--;
        }
    }

    public static void PostOpenedLevelPackScreen(int levelPackIndex)
    {
        if (IsFirstBoot() && totalEventCount > 0)
        {
            GameMetrics.SendEvent("Opened Pack " + levelPackIndex.ToString());
            totalEventCount--;
        }
    }

    public static void PostOpenedLevelEvent(int levelIndex)
    {
        if (IsFirstBoot() && totalEventCount > 0)
        {
            GameMetrics.SendEvent("Played " + levelIndex.ToString());
            totalEventCount--;
        }
    }

    /// <summary>
    /// Not limited by the first-boot check or the cap. A set tracking version is appended to the
    /// name, e.g. pack "p1" with "1_9" gives "Complete Level in p1_1_9", and level 7 is sent as
    /// "007".
    /// </summary>
    public static void RegisterLevelComplete(string packID, int levelNumber)
    {
        if (string.IsNullOrEmpty(Events.TrackingVersion))
        {
            GameMetrics.SendEvent("Complete Level in " + packID, new string[]{"Level", levelNumber.ToString("D3")});
        }
        else
        {
            GameMetrics.SendEvent("Complete Level in " + packID + "_" + Events.TrackingVersion, new string[]{"Level", levelNumber.ToString("D3")});
        }
    }
}
