// Stand-in for the Amazon In-App Purchasing plugin's requests: there is no Amazon store on this device, so nothing is listed for sale and no purchase goes through.
using System.Collections.Generic;

public static class AmazonIAP
{
	/// <summary>Answers at once: every asked sku is unavailable.</summary>
	public static void initiateItemDataRequest(string[] skus)
	{
		AmazonIAPManager.RaiseItemDataRequestFinished(new List<string>(skus ?? new string[0]), new List<AmazonItem>());
	}

	/// <summary>Answers at once: the purchase fails, the store lists no such item (never paid).</summary>
	public static void initiatePurchaseRequest(string sku)
	{
		AmazonIAPManager.RaisePurchaseFailed("Invalid SKU");
	}
}
