using UnityEngine;

public class StoreKitPurchase : MonoBehaviour {
	
	public string productIdentifier;
	public UILabel priceLabel;
	public bool isBundle;
	
	// allow a custom message to be displayed if the item isn't available
	// by default "Unavailable" is shown.
	public string altUnavailableText = string.Empty;
	
	// This is used to display prices (even tho unavailable) in the editor for simulator testing purposes
	// It is never used if the game is running on a device (non-simulator)
	public string defaultPrice = string.Empty;
	
	protected void Awake() {
		StoreKit.storeKitUpdated += DetermineStatus;
		DetermineStatus();
	}
	
	protected void OnDestroy() {
		StoreKit.storeKitUpdated -= DetermineStatus;
	}
	
	string GetUnavailableText() {
		if (!string.IsNullOrEmpty(altUnavailableText)) {
			return altUnavailableText;
		}
		
		return Strings.LevelPackUnavailable;
	}
	
	void DetermineStatus() {

		StoreKit storeKit = StoreKit.GetInstance();
		
		if (storeKit.IsProductAvailable(productIdentifier)) {
			
			StoreProduct sp = storeKit.GetProduct(productIdentifier);
			
			if (sp != null) {
				priceLabel.text = StoreKit.GetFormattedPrice(sp.productIdentifier);
			}  else {
				priceLabel.text = defaultPrice;
			}
			
			// A live price is cached so the label can still show it later when the store is
			// unreachable.
			storeKit.SetCachedPrice(productIdentifier, priceLabel.text);
		} else if (!string.IsNullOrEmpty(storeKit.GetCachedPrice(productIdentifier))) {
			priceLabel.text = storeKit.GetCachedPrice(productIdentifier);
		} else {	
			priceLabel.text = GetUnavailableText();
		}
	}
}
