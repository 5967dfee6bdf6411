/*
 * Loads a GameSettings asset from Resources once into a static field and exposes its strings
 * through static getters. Unity flags choose between the editor and device values and between the
 * debug and live values. The getters read settings without a null check, so Initialise must run
 * first, either through Awake on a scene instance or by a direct call.
 */
using UnityEngine;

public class GameConfiguration : MonoBehaviour
{
    private const string GAME_SETTINGS_FILE_NAME = "GameSettings";
    
    private static GameSettings settings;

    /// <summary>
    /// Loads the settings, then removes only this component; the static field keeps the asset for
    /// the rest of the run.
    /// </summary>
    private void Awake()
    {
        Initialise();
        Destroy(this);
    }

    public static void Initialise()
    {
        // Already created
        if (settings == null)
        {
            // `as` gives null if the asset is missing or of another type; the assert below reports
            // that case.
            settings = Resources.Load(GAME_SETTINGS_FILE_NAME) as GameSettings;
            
            D.Assert(settings != null, "GameSettings have not been initialised, make sure the asset exists at " + GAME_SETTINGS_FILE_NAME);
        }
    }
    
    public static string GetMoreGamesLink()
    {
        if (Application.isEditor)
        {
            return GetMoreGamesLinkFallback();
        }

        return settings.moreGamesUrlOnDevice;
    }

    public static string GetMoreGamesLinkFallback()
    {
        return settings.moreGamesUrlInEditor;
    }

    public static string GetAppstorePackageName()
    {
        // Returns an empty string unless the loaded settings are the GameSettingsAndroid subtype;
        // the condition uses Unity's object-to-bool test.
        return GetGameSettings<GameSettingsAndroid>() ? GetGameSettings<GameSettingsAndroid>().appstorePackageName : string.Empty;
    }
    
    public static string GetRateMyAppUrl()
    {
        return settings.rateMyAppUrl;
    }

    public static string GetNewsfeedUrl()
    {
        if (Debug.isDebugBuild)
        {
            return settings.debugNewsFeedUrl;
        }

        return settings.liveNewsFeedUrl;
    }
    
    public static string GetVoxelPageLink()
    {
        if (Application.isEditor)
        {
            return settings.voxelPageUrlInEditor;
        }

        return settings.voxelPageUrlOnDevice;
    }

    public static string GetCannotConnectToStoreHeadingStringKey()
    {
        return settings.cannotConnectToStoreHeadingStringKey;
    }
    
    public static string GetCannotConnectToStoreMessageStringKey()
    {
        return settings.cannotConnectToStoreMessageStringKey;
    }
    
    public static string GetVersionIdentifier()
    {
        return settings.versionIdentifier;
    }

    public static string GetSubversionIdentifier()
    {
        return settings.subversionIdentifier;
    }

    /// <summary>
    /// Returns null when the loaded asset is not a T, for example a base GameSettings requested as
    /// GameSettingsAndroid.
    /// </summary>
    public static T GetGameSettings<T>() where T : GameSettings
    {
        if (settings is T)
        {
            return settings as T;
        }

        return null;
    }
}
