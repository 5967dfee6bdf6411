// Stand-in for the Amazon In-App Purchasing plugin's AmazonIAPManager: the static events that carry the store's answers.
using System;
using System.Collections.Generic;

public static class AmazonIAPManager
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;

	/// <summary>
	/// Only two events are raised here; the plugin raises all of them.
	/// </summary>
	internal static void RaiseItemDataRequestFinished(List<string> unavailableSkus, List<AmazonItem> availableItems)
	{
		if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(unavailableSkus, availableItems);
	}

	internal static void RaisePurchaseFailed(string reason)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(reason);
	}
}
