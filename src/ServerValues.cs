/*
 * Fetches a JSON configuration from a server, saves parts of it through PersistantStore, and
 * exposes the stored values through static getters. Start registers the first instance and, on an
 * enabled platform, calls CheckExpiryDate. CheckExpiryDate either reuses the cached JSON while the
 * stored expiry lies in the future or starts RequestServerValues. A successful response goes to
 * LoadResults, which saves the expiry and the JSON, then updates sale flags, buy-all settings, the
 * more-games link and the news feed, in that order. The news feed step can start a texture
 * download, and its result is handed to newsFeedDisplay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServerValues : MonoBehaviour
{
	public const string MORE_GAMES_LINK_KEY = "OMIT_ICLOUD_MORE_GAMES_LINK_KEY";
	
	public const string NEWS_FEED_IMAGE_URL_KEY = "OMIT_ICLOUD_NFEED_IMG_URL_KEY";
	public const string NEWS_FEED_HREF_KEY = "OMIT_ICLOUD_NFEED_HREF_KEY";
	
	public const string NEWS_FEED_ID = "OMIT_ICLOUD_NFEED_ID";
	public const string NEWS_FEED_LANGUAGE_CODE = "OMIT_ICLOUD_NFEED_LANG_CODE";
	public const string NEWS_FEED_IMAGE_WIDTH_KEY = "OMIT_ICLOUD_NFEED_IMG_WIDTH_KEY";
	public const string NEWS_FEED_IMAGE_HEIGHT_KEY = "OMIT_ICLOUD_NFEED_IMG_HEIGHT_KEY";
	public const string LAST_SEEN_NEWS_FEED_ID = "OMIT_ICLOUD_NFEED_LAST_SEEN_ID";

	// this key is only used locally and has no relation to the servers
	public const string BUY_ALL_BUTTON_SAVE_UP_TO_PERCENTAGE_KEY = "OMIT_ICLOUD_BUYALL_SAVINGS_PERC";
	/// <summary>
	/// This is a fraction, not a whole percentage: 0.3f stands for 30 percent.
	/// GetBuyAllButtonSaveUpToPercentage returns it until a server response with a buy-all section
	/// stores a value.
	/// </summary>
	public const float BUY_ALL_DEFAULT_SAVE_UP_TO_PERCENTAGE_VALUE = 0.3f;

	// this is the minimum pack amount required to show the buy all button
	// it allows the buy all button to appear when there are a small amount of lower
	// level packs that would still result in a "huge savings"
	public const string BUY_ALL_BUTTON_MIN_PACK_SAVINGS_KEY = "OMIT_ICLOUD_BUYALL_MIN_PACK_SAVINGS";
	public const int BUY_ALL_DEFAULT_MIN_PACK_SAVINGS_VALUE = 1;
	
	/// <summary>
	/// Holds an absolute time in seconds since the epoch. LoadResults computes it as the current
	/// time plus the server's relative expiryTime.
	/// </summary>
	private const string EXPIRE_IN_SECONDS_SINCE_EPOCH_KEY = "OMIT_ICLOUD_SRVR_VALS_EXPIRE_IN_SECS_FROM_EPOCH";
	private const string CACHED_JSON_KEY = "OMIT_ICLOUD_SRVR_VALS_CACHED_JSON";
	
	/// <summary>
	/// These prefixes are joined with a sku to form a per-product key, so "IS_ON_SALE_" plus a sku
	/// "bundleA" gives "IS_ON_SALE_bundleA".
	/// </summary>
	private const string IS_ON_SALE_KEY = "IS_ON_SALE_";
	
	private const string MIN_PURCHASABLE_PACKS_KEY = "MIN_PRCHSBLE_";
	
	/// <summary>
	/// The screen size sent to the server is scaled by this factor, so a 1024 by 768 screen is
	/// reported as about 962.56 by 721.92.
	/// </summary>
	private const float USABLE_SCREEN_PERCENTAGE = 0.94f;

	private string cachedJson;
	/// <summary>
	/// -1 means no expiry is stored; CheckExpiryDate reloads this from storage on each call.
	/// </summary>
	private long secondsSinceEpochExpiry = -1;
	/// <summary>
	/// Stays set for the whole life of RequestServerValues, so CheckExpiryDate starts no second
	/// request while one is pending.
	/// </summary>
	private bool isRequestingServerValues;
	
	private Texture2D lastRequestedTexture;
	/// <summary>
	/// True only after a download has finished and produced a texture; while a download runs it is
	/// false even if an older texture is held.
	/// </summary>
	private bool IsTextureLoaded
	{
		get{ return isRequestingTexture == false && lastRequestedTexture != null;}
	}
	
	private bool isRequestingTexture;
	/// <summary>
	/// These static accessors report false or null when no instance has been registered, so they
	/// can be read before Start has run.
	/// </summary>
	public static bool IsRequestingTexture
	{ get{ return instance != null && instance.isRequestingTexture; } }
	public static bool IsTextureReady
	{ get{ return instance != null && instance.IsTextureLoaded; } }
	public static Texture2D LastRequestedTexture
	{ get{ return instance != null ? instance.lastRequestedTexture : null;} }

	public static string NewsFeedId { get { return ServerValues.GetString(NEWS_FEED_ID); } }
	public static string NewsFeedLanguageCode { get { return ServerValues.GetString(NEWS_FEED_LANGUAGE_CODE); } }
	
	public RuntimePlatform[] disabledPlatforms;
	public NewsFeedDisplay newsFeedDisplay;
	
	private static ServerValues instance = null;
	
	// Use this for initialization
	void Start ()
	{
		// disable if instance already exists!
		if(instance == null)
		{
			// Only the first ServerValues to start becomes the shared instance; any later one
			// leaves it unchanged and does nothing further.
			instance = this;

			// disable weirdos
			if( IsCurrentRuntimePlatformEnabled() == false )
			{
				// On a platform listed in disabledPlatforms no server request is made, and the
				// news feed display object is removed.
				if(newsFeedDisplay != null)
				{
					Destroy(newsFeedDisplay.gameObject);
				}
            }
            else
			{
				// only request server values for acceptable platforms
				CheckExpiryDate();
            }
        }
    }

	public static bool HasInstance { get { return instance != null; } }

	private static long GetLocalExpirySecondsFromEpoch(long defaultResult)
	{
		return PersistantStore.GetLong(EXPIRE_IN_SECONDS_SINCE_EPOCH_KEY, defaultResult);
	}
	
	private static void SaveLocalExpirySecondsFromEpoch( long secondsSinceEpoch )
	{
		PersistantStore.SaveLong(EXPIRE_IN_SECONDS_SINCE_EPOCH_KEY, secondsSinceEpoch);
		PersistantStore.Sync();
	}
	
	/// <summary>
	/// HasSeenNewsFeedBefore compares against the key written here, so a feed id marked here is
	/// skipped by ProcessNewsFeed from then on.
	/// </summary>
	public static void MarkNewsFeedAsSeen()
	{
		// marks the current news feed ID as being the last one seen by the user
		string lastNewsFeedId = ServerValues.GetString(NEWS_FEED_ID);
		if(lastNewsFeedId != null)
		{
			ServerValues.SaveString(LAST_SEEN_NEWS_FEED_ID, lastNewsFeedId);
		}
	}
	
	/// <summary>
	/// This is plain string equality, so calling it with the current feed id after
	/// MarkNewsFeedAsSeen returns true.
	/// </summary>
	public static bool HasSeenNewsFeedBefore(string newsFeedId)
	{
		// if the last seen news feed is not being set with ID's then this will fail spectacularly!
		string lastNewsFeedId = ServerValues.GetString(LAST_SEEN_NEWS_FEED_ID);
		return lastNewsFeedId == newsFeedId;
	}
	
	public static string GetCachedJson()
	{
		return PersistantStore.GetString(CACHED_JSON_KEY, null);
	}
	
	/// <summary>
	/// Each call rereads the stored expiry. While the current time is below it, the cached JSON is
	/// used; at or past it, or with no stored expiry, a new request starts unless one is already
	/// pending.
	/// </summary>
	public void CheckExpiryDate()
	{
		secondsSinceEpochExpiry = GetLocalExpirySecondsFromEpoch(-1);
		
		bool validExpiryExists = secondsSinceEpochExpiry != -1;
		
		// if we have cached a valid expiry date for the server values and it has not passed, then use the local array
		if(validExpiryExists && DeviceUtils.SecondsSinceEpoch < secondsSinceEpochExpiry)
		{
			// load from locally store expiry
			cachedJson = GetCachedJson();
			if(cachedJson != null)
			{
				Hashtable jsonHashTable = MiniJsonExtensions.hashtableFromJson(cachedJson);
						
				if(jsonHashTable != null)
				{
					// Only the news feed is replayed from the cache; sale flags, buy-all settings
					// and the more-games link were already saved when the response was first
					// loaded.
					ProcessNewsFeed(jsonHashTable);
				}
			}
			
			if( Debug.isDebugBuild )
			{
				Debug.Log("seconds left until next server values update: [" + (secondsSinceEpochExpiry - DeviceUtils.SecondsSinceEpoch) + "]");
				Debug.Log("cached json: [" + cachedJson + "]");
			}
		}
		// otherwise request new info from server
		else if(isRequestingServerValues == false)
		{
			// "android" is sent for any device not identified as an iPhone, iPod or iPad.
			string devicePlatform = "android";
	        if (DeviceUtils.IsIPhoneGenType(DeviceUtils.IPhoneGenType.IPHONE))	
				devicePlatform = "iphone";
	        else if (DeviceUtils.IsIPhoneGenType(DeviceUtils.IPhoneGenType.IPOD))
				devicePlatform = "ipod";
	        else if (DeviceUtils.IsIPhoneGenType(DeviceUtils.IPhoneGenType.IPAD))
				devicePlatform = "ipad";
			
			Vector2 screenDimensions = ScreenUtil.Size;
			string screenWidth = (screenDimensions.x * USABLE_SCREEN_PERCENTAGE).ToString();
			string screenHeight = (screenDimensions.y * USABLE_SCREEN_PERCENTAGE).ToString();
			
			Dictionary<string, string> getParams = new Dictionary<string, string>();
			getParams.Add("model", devicePlatform);
			getParams.Add("screenHeight", screenHeight);
			getParams.Add("screenWidth", screenWidth);
            getParams.Add("languageCode", Localisation.GetLanguageCode());
			// The language code is stored when the request is made, so NewsFeedLanguageCode
			// reports the language of the last request even if that request fails.
			SaveString(NEWS_FEED_LANGUAGE_CODE, Localisation.GetLanguageCode());

			string getUrl = GameConfiguration.GetNewsfeedUrl();
			StartCoroutine(RequestServerValues(getUrl, getParams));
		}
	}
	
	private bool IsCurrentRuntimePlatformEnabled()
	{
		// Returns false as soon as the running platform appears in disabledPlatforms; an empty
		// array enables every platform.
		foreach(RuntimePlatform disabledPlatform in disabledPlatforms)
		{
			if( disabledPlatform == Application.platform)
			{
				// platform disabled, bugger off!
				return false;
			}
		}
		
		// platform is fine!
		return true;
	}
	
	private void SaveCachedJson( string json )
	{
		// cache the server values json
		PersistantStore.SaveString(CACHED_JSON_KEY, json);
		PersistantStore.Sync();
	}

	/// <summary>
	/// Runs as a coroutine that polls once per frame until the download finishes. If building the
	/// form or the WWW throws, the flag is cleared and no waiting happens. A network error is only
	/// logged and no expiry is saved, so the next CheckExpiryDate call requests again.
	/// </summary>
	private IEnumerator RequestServerValues( string url, Dictionary<string, string> getParams)
	{
		isRequestingServerValues = true;
		WWW www = null;
		WWWForm form = null;
		try
		{
			form = new WWWForm();
			foreach(KeyValuePair<string, string> keyVal in getParams)
			{
				form.AddField(keyVal.Key, keyVal.Value);
			}
			
			if(Debug.isDebugBuild)
			{
				// TEMP LOGGING
				string logUrl = url;
				int count = 0;
				foreach(KeyValuePair<string, string> keyVal in getParams)
				{
					logUrl += ((count > 0 ? "&" : "?") + keyVal.Key + "=" + keyVal.Value);
					form.AddField(keyVal.Key, keyVal.Value);
					count++;
				}
				string log = "REQUESTING SERVER VALUES FROM: [ " + logUrl + " ]";
				Debug.Log(log);
			}
			
			www = new WWW(url, form);
		}
		catch(System.Exception e)
		{
			isRequestingServerValues = false;
			Debug.LogError(e.Message);
		}
		
		// The flag is still true here only if the WWW was created.
		if(isRequestingServerValues == true)
		{
			while(www.isDone == false)
			{
				yield return new WaitForEndOfFrame();
			}

			if(string.IsNullOrEmpty(www.error))
			{
				string json = www.text;
				LoadResults(json);	
			}
			else
			{
				Debug.Log(www.error);
			}
		}
		isRequestingServerValues = false;
	}
	
	/// <summary>
	/// Nothing is saved unless the body parses to an object whose expiryTime parses as a long; any
	/// other response is discarded, and the old cache and expiry stay in place.
	/// </summary>
	private void LoadResults(string json)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log("RESULT FROM SERVER VALUES REQUEST: [ " + json + " ]");
		}

        Hashtable jsonObj = MiniJsonExtensions.hashtableFromJson(json);
		if(jsonObj != null)
		{
			object expiryTimeObject = jsonObj["expiryTime"];
			if(expiryTimeObject != null)
			{
				string expiryObjectString = jsonObj["expiryTime"].ToString();
				long expirySeconds = 0;
				bool validExpiryTime = long.TryParse(expiryObjectString, out expirySeconds);
				if(validExpiryTime)
				{
					// expiryTime is relative: 3600 received when the current time is 1,000,000
					// stores 1,003,600.
					long epochSeconds = DeviceUtils.SecondsSinceEpoch + expirySeconds;
					SaveLocalExpirySecondsFromEpoch(epochSeconds);
					
					cachedJson = json;
					SaveCachedJson(cachedJson);
					
					// reset the sales data in case none has been returned!
					string[] skus = PromoBundles.BundleKeys;
					// Every known promo bundle is first marked not on sale, then
					// ProcessAvailableSales marks the listed ones, so a bundle left out of the new
					// response stops being on sale. Swapping these steps would clear the sales
					// just set.
					foreach(string sku in skus)
					{
						SetProductOnSale(sku, false);
					}
					
					ProcessBuyAllSettings(jsonObj);
					
					ProcessAvailableSales(jsonObj);
					
					ProcessMoreGamesLink(jsonObj);
					
					ProcessNewsFeed(jsonObj);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the default when the key is missing or its text is not an int: "5" gives 5, while
	/// "abc" or a missing key gives defaultValue.
	/// </summary>
	private int TryParseStringWithDefaultInt(Hashtable jsonObj, string key, int defaultValue)
	{
		object checkObj = jsonObj[key];
		if(checkObj == null)
		{
			return defaultValue;
		}
		
		string stringValue = jsonObj[key].ToString();
		int intValue = defaultValue;
		bool isValidInt = int.TryParse(stringValue, out intValue );
		
		if(!isValidInt)
		{
			return defaultValue;
		}
		
		return intValue;
	}
	
	/// <summary>
	/// Follows the same rules as the int version: "0.25" gives 0.25f, and a missing or non-numeric
	/// value gives defaultValue.
	/// </summary>
	private float TryParseStringWithDefaultFloat(Hashtable jsonObj, string key, float defaultValue)
	{
		object checkObj = jsonObj[key];
		if(checkObj == null)
		{
			return defaultValue;
		}
		
		string stringValue = jsonObj[key].ToString();
		float floatValue = defaultValue;
		bool isValidFloat = float.TryParse(stringValue, out floatValue );
		
		if(!isValidFloat)
		{
			return defaultValue;
		}
		
		return floatValue;
	}

	private void ProcessBuyAllSettings(Hashtable jsonObj)
	{
		// The section is optional. When it is present both values are written, and each falls back
		// independently, so {"minPackSave":"3"} stores 3 and the default 0.3f.
		Hashtable buyAllSettings = jsonObj["buyall"] as Hashtable;
		if(buyAllSettings != null)
		{
			int buyAllDefaultMinPacksSavingsValue = TryParseStringWithDefaultInt(buyAllSettings, "minPackSave", BUY_ALL_DEFAULT_MIN_PACK_SAVINGS_VALUE);
			float buyAllDefaultSaveUpToPercentageValue = TryParseStringWithDefaultFloat(buyAllSettings, "savePerc", BUY_ALL_DEFAULT_SAVE_UP_TO_PERCENTAGE_VALUE);
			
			PersistantStore.SaveInt(BUY_ALL_BUTTON_MIN_PACK_SAVINGS_KEY, buyAllDefaultMinPacksSavingsValue);
			PersistantStore.SaveFloat(BUY_ALL_BUTTON_SAVE_UP_TO_PERCENTAGE_KEY, buyAllDefaultSaveUpToPercentageValue);
			PersistantStore.Sync();
		}
	}

	/// <summary>
	/// Until a buy-all section has been stored, these return the constant defaults.
	/// </summary>
	public static int GetBuyAllButtonMinPackSavings()
	{
		return PersistantStore.GetInt(BUY_ALL_BUTTON_MIN_PACK_SAVINGS_KEY, ServerValues.BUY_ALL_DEFAULT_MIN_PACK_SAVINGS_VALUE);
	}
	
	public static float GetBuyAllButtonSaveUpToPercentage()
	{
		return PersistantStore.GetFloat(BUY_ALL_BUTTON_SAVE_UP_TO_PERCENTAGE_KEY, ServerValues.BUY_ALL_DEFAULT_SAVE_UP_TO_PERCENTAGE_VALUE);
	}
		
	private void ProcessAvailableSales(Hashtable jsonObj)
	{
		// With an empty or missing list, every bundle stays not on sale after the reset in
		// LoadResults.
		ArrayList availableSales = jsonObj["salesBundles"] as ArrayList;
		if(availableSales != null && availableSales.Count > 0)
		{
			// Elements that are not strings are skipped.
			foreach(object bundleSku in availableSales)
			{
				if(bundleSku is string)
				{
					SetProductOnSale(bundleSku.ToString(), true);
					
					// The top-level minPacksToPurchase applies to every bundle on sale. If it is
					// missing or does not parse, the stored minimum for that bundle is left as is.
					string minPacksToPurchase = System.Convert.ToString(jsonObj["minPacksToPurchase"]);
					int minPackValue = PromoPurchase.GetMinLevelPacksToPurchaseInPromo(bundleSku.ToString());
					bool validMinPacks = int.TryParse(minPacksToPurchase, out minPackValue);
					if(validMinPacks)
					{
						SetMinimumPurchaseableInBundle(bundleSku.ToString(), minPackValue );
					}
				}
			}
		}
	}
	
	private void ProcessMoreGamesLink(Hashtable jsonObj)
	{
		// An empty link string keeps whatever link was stored before.
		object moreGameslinkObject = jsonObj["moregameslink"];
		if(moreGameslinkObject != null)
		{
			string moreGamesLink = moreGameslinkObject.ToString();
			
			if( !string.IsNullOrEmpty(moreGamesLink) )
			{
				SaveString(MORE_GAMES_LINK_KEY, moreGamesLink);
			}
		}
	}
	
	private void ProcessNewsFeed(Hashtable jsonObj)
	{
		// Processing stops early unless there is exactly one message with a url, an href and an id
		// not yet seen; in those early exits nothing about the banner is saved.
		Hashtable newsFeedInfo = jsonObj["newsfeed"] as Hashtable;
		if(newsFeedInfo != null)
		{
			ArrayList newsFeedMessages = newsFeedInfo["messages"] as ArrayList;
		
			// only ever allow ONE message at a time
			if(newsFeedMessages != null && newsFeedMessages.Count == 1)
			{
				Hashtable newsFeedMessage = newsFeedMessages[0] as Hashtable;
				
				// A message that is not an object or lacks its url or href is ignored, as one without
				// an id is.
				if(newsFeedMessage == null || newsFeedMessage["url"] == null || newsFeedMessage["href"] == null)
				{
					return;
				}
				string bannerImageUrl = newsFeedMessage["url"].ToString();
				string bannerHref = newsFeedMessage["href"].ToString();
				
				if(newsFeedMessage["id"] != null )
				{
					string bannerImageId = newsFeedMessage["id"].ToString();
					
					// The id is compared with the last-seen id, not with NEWS_FEED_ID, so a feed
					// received again before MarkNewsFeedAsSeen is called passes this check and is
					// shown again, including from the cache.
					if(HasSeenNewsFeedBefore(bannerImageId) == true)
					{
						// we have seen this news feed image before, disable it!
						return;
					}
					else
					{
						// we have not seen this image before, newsFeedId is new, save this news feed id!
						SaveString(NEWS_FEED_ID, bannerImageId);
					}
				}
				else
				{
					// no news feed id supplied (bad customer -.-), ignore this news feed :/
					return;
				}
				
				int bannerImageWidth = 1;
				// TryParse writes 0 on failure, so a missing or unparseable width becomes 0, which
				// the check below skips.
				if(int.TryParse(System.Convert.ToString(newsFeedMessage["width"]), out bannerImageWidth))
				{
					SaveInt(NEWS_FEED_IMAGE_WIDTH_KEY, bannerImageWidth);
				}
				
				int bannerImageHeight = 1;
				if(int.TryParse(System.Convert.ToString(newsFeedMessage["height"]), out bannerImageHeight))
				{
					SaveInt(NEWS_FEED_IMAGE_HEIGHT_KEY, bannerImageHeight);
				}

				// The url and href are saved even when the size check below prevents display.
				SaveString(NEWS_FEED_IMAGE_URL_KEY, bannerImageUrl);
				SaveString(NEWS_FEED_HREF_KEY, bannerHref);
				
				// A width or height of 1 or less skips display: a server-sent 1, or a missing or
				// unparseable size.
				if(bannerImageWidth > 1 && bannerImageHeight > 1)
				{
					DisplayNewsFeedImage( bannerImageUrl, new Vector2(bannerImageWidth, bannerImageHeight) );
				}
			}
		}
	}
	
	/// <summary>
	/// Each save is followed by Sync, so every stored value is written through at once.
	/// </summary>
	private static void SaveInt(string key, int intValue)
	{
		PersistantStore.SaveInt(key, intValue);
		PersistantStore.Sync();
	}
	
	public static int GetInt(string key, int defaultValue = 0)
	{
		return PersistantStore.GetInt(key, defaultValue);
	}
	
	private static void SaveString(string key, string strValue)
	{
		PersistantStore.SaveString(key, strValue);
		PersistantStore.Sync();
	}
	
	public static string GetString(string key, string defaultValue = default(string))
	{
		return PersistantStore.GetString(key, defaultValue);
	}
	
	private static void SetProductOnSale(string sku, bool isActive)
	{
		if( Debug.isDebugBuild )
		{
			// shit logging!
			Debug.Log("["+ sku +"] set to " + (isActive == true ? "SHOW" : "HIDE"));
		}
		
		PersistantStore.SaveBool(ServerValues.IS_ON_SALE_KEY + sku, isActive);
		PersistantStore.Sync();
	}

	public static bool IsProductOnSale(string sku, bool defaultValue = false)
	{
		return PersistantStore.GetBool(ServerValues.IS_ON_SALE_KEY + sku, defaultValue);
	}
	
	/// <summary>
	/// GetMinimumPurchaseableInBundle returns the caller's default until ProcessAvailableSales
	/// stores a value for that sku.
	/// </summary>
	private static void SetMinimumPurchaseableInBundle(string sku, int minValue)
	{
		PersistantStore.SaveInt(ServerValues.MIN_PURCHASABLE_PACKS_KEY + sku, minValue);
		PersistantStore.Sync();
	}
	
	public static int GetMinimumPurchaseableInBundle(string sku, int defaultValue)
	{
		return PersistantStore.GetInt(ServerValues.MIN_PURCHASABLE_PACKS_KEY + sku, defaultValue);
	}
	
	private void DisplayNewsFeedImage(string url, Vector2 imageSize)
	{
		StartCoroutine( DisplayNewsFeedImageCoroutine(url, imageSize) );
	}
	
	/// <summary>
	/// Waits until no texture download is running, then hands the texture to newsFeedDisplay with
	/// the size the server supplied, not the texture's own size.
	/// </summary>
	private IEnumerator DisplayNewsFeedImageCoroutine(string url, Vector2 imageSize)
	{
		InternalRequestTexture(url);
		
		while(isRequestingTexture)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// if loaded, provide to textureDisplay
		if(IsTextureLoaded)
		{
			newsFeedDisplay.DisplayTexture(lastRequestedTexture, imageSize);
		}
	}
	
	/// <summary>
	/// A call made while a download is running is dropped, not queued.
	/// </summary>
	private void InternalRequestTexture(string url)
	{
		if(isRequestingTexture == false)
		{
			StartCoroutine(RequestTextureCoroutine(url));
		}
	}
	
	/// <summary>
	/// On success lastRequestedTexture is replaced; on an error it keeps whatever it held before.
	/// The flag is cleared at the end in both cases, and callers poll that flag.
	/// </summary>
	private IEnumerator RequestTextureCoroutine(string url)
	{
		isRequestingTexture = true;
		WWW www = null;
		try
		{
			www = new WWW(url);
		}
		catch(System.Exception e)
		{
			isRequestingTexture = false;
			Debug.LogError(e.Message);
			yield break;
		}
		
		while(www.isDone == false)
		{
			yield return new WaitForEndOfFrame();
		}

		if(string.IsNullOrEmpty(www.error))
		{
			lastRequestedTexture = www.texture;
		}
		else
		{
			Debug.Log(www.error);
		}
		isRequestingTexture = false;
	}
	
	/// <summary>
	/// Requires a registered instance; the result is read afterwards through IsRequestingTexture,
	/// IsTextureReady and LastRequestedTexture.
	/// </summary>
	public static void RequestTexture(string url)
	{
		D.Assert(instance != null, "ServerValues instance has not been set!");
		instance.InternalRequestTexture(url);
	}
}
