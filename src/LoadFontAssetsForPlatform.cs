/*
 * On Awake, picks the font set for the current language, falling back to the default set. It
 * chooses the UHD, HD or SD font by screen-height bucket, loads it from Resources and sets it as
 * the replacement on the reference font prefab. The atlas pixel size is rootCameraHeight divided
 * by the screen height, clamped to the bucket's pixel range, and clamping forces bilinear
 * filtering. The object then persists across scene loads.
 */
using System;
using UnityEngine;

public class LoadFontAssetsForPlatform : MonoBehaviour
{
    [Serializable]
    public class FontSet
    {
        public string fontNameUHD = string.Empty;
        public string fontNameHD = string.Empty;
        public string fontNameSD = string.Empty;
        public SystemLanguage language = SystemLanguage.Unknown;
    }
    
    public FontSet[] languageSupport;
    public FontSet defaultFontSet;
    public GameObject fontReferencePrefab;
    public FilterMode filtermode = FilterMode.Bilinear; 
    public int rootCameraHeight = 1024;	
    
    // Array of heights for our font buckets (bucket count is same for all arrays)
    public int[] screenHeightBuckets = new int[]{1280, 600, -1};
    // 2 * Bucket count (max and min for each bucket)
    public int[] pixelSizeBuckets = new int[]{2048, 2048, 1280, 900, 600, 460};

    /// <summary>
    /// The first matching entry in languageSupport wins; otherwise the default set is used.
    /// </summary>
    FontSet GetFontSetForLanguage(SystemLanguage language)
    {
        foreach (FontSet asset in languageSupport)
        {
            if (asset.language == language)
            {
                return asset;
            }
        }
        return defaultFontSet;
    }

    void Awake() 
    {
        FontSet fontAssetsForLanguage = GetFontSetForLanguage(Localisation.GetLanguage());
        
        UIFont fontReference = fontReferencePrefab.GetComponent<UIFont>();
        // Order matches the bucket index: 0 is UHD, 1 is HD, 2 is SD.
        string[] fontNames = {
            fontAssetsForLanguage.fontNameUHD, 
            fontAssetsForLanguage.fontNameHD, 
            fontAssetsForLanguage.fontNameSD};
        int screenHeight = Screen.height;
        string fontNameToLoad = fontAssetsForLanguage.fontNameSD;
    
        bool hasFoundBucket = false;
        
        bool applyOverride = false;
        // Float division; for example, 1024 / 2048 gives 0.5.
        float pSize = rootCameraHeight/ScreenUtil.Size.y;

        // The first bucket whose threshold is below the screen height wins. For example, a height
        // of 720 is not above 1280 but is above 600, so index 1 (HD) applies with max
        // pixelSizeBuckets[2] = 1280 and min [3] = 900. A screen size of 720 then clamps to 900,
        // giving pSize = 1024/900 ≈ 1.14.
        for (int index = 0; index < screenHeightBuckets.Length; index++)
        {
            if (screenHeight > screenHeightBuckets[index])
            {
                fontNameToLoad = fontNames[index];
            
                int minPixelSize = pixelSizeBuckets[index * 2 + 1];
                int maxPixelSize = pixelSizeBuckets[index * 2];

                if (ScreenUtil.Size.y < minPixelSize || ScreenUtil.Size.y > maxPixelSize)
                {
                    applyOverride = true;
                    pSize = rootCameraHeight/Mathf.Clamp(ScreenUtil.Size.y, minPixelSize, maxPixelSize);
                }
                
                hasFoundBucket = true;
                break;
            }
        }
        if (!hasFoundBucket)
        {
            // We are on SD, reset pSize
            pSize = 1.0f;
        }
    
        GameObject fontGo = Resources.Load(fontNameToLoad, typeof(GameObject)) as GameObject;
        fontReference.replacement = fontGo.GetComponent<UIFont>();
    
        // With no atlas, neither the pixel size nor the filter mode is changed.
        if (fontReference.replacement.atlas != null )
        {
            fontReference.replacement.atlas.pixelSize = pSize;
            // Clamped sizes always use Bilinear; otherwise the filter mode set in the inspector
            // applies.
            fontReference.replacement.atlas.texture.filterMode = applyOverride ? FilterMode.Bilinear : filtermode;
        }
        
        DontDestroyOnLoad(this.gameObject);
    }
}
