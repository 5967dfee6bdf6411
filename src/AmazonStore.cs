using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adapts Amazon In-App Purchasing events to the generic StoreKit flow. Initialise must be called
/// before any other member, because it creates the lists and fetches the StoreKit instance.
/// </summary>
public class AmazonStore : MonoBehaviour, IStore
{
	public string[] productIdentifiers;
	
	private List<string> cachedUnavailableSkus;
	private List<AmazonReceipt> cachedReceipts;
	private List<string> cachedRevokedSkus;
	private StoreKit storeKit;
	private List<AmazonItem> cachedAvailableItems;
	private List<StoreProduct> productList;
	/// <summary>
	/// Remembered so that an "Already Entitled" failure, which carries no SKU, can still be
	/// credited to the product being bought.
	/// </summary>
	private string currentPurchaseId;
	
	public void Initialise()
	{
        // Listen to all events
        AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
		AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
		AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
		AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
		
		// make sure these all exist!
		cachedAvailableItems		= new List<AmazonItem>();				//will purchase skus in this set
		cachedUnavailableSkus		= new List<string>();
		cachedReceipts				= new List<AmazonReceipt>();
		cachedRevokedSkus			= new List<string>();
		
		productList					= new List<StoreProduct>();
		storeKit = StoreKit.GetInstance();
	}
	
	public void OnDestroy()
	{
        // Remove all event handlers
		AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
		AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
		AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
		AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
		
		cachedAvailableItems		= null;
		cachedUnavailableSkus		= null;
		cachedReceipts				= null;
		cachedRevokedSkus			= null;

		storeKit = null;
	}

	public string[] ProductIdentifiers
	{ get{ return productIdentifiers; }	}
	
	
	#region Branch Detection Methods
	
	public bool WillPurchaseAttemptSucceed (string productIdentifier, string productUnavailableObject, string productUnavailableMethod)
	{
		// no special branches on this store at this time!
		return true;
	}
	
	public void ShowProductNotPurchasableReason (string productIdentifier, string productUnavailableObject, string productUnavailableMethod)
	{
		// no special restrictions on this store at this time!
	}
	
	public bool IsProductAvailable (string productIdentifier)
	{
		// A product that was already purchased counts as available even if the store did not list
		// it.
		return storeKit.HasDownloadedProductList && (storeKit.HasPurchasedProduct(productIdentifier) || GetProduct(productIdentifier) != null);
	}

	public StoreProduct GetProduct(string productIdentifier)
	{
		if(productList != null)
		{
			foreach(StoreProduct product in productList)
			{
				if(product.productIdentifier.Equals(productIdentifier))
				{
					return product;
				}
			}
		}
		return null;
	}
	
	#endregion
	
	
	public void AttemptPurchaseProduct (string productIdentifier)
	{
		storeKit.state = StoreKit.State.AttemptingPurchase;
		currentPurchaseId = productIdentifier;
		
		AmazonIAP.initiatePurchaseRequest(productIdentifier);
		
		// nothing else can be done after this.
	}
	
	public void PurchaseFailed(string productIdentifier)
	{
		// not needed, fly weaklings!
	}
	
	#region Default System Store Methods
	
	public void RestoreTransactions ()
	{
		if (storeKit.HasDownloadedProductList)
		{
			// A restore is completed by the item data response, which calls FinishRestoring while
			// StoreKit is in the Restoring state.
			ForceUpdateProductList();
		}
		else
		{
			storeKit.FinishRestoring();
		}
	}
	
	public bool IsSkuAvailable (string sku)
	{
		foreach(AmazonItem item in cachedAvailableItems)
		{
			if (item.sku.Equals(sku))
			{
				return true;
			}
		}
		return false;
	}
	
	public bool IsProductListUptoDate()
	{
		// Compares counts only. Because the cache only grows, this is never true if some
		// identifiers were reported unavailable.
		return productIdentifiers.Length == cachedAvailableItems.Count;
	}
	
	public void ForceUpdateProductList ()
	{
		AmazonIAP.initiateItemDataRequest(productIdentifiers);
	}
	
	public void ApplicationGainedFocus()
	{
		if(DeviceUtils.IsInternetReachable())
		{
			ForceUpdateProductList();
		}
	}
	
	#endregion
	
	
	#region Amazon Event Handling
	
	private void itemDataRequestFailedEvent()
	{
		storeKit.ErrorDownloadingPurchases();
	}
	
	private void itemDataRequestFinishedEvent( List<string> unavailableSkus, List<AmazonItem> availableItems )
	{
		// this method takes local list of skus and makes them available
		// as per a request to list all known skus from the store.
		// this will poll amazon servers for THE DEFINITIVE STATE OF ALL ITEMS IN PURCHASE TABLE
		// essentially this makes setting up the environment at start up a breeze because
		// we have the authoritative list of skus and their current availability here!
		
		foreach(string sku in unavailableSkus)
		{
			if(!cachedUnavailableSkus.Contains(sku))
			{
				cachedUnavailableSkus.Add(sku);
			}
		}
		
		foreach(AmazonItem item in availableItems)
		{
			// Items are only ever added. An item that later disappears from the store stays in
			// productList. Duplicate detection depends on how AmazonItem defines equality.
			if(!cachedAvailableItems.Contains(item))
			{
				cachedAvailableItems.Add(item);
				StoreProduct newItem = new StoreProduct();
				newItem.title = item.title;
				newItem.description = item.description;
				newItem.formattedPrice = newItem.price = item.price;
				newItem.productIdentifier = item.sku;
				productList.Add(newItem);
			}
		}
		
		if (StoreKit.GetInstance().state == StoreKit.State.Restoring)
		{
			StoreKit.GetInstance().FinishRestoring();
		}
		
		storeKit.DidDownloadProductList();
	}
	
	private void purchaseFailedEvent(string reason)
	{
		switch(reason)
		{
			case "Already Entitled":
				// "Already Entitled" is treated as a successful restore of currentPurchaseId
				// rather than as a failure.
				storeKit.PurchaseSuccessful(currentPurchaseId, true);
				break;
			case "Invalid SKU":
				// nothing for this case it seems?
				break;
			case "Unknown Reason":
				break;
		}
		
		// Every failure path returns StoreKit to Idle and notifies it, including reasons not
		// listed in the switch.
		storeKit.state = StoreKit.State.Idle;
		storeKit.Updated();
	}
	
	private void purchaseSuccessfulEvent(AmazonReceipt receipt)
	{
		D.Assert(!cachedReceipts.Contains(receipt), "We already have a receipt of purchase for a purchase we just made!");
		cachedReceipts.Add(receipt);
		storeKit.PurchaseSuccessful(receipt.sku, false);
	}
	
	private void purchaseUpdatesRequestFailedEvent()
	{
	}
	
	private void purchaseUpdatesRequestSuccessfulEvent( List<string> revokedSkus, List<AmazonReceipt> receipts )
	{
		// PROCESS REFUNDS/REVOKES FIRST!
		foreach(string sku in revokedSkus)
		{
			// Each SKU is revoked at most once per session, because cachedRevokedSkus is never
			// cleared.
			if(!cachedRevokedSkus.Contains(sku))
			{
				cachedRevokedSkus.Add(sku);
				
				// revoke our purchased item if it is new!
				storeKit.PurchaseWasCancelledOrRefunded(sku);
			}
		}
		
		// PROCESS RECEIPTS SECOND!
		foreach(AmazonReceipt receipt in receipts)
		{
			// Receipts already seen, including those from purchaseSuccessfulEvent, are not
			// credited again. New ones are reported as restored purchases.
			if(!cachedReceipts.Contains(receipt))
			{
				cachedReceipts.Add(receipt);
				storeKit.PurchaseSuccessful(receipt.sku, true);
			}
		}
	}
	
	private void onSdkAvailableEvent(bool isTestMode)
	{
	}
	
	private void onGetUserIdResponseEvent(string userId)
	{
	}
	
	#endregion
}
