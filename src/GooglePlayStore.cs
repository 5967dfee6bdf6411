/*
 * Adapts an Android billing component and the shared StoreKit to the IStore interface. Initialise
 * must run before other members, since it fetches both references. Most calls then pass straight
 * to the billing component, while purchase attempts and failures also move StoreKit's state
 * between AttemptingPurchase and Idle.
 */
using UnityEngine;

public class GooglePlayStore : MonoBehaviour, IStore {
	public string[] productIdentifiers;
	
	private AndroidBilling androidBilling;
	private StoreKit storeKit;
	
	public void Initialise() {
		androidBilling = GetComponent<AndroidBilling>();
		storeKit = StoreKit.GetInstance();
	}

	public void OnDestroy() {
		androidBilling = null;
		storeKit = null;
	}
	
	public string[] ProductIdentifiers {
		get {
			return productIdentifiers;
		}
	}
	
	public bool WillPurchaseAttemptSucceed(string productIdentifier, string productUnavailableObject, string productUnavailableMethod) {
		// The attempt is blocked only when the network is reachable and billing reports no
		// support; when offline this returns true.
		if (DeviceUtils.IsInternetReachable() && !this.androidBilling.IsBillingSupported()) {
			return false;
		}
		return true;
	}
	
	public void ShowProductNotPurchasableReason(string productIdentifier, string productUnavailableObject, string productUnavailableMethod) {
		Alert.ShowInfoAlert(Strings.StoreCannotConnectHeading, Strings.GooglePlayBillingNotSupported, Strings.InfoDialogDismiss);
	}
	
	public bool IsProductAvailable(string productIdentifier) {
		// Needs both StoreKit's finished product list download and the billing component knowing
		// the identifier.
		return this.storeKit.HasDownloadedProductList && this.androidBilling.IsProductAvailable(productIdentifier);
	}
	
	public StoreProduct GetProduct(string productIdentifier) {
		return this.androidBilling.GetStoreProduct(productIdentifier);
	}
	
	public void AttemptPurchaseProduct(string productIdentifier) {
		this.storeKit.state = StoreKit.State.AttemptingPurchase;
		
		this.androidBilling.MakePurchase(productIdentifier);
	}
	
	public void PurchaseFailed(string productIdentifier) {
		this.storeKit.state = StoreKit.State.Idle;
		this.storeKit.Updated();
	}
	
	public void RestoreTransactions() {
		this.androidBilling.RestorePurchases();
	}
	
	public bool IsSkuAvailable(string sku) {
		return this.androidBilling.IsProductAvailable(sku);
	}

	public bool IsProductListUptoDate() {
		return this.androidBilling.HasDownloadedAllProducts();
	}
	
	public void ForceUpdateProductList() {
		this.androidBilling.RedownloadList();
	}
	
	/// <summary>
	/// On regaining focus, the product list is refreshed only when the network is reachable, and
	/// then only if StoreKit marks it dirty.
	/// </summary>
	public void ApplicationGainedFocus() {
		if (DeviceUtils.IsInternetReachable()) {
			storeKit.UpdateProductListIfDirty ();
		}
	}
}
