/*
 * ScriptableObject asset holding per-build strings: URLs for the editor and for devices, debug and
 * live newsfeed URLs, two string keys for the cannot-connect-to-store message, and version
 * identifiers. GameConfiguration loads it and reads it.
 */
using UnityEngine;

[System.Serializable]
public class GameSettings : ScriptableObject
{
    [SerializeField]
    public string moreGamesUrlOnDevice;
    [SerializeField]
    public string moreGamesUrlInEditor;
    [SerializeField]
    public string rateMyAppUrl;
    [SerializeField]
    public string debugNewsFeedUrl;
    [SerializeField]
    public string liveNewsFeedUrl;
    [SerializeField]
    public string voxelPageUrlOnDevice;
    [SerializeField]
    public string voxelPageUrlInEditor;
    [SerializeField]
    public string cannotConnectToStoreHeadingStringKey;
    [SerializeField]
    public string cannotConnectToStoreMessageStringKey;
    [SerializeField]
    public string versionIdentifier;
    [SerializeField]
    public string subversionIdentifier;
}
