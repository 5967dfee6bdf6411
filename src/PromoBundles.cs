/*
 * Static catalogue of promotion bundles, each a product key mapped to the product ids it contains,
 * with lookups in both directions. It also keeps per-bundle flags in PersistantStore, keyed by a
 * fixed prefix plus the sku, and each write is followed by Sync. A bundle marked as needing to be
 * shown stops counting as such once a hide time is queued for it.
 */
using System.Collections.Generic;
using UnityEngine;
public class PromoBundles
{
    private static string birthdayBundleKey = "com.nordalia.puzzleretreat.bundle1";
    private static string[] birthdayBundleContent = {"com.nordalia.puzzleretreat.naturewalk", 
                                            "com.nordalia.puzzleretreat.pack1",
                                            "com.nordalia.puzzleretreat.pack2",
                                            "com.nordalia.puzzleretreat.pack3",
                                            "com.nordalia.puzzleretreat.pack5"};

    private static string gamesSaleBundleKey = "com.nordalia.puzzleretreat.bundle2";
    private static string[] gamesSaleBundleContent = {"com.nordalia.puzzleretreat.naturewalk",
                                            "com.nordalia.puzzleretreat.pack1",
                                            "com.nordalia.puzzleretreat.pack2",
                                            "com.nordalia.puzzleretreat.pack3",
                                            "com.nordalia.puzzleretreat.pack5",
                                            "com.nordalia.puzzleretreat.pack6"};

    private static string valueBundleKey1 = "com.nordalia.puzzleretreat.valuebundle1";
    private static string[] valueBundleContent1 = {"com.nordalia.puzzleretreat.naturewalk",
                                            "com.nordalia.puzzleretreat.pack1",
                                            "com.nordalia.puzzleretreat.pack2"};

    private static string valueBundleKey2 = "com.nordalia.puzzleretreat.valuebundle2";
    private static string[] valueBundleContent2 = {"com.nordalia.puzzleretreat.pack3",
                                            "com.nordalia.puzzleretreat.pack5",
                                            "com.nordalia.puzzleretreat.pack6"};

    private static string valueBundleKey3 = "com.nordalia.puzzleretreat.valuebundle3";
    private static string[] valueBundleContent3 = {"com.nordalia.puzzleretreat.pack7",
                                            "com.nordalia.puzzleretreat.pack8",
                                            "com.nordalia.puzzleretreat.pack9"};

    /// <summary>
    /// Lookups scan this list in order; one product id may sit in several bundles, e.g. the pack1
    /// id is in the first three.
    /// </summary>
    private static List<KeyValuePair<string, string[]>> bundleList = new List<KeyValuePair<string, string[]>>
                                                          {
                                                            new KeyValuePair<string, string[]>(birthdayBundleKey, birthdayBundleContent),
                                                            new KeyValuePair<string, string[]>(gamesSaleBundleKey, gamesSaleBundleContent),
                                                            new KeyValuePair<string, string[]>(valueBundleKey1, valueBundleContent1),
                                                            new KeyValuePair<string, string[]>(valueBundleKey2, valueBundleContent2),
                                                            new KeyValuePair<string, string[]>(valueBundleKey3, valueBundleContent3)
                                                          };

    #region Database Functions
    private static string BUNDLE_HIDE_TIME_KEY = "HIDE_TIME_";
    private static string BUNDLE_REMOVED_KEY = "BNDLREMVD_";
    private static string BUNDLE_NEED_TO_SHOW_KEY = "NEED2SHOW_";
    /// <summary>
    /// Release builds use 86399 seconds and debug builds 299, fixed when the class is first used.
    /// </summary>
    private static int BUNDLE_HIDE_TIME_IN_SECONDS = UnityEngine.Debug.isDebugBuild ? 299 : 86399;
    /// <summary>
    /// Sentinel returned by GetQueuedBundleHideTime when no hide time was stored for the sku.
    /// </summary>
    private const long TIME_NOT_SET = -1;

    /// <summary>
    /// String Equals makes the match exact and case-sensitive; a null productId returns false
    /// rather than throwing.
    /// </summary>
    public static bool IsABundleProductIdentifier(string productId)
    {
        foreach (var bundle in PromoBundles.bundleList)
        {
            if (bundle.Key.Equals(productId))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Unknown ids give null, not an empty array.
    /// </summary>
    public static string[] GetBundleContents(string bundleId)
    {
        foreach (var bundle in PromoBundles.bundleList)
        {
            if(bundle.Key.Equals(bundleId))
                return bundle.Value;
        }
        return null;
    }
    
    /// <summary>
    /// Given a non-bundle SKU, this returns the bundles it is a part of.
    /// </summary>
    /// <returns>
    /// An array of bundle SKU's
    /// </returns>
    /// <param name='skuToFind'>
    /// The non-bundle SKU
    /// </param>
    public static string[] GetBundleIdsForSKU(string skuToFind)
    {
        // A sku found in no bundle yields an empty array; the pack6 id yields the second and
        // fourth bundle keys, in list order.
        List<string> bundles = new List<string>();
        foreach (var bundle in PromoBundles.bundleList)
        {
            foreach (var sku in bundle.Value)
            {
                if (sku.Equals(skuToFind))
                {
                    bundles.Add(bundle.Key);
                }
            }
        }
        return bundles.ToArray();
    }
   
    /// <summary>
    /// Builds a new array on each read, in list order.
    /// </summary>
    public static string[] BundleKeys
    {
        get
        {
            List<string> keys = new List<string>();
            foreach (var bundle in PromoBundles.bundleList)
            {
                keys.Add(bundle.Key);
            }
            return keys.ToArray();
        }
    }

    #region Save/Load functions
    /// <summary>
    /// Defaults to false when nothing was saved for this sku.
    /// </summary>
    public static bool WasBundleRemovedWithForce(string sku)
    {
        return PersistantStore.GetBool(BUNDLE_REMOVED_KEY + sku, false);
    }

    public static void MarkBundleRemovedWithForce(string sku)
    {
        PersistantStore.SaveBool(BUNDLE_REMOVED_KEY + sku, true);
        PersistantStore.Sync();
    }
    
    /// <summary>
    /// Returns an absolute time in seconds since the epoch, or TIME_NOT_SET (-1) if none was
    /// queued.
    /// </summary>
    public static long GetQueuedBundleHideTime(string sku)
    {
        return PersistantStore.GetLong(BUNDLE_HIDE_TIME_KEY + sku, TIME_NOT_SET);
        
    }
    
    private static void SetQueuedBundleHideTime(string sku, long timeSinceEpoch)
    {
        PersistantStore.SaveLong(BUNDLE_HIDE_TIME_KEY + sku, timeSinceEpoch);
        PersistantStore.Sync();
    }
    
    /// <summary>
    /// Any stored value other than -1 counts, including a time already in the past.
    /// </summary>
    public static bool HasQueuedBundleHideTimeBeenSet(string sku)
    {
        return GetQueuedBundleHideTime(sku) != TIME_NOT_SET;
    }
    #endregion
    #endregion

    #region Event Tracking
    /// <summary>
    /// Sends the event with an id parameter holding the short name LevelSequence derives from the
    /// sku.
    /// </summary>
    public static void TrackBundleEvent(string eventName, string sku)
    {
        GameMetrics.SendEvent(eventName, "id", LevelSequence.RetrieveShortNameIdentifier(sku));
    }
    #endregion
    
    #region High Level Functions
    
    /// <summary>
    /// Stores now plus the hide interval; at 1000 seconds in a release build this saves 87399.
    /// </summary>
    public static void QueueBundleHideTime(string sku)
    {
        PromoBundles.SetQueuedBundleHideTime(sku, DeviceUtils.SecondsSinceEpoch + BUNDLE_HIDE_TIME_IN_SECONDS);
    }

    public static void MarkNeedToShowBundle(string sku)
    {
        PersistantStore.SaveBool(BUNDLE_NEED_TO_SHOW_KEY + sku, true);
        PersistantStore.Sync();
    }

    /// <summary>
    /// Once QueueBundleHideTime has run for the sku, this returns false whatever the show flag
    /// says.
    /// </summary>
    public static bool NeedToShowBundle(string sku)
    {
        return PersistantStore.GetBool(BUNDLE_NEED_TO_SHOW_KEY + sku, false)
         && ! HasQueuedBundleHideTimeBeenSet(sku);

    }
    #endregion
}
