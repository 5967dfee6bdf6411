using UnityEngine;

public class iOSStore : MonoBehaviour, IStore {
	
	StoreKit storeKit;
	public string[] productIdentifiers;
	
	//////////////////////////////
	//Accessors
	public string[] ProductIdentifiers {
		get {
			return productIdentifiers;
		}
	}

	public bool WillPurchaseAttemptSucceed(string productIdentifier, string productUnavailableObject, string productUnavailableMethod) {
		return true;
	}

	public void ShowProductNotPurchasableReason(string productIdentifier, string productUnavailableObject, string productUnavailableMethod) {
		// NOP
	}
	
	//Get an instance to the parent store kit
	public void Initialise() {
		storeKit = StoreKit.GetInstance();
	}

	public void OnDestroy() {
		storeKit = null;
	}
	
	//Is the product available for purchase
	public bool IsProductAvailable(string productIdentifier) {
		// Owned products count as available even when the store does not return them. Because
		// GetProduct always returns null, only purchased products are ever available.
		return (storeKit.HasDownloadedProductList && (storeKit.HasPurchasedProduct(productIdentifier) || GetProduct(productIdentifier) != null));
	}

	//For iTunes, just see if we can get a product
	public StoreProduct GetProduct(string productIdentifier) {
		return null;
	}
	
	// Attempt to purchase a product
	public void AttemptPurchaseProduct(string productIdentifier) {
		storeKit.state = StoreKit.State.AttemptingPurchase;
	}
	
	// Called when a purchase fails (cancelled etc)
	public void PurchaseFailed(string productIdentifier) {
	}
	
	//Tell the store to restore transactions
	public void RestoreTransactions() {	
	}
	
	//Ask the store if we have a product with this sku downloaded
	//i.e, is the product available
	public bool IsSkuAvailable(string sku) {
		return (GetProduct(sku) != null);
	}

	public bool IsProductListUptoDate() {
		return true;
	}
	
	//Force an update to the product list
	public void ForceUpdateProductList() {
	}

	//The app gained focus, check internet status
	public void ApplicationGainedFocus() {
		//If the internet is reachable then check we
		//have the correct status
		if(DeviceUtils.IsInternetReachable()) {
			ForceUpdateProductList();
		}
	}
}
