/*
 * Tracks app launches and play time for analytics, keeping its state in static fields. AppDidLoad
 * reloads the saved play total, starts the session clock and increments a boot counter. On the
 * first boot it also records the tracking and metrics version strings. It then sends a boot event
 * and one-time Day0, Day1, Day2 and Day7 retention events, based on the seconds elapsed since
 * first boot. OnApplicationPause adds the session time to the saved total on pause and restarts
 * the clock on resume. A pause of more than four hours runs AppDidLoad again. PostPurchasedEvent
 * reports a purchase with boot, day, play-time and completion details.
 */
using UnityEngine;

public class Events : MonoBehaviour
{
    private const string day0Key = "Has_Saved_Day_0";
    private const string day1Key = "Has_Saved_Day_1";
    private const string day2Key = "Has_Saved_Day_2";
    private const string day7Key = "Has_Saved_Day_7";
    private const string firstBootKey = "Time_First_Boot";
    private const string totalPlayTimeKey = "Total_Play_Time";
    private const string bootCountKey = "Boot_Count";

    private const string trackingVersionKey = "Tracking_Version";
    private const string flurryMetricsVersionKey = "Flurry_Metrics_Version";

    private const string day0Event = "Day0";
    private const string day1Event = "Day1";
    private const string day2Event = "Day2";
    private const string day7Event = "Day7";
    private const string bootEvent = "AppBoot";

    /// <summary>
    /// Durations in seconds, compared against differences of DeviceUtils.SecondsSinceEpoch values;
    /// for example, 24 * 60 * 60 = 86400.
    /// </summary>
    private const long HOURS_24     = 24L * 60L * 60L;
    private const long HOURS_48     = 48L * 60L * 60L;
    private const long HOURS_72     = 72L * 60L * 60L;

    private const long ONE_WEEK     = 7L * 24L * 60L * 60L;

    private const long HOURS_4      = 4L * 60L * 60L;

    private const string CURRENT_TRACKING_VERSION       = "1_9";
    private const string CURRENT_FLURRY_METRICS_VERSION = "2";

    /// <summary>
    /// Timestamp of the last pause; OnApplicationPause measures the away time against it when the
    /// app resumes.
    /// </summary>
    private static long appPauseTime = 0L;
    /// <summary>
    /// Start of the current session; it is reset on each resume so that time spent paused is not
    /// counted.
    /// </summary>
    private static long timeAppStarted = 0L;

    private static bool paused = false;

    /// <summary>
    /// Play time saved up to the last pause, not counting the running session.
    /// </summary>
    private static long totalPlayTimeSeconds = 0;
    /// <summary>
    /// Both version strings stay empty until AppDidLoad fills them.
    /// </summary>
    private static string trackingVersion = string.Empty;
    private static string flurryMetricsVersion = string.Empty;

    private static long SecondsSinceFirstBoot
    {
        get
        {
            long curTime = DeviceUtils.SecondsSinceEpoch;
            // If the first boot has never been saved, the default is the current time, so the
            // result is 0.
            long firstBootTime = PersistantStore.GetLong(firstBootKey, curTime);

            return (curTime - firstBootTime);
        }
    }

    private static long DaysSinceFirstBoot
    {
        get
        {
            // Integer division truncates: 47 hours (169200 s) gives 1 day.
            return SecondsSinceFirstBoot / HOURS_24;
        }
    }

    private static long TotalPlayTimeInSeconds
    {
        get
        {
            // The saved total plus the time since the session clock last started.
            return (totalPlayTimeSeconds + (DeviceUtils.SecondsSinceEpoch - timeAppStarted));
        }
    }

    private static string FormattedPlayTimeInHours
    {
        get
        {
            // Rounds to the nearest quarter hour and writes the quarter as hundredths. For
            // example, 5400 s gives 4*5400/3600 = 6, then 100*6/4 = 150, so hours = 1, mins = 50
            // and the result is "1.50".
            int quarterHours = 100 * Mathf.RoundToInt((4L * TotalPlayTimeInSeconds) / 3600f) / 4;
            int hours = quarterHours / 100;
            int mins = quarterHours - (hours * 100);

            return string.Format("{0}.{1}", hours, mins);
        }
    }
    
    public static string TrackingVersion
    {
        get
        {
            return Events.trackingVersion;
        }
    }

    public static string FlurryMetricsVersion
    {
        get
        {
            return Events.flurryMetricsVersion;
        }
    }

    /// <summary>
    /// Each call counts as a new boot and resends AppBoot, including the call OnApplicationPause
    /// makes after a long pause.
    /// </summary>
    public static void AppDidLoad()
    {
        totalPlayTimeSeconds = PersistantStore.GetLong(totalPlayTimeKey, 0L);
        timeAppStarted = DeviceUtils.SecondsSinceEpoch;
        
        int bootNumber = PersistantStore.GetInt(bootCountKey, 0);
        
        // A boot count of 0 means the first launch. The current version strings are saved then, so
        // later launches report the versions recorded at install; if they were never saved, the
        // reads below return empty strings.
        if (bootNumber == 0)
        {
            PersistantStore.SaveString(flurryMetricsVersionKey, CURRENT_FLURRY_METRICS_VERSION);
            PersistantStore.SaveString(trackingVersionKey, CURRENT_TRACKING_VERSION);
            PersistantStore.Sync();

            Events.trackingVersion = CURRENT_TRACKING_VERSION;
            Events.flurryMetricsVersion = CURRENT_FLURRY_METRICS_VERSION;
        }
        else
        {
            Events.trackingVersion = PersistantStore.GetString(trackingVersionKey, string.Empty);
            Events.flurryMetricsVersion = PersistantStore.GetString(flurryMetricsVersionKey, string.Empty);
        } 

        // Initialised before the first SendEvent in this method.
        GameMetrics.Initialise();

        // The stored count is incremented after being read, so AppBoot reports the zero-based
        // number: 0 on the first launch.
        PersistantStore.SaveInt(bootCountKey, bootNumber + 1);

        // Captured before the Day0 block saves the first-boot time, so on the first launch it is 0
        // and none of the Day1, Day2 or Day7 checks can pass.
        long secondsSinceFirstBoot = SecondsSinceFirstBoot;

        GameMetrics.SendEvent(bootEvent, new string[]{
            "Boot Count", bootNumber.ToString(),
            "DaysSinceFirstBoot", DaysSinceFirstBoot.ToString()});

        // Runs once per install and is also the only place where the first-boot timestamp is
        // saved.
        if (!PersistantStore.GetBool(day0Key, false))
        {
            GameMetrics.SendEvent(day0Event);
            PersistantStore.SaveBool(day0Key, true);
            PersistantStore.SaveLong(firstBootKey, DeviceUtils.SecondsSinceEpoch);
        }

        // Day1 is sent only when a launch falls between 24 and 48 hours after first boot. For
        // example, a launch at 30 h (108000 s) sends Day1. A launch at 50 h marks Day1 without
        // sending it and sends Day2 instead.
        if (!PersistantStore.GetBool(day1Key, false) && secondsSinceFirstBoot > HOURS_24)
        {
            if (secondsSinceFirstBoot > HOURS_48)
            {
                // Don't want to trigger a Day1 event here, just record that we did it
                PersistantStore.SaveBool(day1Key, true);
            }
            else
            {
                PersistantStore.SaveBool(day1Key, true);
                GameMetrics.SendEvent(day1Event);
            }
        }

        // The same pattern with a 48 to 72 hour window; once marked, the flag stops Day2 from ever
        // firing.
        if (!PersistantStore.GetBool(day2Key, false) && secondsSinceFirstBoot > HOURS_48)
        {
            if (secondsSinceFirstBoot > HOURS_72)
            {
                // Don't want to trigger a Day2 event here, just record that we did it
                PersistantStore.SaveBool(day2Key, true);
            }
            else
            {
                GameMetrics.SendEvent(day2Event);
                PersistantStore.SaveBool(day2Key, true);
            }
        }

        // Day7 follows Day2's window: a launch between three and seven days.
        if (!PersistantStore.GetBool(day7Key, false) && secondsSinceFirstBoot > HOURS_72)
        {
            if (secondsSinceFirstBoot > ONE_WEEK)
            {
                // Don't want to trigger a Day7 event here, just record that we did it
                PersistantStore.SaveBool(day7Key, true);
            }
            else
            {
                PersistantStore.SaveBool(day7Key, true);
                // DaysSinceFirstBoot is recomputed here; for example, a launch at 5.5 days reports
                // "5".
                GameMetrics.SendEvent(day7Event, new string[]{"DaysSinceFirstBoot", DaysSinceFirstBoot.ToString()});
            }
        }
    }

    /// <summary>
    /// The event name includes the number, e.g. 2 gives "Purchase #2". The saved boot count was
    /// already incremented in AppDidLoad, so it includes the current launch.
    /// </summary>
    public static void PostPurchasedEvent(string productId, int purchaseNum)
    {        
        GameMetrics.SendEvent("Purchase #" + purchaseNum.ToString(), new string[]{
            "Product", productId,
            "Boot Count", PersistantStore.GetInt(bootCountKey, 0).ToString(),
            "DaysSinceFirstBoot", DaysSinceFirstBoot.ToString(),
            "HoursPlayed", FormattedPlayTimeInHours,
            "Percent Complete", LevelProgressMonitor.CompletionPercentOfUnlockedPacks.ToString()
        });
    }

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it returns.
    /// </summary>
    void OnApplicationPause(bool appPaused)
    {
        if (appPaused)
        {
            paused = true;
            appPauseTime = DeviceUtils.SecondsSinceEpoch;
            // Adds the finished session to the total and saves it, so the time is kept even if the
            // app is ended while paused.
            totalPlayTimeSeconds += appPauseTime - timeAppStarted;
            PersistantStore.SaveLong(totalPlayTimeKey, totalPlayTimeSeconds);
        }
        else
        {
            // A resume without a recorded pause leaves the session clock untouched.
            if (paused)
            {
                timeAppStarted = DeviceUtils.SecondsSinceEpoch;
                long appResumedTime = DeviceUtils.SecondsSinceEpoch;

                // Being away for more than 14400 s (4 h) is treated as a new launch, so boot
                // counting and the day checks run again.
                if ((appResumedTime - appPauseTime) > HOURS_4)
                {
                    AppDidLoad();
                }
            }

            paused = false;
        }
    }
}
