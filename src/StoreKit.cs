using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton facade over one IStore implementation; everything reads and writes purchase, refund
/// and price state through PersistantStore, so values survive restarts.
/// </summary>
public class StoreKit : MonoBehaviour {
	
	//Active store common interface to store actual
	//implementation, the actual implementation is chosen
	//on application load, and picks between the attached prefabs
	//below.
	public GameObject googlePlayStorePrefab;
	public GameObject iOSStorePrefab;
	public GameObject amazonStorePrefab;
	public GameObject editorStorePrefab;
    public GameObject windowsPhone8Prefab;
	
	IStore storeInterface;
	
	bool initalised;
	
	//How long to wait between checking whether our
	//internet connetion is available
	public float pollingInterval = 10.0f;

	//The minimum time between attempts to check the store
	private const float TIME_LIMIT_TO_RECHECK_STORE = 3600f;

	//The last time we attempted to check the status of our
	//product availability, this stop us constantly checking for
	//the status in the case where we can't connect to iTunes
	float timeLastCheckedAvailability = -TIME_LIMIT_TO_RECHECK_STORE;
	
	public enum State {
		Idle,
		AttemptingPurchase,
		Purchasing,
		Restoring
	}
	
	State _state;
	
	//Instance of the StoreKit class, for Singleton pattern
	static StoreKit instance;
	
	//Fired when the store kit state changes
	public static event Action storeKitUpdated;
	public static event Action storeKitStartedActivity;
	public static event Action storeKitFinishedActivity;
	
	//the number of times restored product info has been 
	bool restorePending;
	int restoredProductsCount;
	
	public const float INVALID_FORMATTED_PRICE_VALUE = -1.0f;
	
	//Singleton method
	public static StoreKit GetInstance() {
		
		if (instance == null) {
			instance = FindObjectOfType(typeof(StoreKit)) as StoreKit;
			if (Application.isPlaying) {
				D.Assert(instance != null, "Cannot Find Prefab Instance of StoreKit in the scene.");
			}
			if (instance != null) {
				instance.Initialise();
			}
		}
		
		return instance;
	}

	public string[] productIdentifiers {
		get {
			return storeInterface != null ? storeInterface.ProductIdentifiers : new string[0];
		}
	}

	public bool HasDownloadedProductList {
		get;
		set;
	}
	
	/// <summary>
	/// Only the Google Play prefab is ever chosen here; the other prefab fields are not read in
	/// this method.
	/// </summary>
	void ChooseStoreImplementation() {
		
		///Find the OS specific store implementation
		///from our set of prefabs
		GameObject prefab = null;
		
		prefab = googlePlayStorePrefab;
		
		if (Application.isPlaying) {
			GameObject impInstance = null;
			
			if (prefab != null) {
				impInstance = Instantiate(prefab) as GameObject;
				
				if(impInstance != null) {
					impInstance.transform.parent = transform; 
					
					//Now test to find the compatible interface
					Component[] componenetsFound = impInstance.GetComponents<Component>();
					
					// Takes the first component implementing IStore; a prefab with two
					// implementations would use whichever GetComponents returns first.
					foreach(Component comp in componenetsFound) {
						if (comp is IStore) {
							storeInterface = comp as IStore;
							break;
						}
					}
				} 
			}
			
			D.Assert(storeInterface != null, "Store Interface was not found in prefab " + (impInstance != null ? impInstance.name : "null"));
		}
	}
	
	
	public bool CanPerformTransaction {
		get {
			// Input is disabled whenever state leaves Idle, so this also refuses a transaction
			// while menus are locked for other reasons.
			return state == State.Idle && MenuManager.MenuInputEnabled;
			}
	}
	
	
	public bool IsProcessingTransaction() {
		return state != State.Idle;
	}	
	
	//Is the product available from the store
	public bool IsProductAvailable(string productIdentifier) {
		return storeInterface.IsProductAvailable(productIdentifier);
	}
	
	public bool CanDisplayProductWithPrice(string productIdentifier) {
		return IsProductAvailable(productIdentifier) || HasCachedPrice(productIdentifier);
	}
	
	//Will attempt to get a store product from the store.
	public StoreProduct GetProduct(string productIdentifier) {
		return storeInterface.GetProduct(productIdentifier);
	}
	
	//Will attempt to make a purchase of productIdentifier
	//will return true if the attempt is made.
	public bool AttemptPurchaseProduct(string productIdentifier) {
		if (!CanPerformTransaction)
			return false;
		
		//Do not attempt to purchase a non-existent product!
		if (!IsProductAvailable(productIdentifier))
			return false;
		
		storeInterface.AttemptPurchaseProduct(productIdentifier);
		
		return true;
	}

	/// <summary>
	/// Alert order matters: store-specific refusal first, then connectivity or missing product
	/// list, then the product-unavailable case.
	/// </summary>
	public void TriggerPurchaseProductAttempt(string productIdentifier, string productUnavailableObject = "", string productUnavailableMethod = "") {
		if (!storeInterface.WillPurchaseAttemptSucceed(productIdentifier, productUnavailableObject, productUnavailableMethod)) {
			storeInterface.ShowProductNotPurchasableReason(productIdentifier, productUnavailableObject, productUnavailableMethod);
		} else {
			if (!DeviceUtils.IsInternetReachable() || !HasDownloadedProductList) {
				Alert.ShowInfoAlert(Strings.StoreCannotConnectHeading, Strings.StoreCannotConnectMessage, Strings.InfoDialogDismiss);
			} else if (!AttemptPurchaseProduct(productIdentifier)) {
				//If not then we cant purchase it!
				if (!IsProductAvailable(productIdentifier)) {
					Alert.ShowInfoAlert(Strings.AppStoreProductUnavailableHeading, Strings.AppStoreProductUnavailableMessage, Strings.InfoDialogDismiss, productUnavailableObject, productUnavailableMethod);
				} else {
					Alert.ShowInfoAlert(Strings.StoreCannotConnectHeading, Strings.StoreCannotConnectMessage, Strings.InfoDialogDismiss);
				}
			}
		}
	}
	
	//Called by the store interface when a 
	//purchase request has go through.
	//NOTE: PurchaseSuccessful can be called when
	//active transaction is not in progress - this
	//can happen when i.e when a queued request has
	//been completed from a previous run.
	public void PurchaseSuccessful(string productIdentifier, bool restored) {

		if (!HasPurchasedProduct(productIdentifier)) {
			restoredProductsCount++;
			Debug.Log("Restored a transaction [Setting to " + restoredProductsCount + "]"); // for now this is just a count, when we want product names we need to do
			// Analytics fire only for live purchases, never during a restore or for restored
			// transactions.
			if (state != StoreKit.State.Restoring && !restored) {
				if (PromoBundles.IsABundleProductIdentifier(productIdentifier)) {
					PromoBundles.TrackBundleEvent("PurchasedBundle", productIdentifier);
				}
				// PurchasedCount is read before the product is marked, so one is added to report
				// the count after this purchase.
				Events.PostPurchasedEvent(CreateKey(productIdentifier, "storekit_"), PurchasedCount + 1);
			}
		}

		// Marked after the HasPurchasedProduct check above, otherwise the count and analytics
		// would never run.
		MarkHasPurchasedProduct(productIdentifier);
		
		//The transaction has been completed so return to Idle
		if (state != StoreKit.State.Restoring) {
			state = StoreKit.State.Idle;
			Updated();
		}
	}
	
	public void PurchaseFailed(string productIdentifier) {
		storeInterface.PurchaseFailed(productIdentifier);
	}
	
	//Called by the store interface when the itunes
	//product list has been downlaoded and validated.
	public void DidDownloadProductList() {
		HasDownloadedProductList = true;
		timeLastCheckedAvailability = Time.realtimeSinceStartup;
		Updated();
	}

	public void ErrorDownloadingPurchases() {
		// Only resets a restore in progress; a download error during a purchase leaves the state
		// unchanged.
		if (restorePending || state == StoreKit.State.Restoring) {
			Alert.ShowInfoAlert(Strings.StoreCannotConnectHeading, Strings.StoreCannotConnectMessage, Strings.InfoDialogDismiss);
			
			restorePending = false;
			state = StoreKit.State.Idle;
		}
	}
	
	public void PurchaseWasCancelledOrRefunded(string productId) {
		MarkHasRefundedProduct(productId);
	}

	//Tells the store interface to restore all previous transactions
	public void RestoreTransactions() {
		if (!CanPerformTransaction) {
			return;
		}

		// Restores are skipped in the editor, before the state changes, so input is never locked
		// there.
		if (Application.isEditor) {
			return;
		}

		state = State.Restoring;
		restoredProductsCount = 0;
		storeInterface.RestoreTransactions();
		
	}
	
	//NOTE: Should we be providing OS specific SKUs to this method?
	public string[] GetUnlockAllSkus() {
		List<string> all = new List<string>();
		string[] prodids = productIdentifiers;
		foreach (string p in prodids) {
			// Prefix match at index zero, so any SKU beginning with this string counts, including
			// variants with suffixes.
			if (p.IndexOf("com.nordalia.puzzleretreat.unlockall") == 0) {
				all.Add(p);
			}
		}
		return all.ToArray();
	}
	
	/// <summary>
	/// A product also counts as purchased when any bundle containing that SKU was bought.
	/// </summary>
	public bool HasPurchasedProduct(string productIdentifier) {
		bool result = PersistantStore.GetBool(CreateKey(productIdentifier, "storekit_"), false);
		if (!result) {
			string[] bundleIds = PromoBundles.GetBundleIdsForSKU(productIdentifier);
			foreach (string bundleId in bundleIds) {
				if (PersistantStore.GetBool(CreateKey(bundleId, "storekit_"), false)) {
					return true;
				}
			}
		}
		
		return result;
	}
	
	//Does the cache of products include one with this SKU
	//NOTE: Should we be providing OS specific SKUs to this method?
	public bool IsSkuAvailable(string sku) {
		return storeInterface.IsSkuAvailable(sku);
	}
	
	//Saves the Store Kit state so we can check that a user
	//has purchased and product
	public void MarkHasPurchasedProduct(string productIdentifier) {
		 
		// A new purchase on Android clears an earlier refund flag so the product is treated as
		// owned again.
		if(DeviceUtils.IsAndroid && HasRefundedProduct(productIdentifier)) {
			ClearRefundedProduct(productIdentifier);
		}
		
		PersistantStore.SaveBool(CreateKey(productIdentifier, "storekit_"), true);
		PersistantStore.Sync();
	}

	public static bool HasCancelledOrRefundedPurchase(string productIdentifier) {
		return GetInstance().HasRefundedProduct(productIdentifier);
	}
	
	public bool HasRefundedProduct(string productIdentifier) {
		// Refund flags are Android only; the assert fires on other platforms but the lookup still
		// runs.
		D.Assert(DeviceUtils.IsAndroid, "Cant refund on not-android builds");
		return PersistantStore.GetBool(CreateRefundKey(productIdentifier), false);
	}
	
	public void MarkHasRefundedProduct(string productIdentifier) {
		D.Assert(DeviceUtils.IsAndroid, "Cant refund on not-android builds");
		PersistantStore.SaveBool(CreateRefundKey(productIdentifier), true);
	}
	
	public void ClearRefundedProduct(string productIdentifier) {
		D.Assert(DeviceUtils.IsAndroid, "Cant refund on not-android builds");
		PersistantStore.ClearKey(CreateRefundKey(productIdentifier));
	}
	
	/*
	Caching a product price
	 */
	public string GetCachedPrice(string productIdentifier) {
		return PersistantStore.GetString(CACHED_PRICE_KEY + productIdentifier, null);
	}
	
	public void SetCachedPrice(string productIdentifier, string price) {
		PersistantStore.SaveString(CACHED_PRICE_KEY + productIdentifier, price);
		PersistantStore.Sync();
	}
	
	public bool HasCachedPrice(string productIdentifier) {
		return !string.IsNullOrEmpty(GetInstance().GetCachedPrice(productIdentifier));
	}

	/*
	Caching a product price currency code
	 */
	public string GetCachedCurrencyCode(string productIdentifier) {
		return PersistantStore.GetString(CACHED_CURRENCY_KEY + productIdentifier, null);
	}
	
	public void SetCachedCurrencyCode(string productIdentifier, string currencyCode) {
		PersistantStore.SaveString(CACHED_CURRENCY_KEY + productIdentifier, currencyCode);
		PersistantStore.Sync();
	}
	
	public bool HasCachedCurrencyCode(string productIdentifier) {
		return !string.IsNullOrEmpty(GetInstance().GetCachedCurrencyCode(productIdentifier));
	}

	private const string CACHED_PRICE_KEY = "OMIT_ICLOUD_SKUAMT_";
	private const string CACHED_CURRENCY_KEY = "OMIT_ICLOUD_CRRNCY_";
	    
	// creates a prefrences key.
	// we take the end of the product id string and leave out the frst bit.
	// this is probably not ideally got open source country locale or other properirty
	private static string CreateKey(string productIdentifier, string prefix = "storekit_") {
		string key = productIdentifier;

		int prefkleng = "com.nordalia.puzzleretreat.".Length;
		if (productIdentifier.Length > prefkleng) {
			key = productIdentifier.Substring(prefkleng);
		}
		return prefix + key;
	}
	
	private static string CreateRefundKey(string productIdentifier) {
		return CreateKey(productIdentifier, "refund_");
	}


	protected void Awake() {
				
		//Ensure we have initialised ourselves.
		if (!initalised) {
			Initialise();
		}
	}

	protected void OnDestroy() {
		instance = null;
	}
	
	//Setter for state, more descriptive name in property
	public State state {
		get {
			return _state;
		}

		// Input is disabled and the started event fires only when leaving Idle, and re-enabled
		// only on returning to Idle; moves between non-idle states fire nothing.
		set {
			if (_state != value) {
				
				//When we leave the state of Idle we want to
				//block user input
				if (_state == State.Idle) {
					MenuManager.DisableMenuInput();
					if (storeKitStartedActivity != null) {
						storeKitStartedActivity();
					}
				}
				else if (value == State.Idle) {
					MenuManager.EnableMenuInput();
					if (storeKitFinishedActivity != null) {
						storeKitFinishedActivity();
					}
				}
				
				_state = value;
			}
		}
	}
	
	//Returns the count of all purchased products
	public int PurchasedCount {
		get {
			int count = 0;
			foreach (string identifier in productIdentifiers) {
				if (HasPurchasedProduct(identifier)) {
					count++;
				}
			}
			return count;
		}
	}
	
	void Initialise() {
		
		instance = this;
		
		//Find out what platform we are running on and attempt
		//to find a matching store implementation
		ChooseStoreImplementation();
		
		if (storeInterface != null) {
			storeInterface.Initialise();
		}
		
		initalised = true;

		StartCoroutine(MonitorInternet());
	}

	/// <summary>
	/// Polls every pollingInterval seconds until the list downloads; the actual store request is
	/// further throttled to once per hour by UpdateProductListIfDirty.
	/// </summary>
	IEnumerator MonitorInternet() {
		
		while(!HasDownloadedProductList) {
			
			//If we have an internet connection then see
			//if the product list is ok.
			if(DeviceUtils.IsInternetReachable()) {
				
				UpdateProductListIfDirty();
			}
			
			yield return new WaitForSeconds(pollingInterval);
		}
	}
	
	//Fired on each OSStore to signal an event
	//has happened - not fantastic we need to
	//find a better way to manage the state of
	//the network with callbacks.
	public void Updated() {
		if (storeKitUpdated != null) {
			storeKitUpdated();
		}
	}

	//Checks with the store interface implementation if we
	//are uptodate or not
	public bool IsProductListUptoDate() {
		return storeInterface.IsProductListUptoDate();
	}
	
	//Should hit the store interface
	//check if the product list is up to date, if not
	//re-download
	public void UpdateProductListIfDirty() {
		//Find out if the list is up to date - this prevents us from
		//Attempting this constantly.
		if(!HasDownloadedProductList || !IsProductListUptoDate()) {
			
			float timeSinceLastPolled = Time.realtimeSinceStartup - timeLastCheckedAvailability;
			
			if(timeSinceLastPolled >= TIME_LIMIT_TO_RECHECK_STORE) {
				ForceUpdateProductList();
			}
		}
	}
	
	void OnApplicationPause(bool paused) {
		if (!paused) {
			// Throws if no store implementation was found, since storeInterface is not checked
			// here.
			storeInterface.ApplicationGainedFocus();
		}
	}
	
	//Force an update to the product list, this is
	//not guaranteed to succeed as the store interface
	//may be in the middle of an activity i.e purchase
	void ForceUpdateProductList() {
		if (storeInterface != null) {
			storeInterface.ForceUpdateProductList();
		}
	}
	
	/// <summary>
	/// Short delay lets the remaining restore callbacks arrive before the count is reported.
	/// </summary>
	IEnumerator RestoreWaitForProducts() {
		
		restorePending = true;
		
		yield return new WaitForSeconds(DeviceUtils.IsAndroid ? 0.01f : 0.3f);
		
		if (restoredProductsCount == 0) {
			Alert.ShowInfoAlert(Strings.NoTransactionsHeading, Strings.NoTransactionsMessage, Strings.InfoDialogDismiss);
		} else {		
			string msg;
			
			if (restoredProductsCount == 1) {
				msg = Strings.OneTransactionRestoredMessage;
			} else {
				msg = string.Format(Strings.NTransactionsResoredMessage, restoredProductsCount);
			}
			Alert.ShowInfoAlert(Strings.TransactionsRestoredHeading, msg, Strings.InfoDialogDismiss);
		}

		if(Debug.isDebugBuild) {
			Debug.Log("Restore transactions finished [Setting to 0]");
		}

		restoredProductsCount = 0;
		
		state = StoreKit.State.Idle;
		
		Updated();
		
		restorePending = false;

	}
	
	//dirty bit, complete restore will not occur on android until products are checked for inside purchase history
	//this is why we used to have to go through the puzzle list - we do this now implicitly!
	public void FinishRestoring() {
		// The restorePending flag keeps repeated FinishRestoring calls from starting a second
		// coroutine and a second alert.
		if (!restorePending) {
			StartCoroutine(RestoreWaitForProducts());
		}
	}
	
	public static string GetFormattedTier3Price(string currencyCode) {
		switch (currencyCode) {
		case "USD": return "$2.99";
		case "MXN": return "$39.00";
		case "CAD": return "$2.99";
		case "GBP": return "£1.99";
		case "EUR": return "2,69";
		case "CHF": return "3.00";
		case "SEK": return "22,00";
		case "NOK": return "21,00";
		case "DKK": return "19,00";
		case "AUD": return "$2.99";
		case "NZD": return "$4.19";
		case "CNY": return "¥18.00";
		case "JPY": return "¥250";
		case "HKD": return "$23.00";
		case "SGD": return "$3.98";
		case "TWD": return "$90";
		case "INR": return "170";
		case "IDR": return "29.000";
		case "ILS": return "11.90";
		case "RUB": return "99 p.";
		case "SAR": return "10.99";
		case "ZAR": return "24.99";
		case "TRY": return "5,49";
		case "AED": return "10.99";
		}
		return string.Empty;
	}
	
	public static bool AreAllFormattedPricesEqual(string[] productIdentifiers) {
		D.Assert(productIdentifiers != null && productIdentifiers.Length >= 2, "Unable to compare prices of null productIdentifiers or a collection less than 2");

		string comparedProductPrice = productIdentifiers[0];
		for (int i = 1; i < productIdentifiers.Length; i++) {
			// Compares each product's price with the first product's price; formatting the first
			// one again on each pass does not change the result.
			if (!GetFormattedPrice(productIdentifiers[i]).Equals(GetFormattedPrice(comparedProductPrice))) {
				return false;
			}
		}
		
		return true;
	}
	
	const string validNumericCharsString = "0123456789";
	const string validNonNumericCharsString = ".,";
	
	static string PERIOD_CHAR = ".";
	static string COMMA_CHAR = ",";
	static string NO_CHAR = string.Empty;
	
	static char[] validNumericChars = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
	
	static List<char> nonZeroNumericValues = new List<char> {'1', '2', '3', '4', '5', '6', '7', '8', '9'};
	
	private static bool AreCharsValidToParse(string charsToParse) {
		foreach (char c in charsToParse) {
			if (!validNumericCharsString.Contains(c.ToString()) && !validNonNumericCharsString.Contains(c.ToString())) {
				return false;
			}
		}

		return true;
	}
	
	// convert "," to "." even if the product format is "1,234.56"
	private static string FixCommas(string formattedPrice) {
		// With exactly one period, commas are treated as thousands separators: "1,234.56" becomes
		// "1234.56". Otherwise they become decimal points: "2,99" becomes "2.99".
		int indexOfFirstPeriod = formattedPrice.IndexOf(PERIOD_CHAR);
		int indexOfLastPeriod = formattedPrice.LastIndexOf(PERIOD_CHAR);
		if (indexOfFirstPeriod != -1 && indexOfFirstPeriod == indexOfLastPeriod) {
			// if we only find one period and it is before the comma, then simply remove the comma..
			// this is because the format is "1,234"
			return formattedPrice.Replace(COMMA_CHAR, NO_CHAR);
		}
		
		// otherwise we replace the comma with a period and assume we had German/French currency formatting
		return formattedPrice.Replace(COMMA_CHAR, PERIOD_CHAR);
	}
	
	//ignores spaces in string
	private static string GetValidCharsToParse(string formattedPrice) {
		// Trims to the span from the first digit to the last, dropping currency symbols on either
		// side; "£1.99" gives "1.99". Anything other than a digit, comma or period inside the span
		// makes the result null.
		int indexOfFirstValidNumericChar = formattedPrice.IndexOfAny(validNumericChars);
		int indexOfLastValidNumericChar = formattedPrice.LastIndexOfAny(validNumericChars);
		
		if (indexOfFirstValidNumericChar == -1 && indexOfLastValidNumericChar == -1) {
			return null;
		}
		
		int lengthToSubstringBy = (indexOfLastValidNumericChar - indexOfFirstValidNumericChar) + 1;
		string charsToParse = formattedPrice.Substring(indexOfFirstValidNumericChar, lengthToSubstringBy);
		
		if (AreCharsValidToParse(charsToParse)) {
			return charsToParse;
		}
		return null;
	}
	
	private static bool TryFixAndParse(string str, out float outVal) {
		return float.TryParse(FixCommas(str), out outVal);
	}

	/// <summary>
	/// Returns the value of the formatted price.
	/// e.g. "£1.99" yields 1.99f
	/// 	 "2,99zł" yields 2.99f
	/// NOTE: You must take into account that there may not always be 2 decimal places (such as with the Japanese yen: "￥250")
	/// </summary>
	/// <returns>The formatted price value.</returns>
	/// <param name="formattedPrice">Formatted price.</param>
	public static float GetFormattedPriceValue(string formattedPrice) {
		string charsToParse = GetValidCharsToParse(formattedPrice);
		if (charsToParse == null) {
			return INVALID_FORMATTED_PRICE_VALUE;
		}
		
		float priceValue;
		if (TryFixAndParse(charsToParse, out priceValue)) {
			return priceValue;
		}
		
		return INVALID_FORMATTED_PRICE_VALUE;
	}
	
	/// <summary>
	/// Returns the format of the formatted price.
	/// e.g. "£1.99" yields "£{0}"
	/// 	 "$0.99" yields "${0}"
	/// 	 "0.99zł" yields "{0}zł"
	/// 	 "￥250" yields "￥{0}"
	/// </summary>
	/// <returns>The formatted price format.</returns>
	/// <param name="formattedPrice">Formatted price.</param>
	public static string GetFormattedPriceFormat(string formattedPrice) {
		string charsToParse = GetValidCharsToParse(formattedPrice);
		if (charsToParse == null) {
			return null;
		}

		float priceValue;
		if (TryFixAndParse(charsToParse, out priceValue)) {
			// Replaces the numeric span with a placeholder, so "0.99zł" becomes "{0}zł".
			return formattedPrice.Replace(charsToParse, "{0}");
		}
		
		return null;
	}
	
	/// <summary>
	/// Rounds the price value to the nearest tenth (i.e. 1.98f rounds to 1.99f .. 1.94f rounds to 1.89f), and
	/// then subtracts a hundreth. This allows us to make something appear as a point five pence cheaper.
	/// 
	/// You should only use this function if the product has a format that ends in 9, for example, if the product
	/// has a format of {0}.49, then {0}.39 is nice and simple.
	/// But if we have GBP format of £0.99, then subtracting 1 pence as per the example above results in £0.98.
	/// The solution to this? Do this function above! :)
	/// </summary>
	/// <returns>The to nearest tenth and minus a hundreth.</returns>
	/// <param name="priceValue">Price value.</param>
	public static float RoundToNearestTenthAndMinusAHundreth(float priceValue) {
		// Example: 1.98 gives floor(20.3)/10 = 2.0, minus 0.01 = 1.99. Float rounding can leave a
		// tiny error, so format the result before showing it.
		return Mathf.Floor(priceValue * 10 + 0.5f) / 10 - 1f / 100; 
	}
	
	static int LastIndexOfInvalidNumericChar(string str) {
		for (int i = str.Length - 1; i >= 0; i--) {
			if (!validNumericCharsString.Contains(str[i].ToString())) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// This is exactly the same as GetFormattedPriceValue, except instead of returning a value, it returns
	/// a string format to allow us to display prices as equal decimal places in a UILabel.
	/// 
	/// Example: GVS Rule #1: "Tiered prices must be in the same currency and the same number of decimal places.".
	/// However amazon try hard to break this rule. Our iOS price is $1.99 and our Google Play price is R24.99.
	/// When rendered in a label, the two are not consistent, and so we want to force prices with two numbers after
	/// the significant decimal place.
	/// Using this function, we return "{0:0.00}" instead of "$1.99" or "R24.99", and then apply that to the
	/// numerical price value in the product scroll pane, giving us the result we need.
	/// </summary>
	/// <returns>The price value format.</returns>
	/// <param name="formattedPrice">Formatted price.</param>
	public static string GetPriceValueFormat(string formattedPrice) {
		string charsToParse = GetValidCharsToParse(formattedPrice);
		if (charsToParse == null) {
			return null;
		}
		
		float priceValue;
		if (TryFixAndParse(charsToParse, out priceValue)) {
			// The last non-digit is taken as the decimal separator; "24.99" gives "{0:0.00}", and
			// "250" gives "{0:0}".
			int indexOfInvalidNumericChar = LastIndexOfInvalidNumericChar(charsToParse);
			
			// if indexOfInvalidNumericChar is -1, then the entire string is numeric and we use a format without decimals.
			if (indexOfInvalidNumericChar == -1) {
				charsToParse = "0";
			} else {
				int lengthToSubstringBy = charsToParse.Length - indexOfInvalidNumericChar - 1;
				
				string parsedPriceDecimals = charsToParse.Substring(indexOfInvalidNumericChar + 1, lengthToSubstringBy);
				string seperatorChar = charsToParse[indexOfInvalidNumericChar].ToString();
				
				foreach (char numericChar in validNumericChars) {
					parsedPriceDecimals = parsedPriceDecimals.Replace(numericChar, '0');
				}
				
				charsToParse = string.Format("0{0}{1}", seperatorChar, parsedPriceDecimals);
			}
			
			charsToParse = string.Format("{{0:{0}}}", charsToParse);
			return charsToParse;
		}
		
		return null;
	}
	
	public static string GetCurrencyCode(string productIdentifier) {
		if (GetInstance().IsProductAvailable(productIdentifier)) {
			string productCurrencyCode = GetInstance().GetProduct(productIdentifier).currencyCode;
			GetInstance().SetCachedCurrencyCode(productIdentifier, productCurrencyCode);
			return productCurrencyCode;
		} else if (GetInstance().HasCachedCurrencyCode(productIdentifier)) {
			return GetInstance().GetCachedCurrencyCode(productIdentifier);
		}
		return string.Empty;
	}
	
	static string FixYenPrice(string priceString) {
		// Normalises symbols that may not render in the label font.
		return priceString.Replace("₨", "Rs").Replace('￥', '¥').Replace('Р', 'p'); // the last replace is a cyrillic P
	}
	
	static string FixFreePrice(string priceString) {
		// A price containing no digit from 1 to 9, such as "$0.00", is shown as the free text.
		foreach (char c in priceString) {
			if (nonZeroNumericValues.Contains(c)) {
				return priceString;
			}
		}
		return Strings.LevelPackPriceFree;
	}
	
	static string GetFormattedEditorPrice(string productIdentifier) { 
		if (productIdentifier.IndexOf("bundle") != -1 || productIdentifier.IndexOf("unlockall") != -1) {
			switch (Localisation.GetDebugCurrency()) {
			case Localisation.Currency.USD: return "$1.99";
			case Localisation.Currency.MXD: return "$26.00";
			case Localisation.Currency.CAD: return "$1.99";
			case Localisation.Currency.GBP: return "£1.39";
			case Localisation.Currency.EUR: return "1,79 €";
			case Localisation.Currency.SEK: return "14,00 kr";
			case Localisation.Currency.NOK: return "14,00 kr";
			case Localisation.Currency.DKK: return "14,00 kr";
			case Localisation.Currency.AUD: return "$1.99";
			case Localisation.Currency.NZD: return "$2.59";
			case Localisation.Currency.CNY: return "CN¥12.00";
			case Localisation.Currency.JPY: return "JP¥170";
			case Localisation.Currency.HKD: return "HK$ 16.00";
			case Localisation.Currency.SGD: return "S$ 2.58";
			case Localisation.Currency.TWD: return "NT$ 60";
			case Localisation.Currency.INR: return "₨ 110";
			case Localisation.Currency.IDR: return "Rp 18.500";
			case Localisation.Currency.ILS: return "NIS 7.90";
			case Localisation.Currency.RUB: return "66 p.";
			case Localisation.Currency.SAR: return "SR 7.39";
			case Localisation.Currency.ZAR: return "R15.99";
			case Localisation.Currency.TRL: return "3,59 TL";
			case Localisation.Currency.AED: return "AED 7.39";
			}
		} else {
			switch (Localisation.GetDebugCurrency()) {
			case Localisation.Currency.USD: return "$0.99";
			case Localisation.Currency.MXD: return "$13.00";
			case Localisation.Currency.CAD: return "$0.99";
			case Localisation.Currency.GBP: return "£0.69";
			case Localisation.Currency.EUR: return "0,89 €";
			case Localisation.Currency.SEK: return "7,00 kr";
			case Localisation.Currency.NOK: return "7,00 kr";
			case Localisation.Currency.DKK: return "7,00 kr";
			case Localisation.Currency.AUD: return "$0.99";
			case Localisation.Currency.NZD: return "$1.29";
			case Localisation.Currency.CNY: return "CN¥6.00";
			case Localisation.Currency.JPY: return "JP¥85";
			case Localisation.Currency.HKD: return "HK$ 8.00";
			case Localisation.Currency.SGD: return "S$ 1.28";
			case Localisation.Currency.TWD: return "NT$ 30";
			case Localisation.Currency.INR: return "₨ 55";
			case Localisation.Currency.IDR: return "Rp 9.500";
			case Localisation.Currency.ILS: return "NIS 3.90";
			case Localisation.Currency.RUB: return "33 p.";
			case Localisation.Currency.SAR: return "SR 3.69";
			case Localisation.Currency.ZAR: return "R7.99";
			case Localisation.Currency.TRL: return "1,79 TL";
			case Localisation.Currency.AED: return "AED 3.69";
			}
		}
		return string.Empty;
	}
	
	public static string GetFormattedPrice(string productIdentifier) {
		if (GetInstance().IsProductAvailable(productIdentifier)) {
			// Editor prices come from the debug currency table rather than from the store product.
			if (Application.isEditor) {
				return GetFormattedEditorPrice(productIdentifier);
			}
			else {
				if (GetInstance().GetProduct(productIdentifier).formattedPrice == null) {
					Debug.LogWarning("Formatted Price has not been set for product: [" + productIdentifier + "]");
					return string.Empty;
				}
				
				string price = GetInstance().GetProduct(productIdentifier).formattedPrice;
				price = FixYenPrice(price);
				price = FixFreePrice(price);
				return price;
			}
		} else if (GetInstance().HasCachedPrice(productIdentifier)) {
			return GetInstance().GetCachedPrice(productIdentifier);
		}
		return string.Empty;
	}
}
