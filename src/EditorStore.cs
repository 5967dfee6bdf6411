/*
 * Stands in for a real store: availability and purchase checks answer true, purchases are reported
 * to the StoreKit singleton as successful at once, and the product list is flagged as downloaded
 * whenever focus returns with internet reachable. Only IsSkuAvailable consults the
 * productIdentifiers configured on the component.
 */
using UnityEngine;

public class EditorStore : MonoBehaviour, IStore
{
	public string[] productIdentifiers;

	public void Initialise()
	{
	}

	public void OnDestroy()
	{
	}

	public string[] ProductIdentifiers { get { return productIdentifiers; } }
	
    public bool WillPurchaseAttemptSucceed(string productIdentifier, string productUnavailableObject, string productUnavailableMethod)
    {
        return true;
    }

	public void ShowProductNotPurchasableReason(string productIdentifier, string productUnavailableObject, string productUnavailableMethod)
	{
	}
	
	public bool IsProductAvailable(string productIdentifier)
	{
		return true;
	}
	
	public StoreProduct GetProduct(string productIdentifier)
	{
		// No product details exist here, so callers always receive null.
		return null;
	}
	
	public void AttemptPurchaseProduct(string productIdentifier)
	{
		// Reports success synchronously, within the same call as the purchase attempt.
		StoreKit.GetInstance().PurchaseSuccessful (productIdentifier, false);
	}

	public void PurchaseFailed(string productIdentifier)
	{
	}

	public void RestoreTransactions()
	{
	}

	public bool IsSkuAvailable(string sku)
	{
		// Linear, case-sensitive ordinal comparison against the configured identifiers.
		foreach (string productIdentifier in productIdentifiers)
		{
			if (productIdentifier.Equals(sku))
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsProductListUptoDate()
	{
		return true;
	}
	public void ForceUpdateProductList()
	{
		// Marks the list as fetched without fetching anything, so code waiting on this flag
		// proceeds.
		StoreKit.GetInstance().HasDownloadedProductList = true;
	}

	public void ApplicationGainedFocus()
	{
		if (DeviceUtils.IsInternetReachable())
		{
			ForceUpdateProductList ();
		}
	}
}
