/*
 * Connects the game to a native Android billing plugin, reached through a Java class named in the
 * game settings, and reports every result to the shared StoreKit instance. Start runs setup, which
 * hands the plugin the SKU list, the license key, this GameObject's name and the names of callback
 * methods, so the private callbacks here are entry points the native side invokes by name. Setup
 * completion parses a JSON payload of purchased, cancelled and product-detail entries, fills the
 * product dictionary, sets the initialised flag and tells StoreKit the list is ready. MakePurchase
 * records the SKU before calling the plugin, so the success and failure callbacks can fall back on
 * it. In the editor no plugin is called and setup counts as complete at once.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AndroidBilling : MonoBehaviour
{
    /// <summary>
    /// In debug builds this makes RestorePurchases step through the debugResponse values instead of
    /// contacting the plugin.
    /// </summary>
    public bool debugTogglePurchaseWithRestoreButton = false;

    /// <summary>
    /// Just used to track the last purchase attempted.
    /// This is used only for convenience when displaying messages in debug builds and assisting with testing.
    /// </summary>
    private string lastAttemptedPurchase;

    /// <summary>
    /// The gap RedownloadList requires since lastRequest; with 60, a call made 45 seconds after the
    /// last request does nothing.
    /// </summary>
    public float minSecondsBetweenRequests = 60f;

    /// <summary>
    /// Set from Time.realtimeSinceStartup by setup and by redownload requests; it starts at 0, so
    /// the first RedownloadList goes ahead only once realtime exceeds minSecondsBetweenRequests.
    /// </summary>
    private float lastRequest = 0;

    /// <summary>
    /// Forced outcome for debug builds: MakePurchase sends a test SKU for each value except
    /// DONT_OVERRIDE_RESPONSE, which buys the real SKU.
    /// </summary>
    public enum BillingDebugResponse
    {
        DONT_OVERRIDE_RESPONSE = 0,
        PURCHASED = 1,
        CANCELLED = 2,
        REFUNDED = 3,
        UNAVAILABLE = 4
    };

    public BillingDebugResponse debugResponse = BillingDebugResponse.PURCHASED;

    /// <summary>
    /// Product data downloaded from Google Play.
    /// </summary>
    private Dictionary<String, StoreProduct> productList = new Dictionary<string, StoreProduct>();

    /// <summary>
    /// Returns a new list, so callers cannot change the dictionary through it.
    /// </summary>
    public List<StoreProduct> GetProductList()
    {
        return new List<StoreProduct>(productList.Values);
    }

    /// <summary>
    /// This is your Google Play license key.
    /// </summary>
    public string billingKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    // Use this for initialization
    void Start()
    {
        AndroidJNIHelper.debug = true;

        this.InitialiseInAppBilling();
    }

    /// <summary>
    /// Read from StoreKit on every access, so setup, redownload and the download checks always use
    /// StoreKit's current identifiers.
    /// </summary>
    public string[] SKUS
    {
        get
        {
            return StoreKit.GetInstance().productIdentifiers;
        }
    }

    /// <summary>
    /// An empty SKU array returns true.
    /// </summary>
    public bool HasDownloadedAllProducts()
    {
        foreach (string sku in SKUS)
        {
            if (!productList.ContainsKey(sku))
            {
                return false;
            }
        }

        return true;
    }

    public bool IsSkuAvailable(string sku)
    {
        return productList.ContainsKey(sku);
    }

    private void InitialiseInAppBilling()
    {
        if (!Application.isEditor)
        {
            // Set up the callback handlers 
            GameSettingsAndroid settings = GameConfiguration.GetGameSettings<GameSettingsAndroid>();

            using (AndroidJavaClass pluginClass = new AndroidJavaClass(settings.activityName))
            {
                if (Debug.isDebugBuild)
                {
                    pluginClass.CallStatic("SetDebug", new object[] { true, "PuzzleRetreat" });
                }

                // Stamped before the plugin call, so the RedownloadList throttle counts from this
                // attempt even when setup later fails.
                this.lastRequest = Time.realtimeSinceStartup;

                // The last two strings must match method names in this class; renaming
                // InAppBillingSetupComplete or InAppBillingSetupFailed breaks these callbacks.
                pluginClass.CallStatic("InitInAppPurchases", new object[] {
            this.SKUS,
            this.billingKey,
            base.gameObject.name,
            "InAppBillingSetupComplete",
            "InAppBillingSetupFailed"
            });
            }
        }

        // With no native plugin, billing counts as initialised and supported, and StoreKit is told
        // the list was downloaded while productList stays empty.
        if (Application.isEditor)
        {
            this.lastRequest = Time.realtimeSinceStartup;

            this.initialised = true;
            this.billingUnsupported = false;
            this.DidDownloadProductList();
        }
    }

    /// <summary>
    /// Set only by setup completion or the editor path and never cleared, so until then
    /// RestorePurchases keeps retrying setup.
    /// </summary>
    private bool initialised = false;
    private bool billingUnsupported = false;

    public bool IsInitialised()
    {
        return this.initialised;
    }

    /// <summary>
    /// Before setup this retries initialisation; afterwards it asks the plugin to redownload
    /// products, or in the debug toggle mode cycles the forced response.
    /// </summary>
    public void RestorePurchases()
    {
        if (!this.IsInitialised())
        {
            this.InitialiseInAppBilling();
        }
        else
        {
            if (Debug.isDebugBuild && debugTogglePurchaseWithRestoreButton)
            {
                // Cycle order: PURCHASED, CANCELLED, REFUNDED, UNAVAILABLE,
                // DONT_OVERRIDE_RESPONSE, then back to PURCHASED.
                switch (debugResponse)
                {
                    case BillingDebugResponse.PURCHASED:
                        debugResponse = BillingDebugResponse.CANCELLED;
                        break;
                    case BillingDebugResponse.CANCELLED:
                        debugResponse = BillingDebugResponse.REFUNDED;
                        break;
                    case BillingDebugResponse.REFUNDED:
                        debugResponse = BillingDebugResponse.UNAVAILABLE;
                        break;
                    case BillingDebugResponse.UNAVAILABLE:
                        debugResponse = BillingDebugResponse.DONT_OVERRIDE_RESPONSE;
                        break;
                    default:
                        debugResponse = BillingDebugResponse.PURCHASED;
                        break;
                }

                Debug.Log("Override Purchase Response: " + debugResponse.ToString());

                // Shows the newly chosen mode on the restore button's label.
                RestorePurchases restoreButton = GameObject.Find("Game Menu Root").GetComponentInChildren<RestorePurchases>();

                if (restoreButton != null)
                {
                    restoreButton.GetComponentInChildren<UILabel>().text = debugResponse.ToString();
                }

                // Ends the restore flow without a native request.
                this.DidDownloadProductList();
            }
            else
            {
                this.lastRequest = Time.realtimeSinceStartup;

                GameSettingsAndroid settings = GameConfiguration.GetGameSettings<GameSettingsAndroid>();

                using (AndroidJavaClass pluginClass = new AndroidJavaClass(settings.activityName))
                {
                    pluginClass.CallStatic("RedownloadProductList", new object[] { this.SKUS, true });
                }
            }
        }
    }

    public bool IsBillingSupported()
    {
        return !this.billingUnsupported;
    }

    /// <summary>
    /// Throttled refresh: with lastRequest at 10 and a gap of 60, a call at 70 does nothing because
    /// 60 is not greater than 60, while a call at 71 runs RestorePurchases.
    /// </summary>
    public void RedownloadList()
    {
        float currentTime = Time.realtimeSinceStartup;

        if (currentTime - this.lastRequest > this.minSecondsBetweenRequests)
        {
            this.RestorePurchases();
        }
    }

    /// <summary>
    /// Only the numeric result 3 marks billing as unsupported; other codes and non-numeric text
    /// leave the flag alone. StoreKit is told of the failure in every case.
    /// </summary>
    private void InAppBillingSetupFailed(string result)
    {
        int resultCode = 0; // unknown
        if (int.TryParse(result, out resultCode))
        {
            if (resultCode == 3)
            {
                this.billingUnsupported = true;
            }
        }

        StoreKit.GetInstance().ErrorDownloadingPurchases();
    }

    /// <summary>
    /// Entries in the purchased and cancelled arrays may be JSON objects carrying productId or bare
    /// SKU strings, and both forms are handled; purchases found here are reported with the flag
    /// true.
    /// </summary>
    private void InAppBillingSetupComplete(string param)
    {
        Hashtable theData = MiniJsonExtensions.hashtableFromJson(param);

        ArrayList purchased = theData["purchased"] as ArrayList;

        ArrayList cancelled = theData["cancelled"] as ArrayList;

        ArrayList skus = theData["skuDetails"] as ArrayList;

        foreach (object purchase in purchased)
        {
            if (purchase is Hashtable)
            {
                Hashtable purch = purchase as Hashtable;
                string sku = purch["productId"] as string;
                StoreKit.GetInstance().PurchaseSuccessful(sku, true);
            }
            else if (purchase is String)
            {
                string sku = purchase as string;
                StoreKit.GetInstance().PurchaseSuccessful(sku, true);
            }
        }

        foreach (object cancel in cancelled)
        {
            if (cancel is Hashtable)
            {
                Hashtable cancelled_item = cancel as Hashtable;
                string sku = cancelled_item["productId"] as string;
                StoreKit.GetInstance().PurchaseWasCancelledOrRefunded(sku);
            }
            else if (cancel is String)
            {
                string sku = cancel as string;
                StoreKit.GetInstance().PurchaseWasCancelledOrRefunded(sku);
            }
        }

        foreach (object skuitem in skus)
        {
            if (skuitem is Hashtable)
            {
                StoreProduct thestoreproduct = new StoreProduct();
                Hashtable skudata = skuitem as Hashtable;

                thestoreproduct.title = skudata["title"] as string;
                // The store's price text is used for both price and formattedPrice, with no
                // numeric parsing.
                thestoreproduct.price = thestoreproduct.formattedPrice = skudata["price"] as string;
                thestoreproduct.description = skudata["description"] as string;
                thestoreproduct.productIdentifier = skudata["productId"] as string;

                // A repeated download replaces the earlier entry for the same product ID instead
                // of failing on a duplicate Add.
                if (productList.ContainsKey(thestoreproduct.productIdentifier))
                {
                    productList[thestoreproduct.productIdentifier] = thestoreproduct;
                }
                else
                {
                    productList.Add(thestoreproduct.productIdentifier, thestoreproduct);
                }
            }

            Debug.Log("Details:" + skuitem.ToString());
        }

        // Set only after every entry is processed, and this also clears an unsupported flag left
        // by an earlier failed setup.
        this.initialised = true;
        this.billingUnsupported = false;

        this.DidDownloadProductList();
    }

    private void ProcessPurchase(string sku)
    {
        GameSettingsAndroid settings = GameConfiguration.GetGameSettings<GameSettingsAndroid>();

        using (AndroidJavaClass pluginClass = new AndroidJavaClass(settings.activityName))
        {
            pluginClass.CallStatic("MakePurchase", new object[] { 
            sku,
            "PurchaseCompleteSuccess",
            "PurchaseCompleteFailure"
            });
        }
    }

    public StoreProduct GetStoreProduct(string productIdentifier)
    {
        if (productList.ContainsKey(productIdentifier))
        {
            return productList[productIdentifier];
        }

        return null;
    }

    public bool IsProductAvailable(string productIdentifier)
    {
        return GetStoreProduct(productIdentifier) != null;
    }

    /// <summary>
    /// In debug builds a reply naming a test SKU is credited to lastAttemptedPurchase instead, and
    /// a refunded test reply is revoked straight away. Other replies are credited to the productId
    /// in the JSON, with the flag false, unlike the true used during setup.
    /// </summary>
    private void PurchaseCompleteSuccess(string json)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Purchasing was successful[" + json + "]");
        }

        if (Debug.isDebugBuild && json.Contains("android.test"))
        {
            StoreKit.GetInstance().PurchaseSuccessful(lastAttemptedPurchase, false);

            if (json.Contains("android.test.refunded"))
            {
                StoreKit.GetInstance().PurchaseWasCancelledOrRefunded(lastAttemptedPurchase);
            }
        }
        else
        {
            Hashtable purch = MiniJsonExtensions.hashtableFromJson(json);
            string sku = purch["productId"] as string;

            StoreKit.GetInstance().PurchaseSuccessful(sku, false);
        }


        // Cleared so a later callback without a SKU cannot reuse this purchase.
        this.lastAttemptedPurchase = null;

        StoreKit.GetInstance().Updated();
    }

    private void PurchaseCompleteFailure(string json)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Purchasing FAILED[" + json + "]");
        }

        // An empty payload has no details, so the failure is charged to lastAttemptedPurchase.
        if (json.Length > 0)
        {
            try
            {
                Hashtable errorData = MiniJsonExtensions.hashtableFromJson(json);
                string sku = errorData["productId"] as string;

                // The failure payload may omit productId, in which case the last attempted SKU is
                // used.
                if (sku == null)
                {
                    sku = lastAttemptedPurchase;
                }

                // When the code arrives as a string that is not a number, TryParse leaves 0, which
                // takes the failure branch like any code other than 7.
                int errorCode = 1;

                // the response code can be passed either as an int or a string, depending on the library version
                if (errorData["responseCode"].GetType() == typeof(int))
                {
                    errorCode = (int)errorData["responseCode"];
                }
                else
                {
                    int.TryParse(errorData["responseCode"].ToString(), out errorCode);
                }


                // Code 7 counts as already owned: the item is credited, an info alert appears and
                // StoreKit refreshes, instead of a failure being reported.
                if (errorCode == 7)
                {
                    if (Debug.isDebugBuild && json.Contains("android.test"))
                    {
                        StoreKit.GetInstance().PurchaseSuccessful(this.lastAttemptedPurchase, true);
                    }
                    else
                    {
                        StoreKit.GetInstance().PurchaseSuccessful(sku, true);
                    }

                    Alert.ShowInfoAlert(string.Empty, Strings.AlreadyPurchasedMessage, Strings.InfoDialogDismiss);

                    // refresh UI
                    StoreKit.GetInstance().Updated();
                }
                else
                {
                    StoreKit.GetInstance().PurchaseFailed(sku);
                }
            }
            catch (Exception ex)
            {
                // Any parse or lookup error, including a missing responseCode, is logged and
                // reported as a failure of the last attempted SKU.
                Debug.LogWarning(ex.ToString());

                StoreKit.GetInstance().PurchaseFailed(this.lastAttemptedPurchase);
            }
        }
        else
        {
            StoreKit.GetInstance().PurchaseFailed(this.lastAttemptedPurchase);
        }



        // Cleared on every path, matching the success callback.
        this.lastAttemptedPurchase = null;
    }

    /// <summary>
    /// If a restore is in progress it is finished before StoreKit hears that the list was
    /// downloaded.
    /// </summary>
    private void DidDownloadProductList()
    {
        if (StoreKit.GetInstance().state == StoreKit.State.Restoring)
        {
            StoreKit.GetInstance().FinishRestoring();
        }
        StoreKit.GetInstance().DidDownloadProductList();
    }

    public void MakePurchase(string sku)
    {
        // Recorded before the plugin call because the callbacks use it when the reply lacks a
        // usable SKU.
        this.lastAttemptedPurchase = sku;

        // Release builds always buy the real SKU, while debug builds follow debugResponse.
        if (Debug.isDebugBuild)
        {
            switch (debugResponse)
            {
                case BillingDebugResponse.PURCHASED:
                    ProcessPurchase("android.test.purchased");
                    break;
                case BillingDebugResponse.CANCELLED:
                    ProcessPurchase("android.test.canceled");
                    break;
                case BillingDebugResponse.REFUNDED:
                    ProcessPurchase("android.test.refunded");
                    break;
                case BillingDebugResponse.UNAVAILABLE:
                    ProcessPurchase("android.test.item_unavailable");
                    break;
                default:
                    ProcessPurchase(sku);
                    break;
            }
        }
        else
        {
            ProcessPurchase(sku);
        }
    }
}
