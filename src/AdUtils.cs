/*
 * Static helpers report ad state: ads qualify only on Android with internet and a StoreKit
 * instance showing zero purchases, and AreAdsEnabled further needs instance registration.
 */
using System;
using UnityEngine;

public class AdUtils : MonoBehaviour
{
	public static bool willShowAdsAboveSetting = true;
	public static event System.Action adBannerChanged;
	
	private static bool wasInstanceRegistered = false;
	
	public static bool WillAdsBeEnabled()
	{
		// We hide ads if the player has made an IAP.
		if (DeviceUtils.IsAndroid && DeviceUtils.IsInternetReachable() && StoreKit.GetInstance() != null && StoreKit.GetInstance().PurchasedCount == 0)
		{
			return true;
		}
		
		return false;
	}
	

	public static bool AreAdsEnabled()
	{
		// wasInstanceRegistered starts false, so this stays false until that flag is set.
		return WillAdsBeEnabled() && wasInstanceRegistered;
	}

	public static Vector2 GetAdSize()
	{
		return Vector2.zero;
	}

	public static bool WillShowAdsAbove()
	{
		return willShowAdsAboveSetting;
	}
}
