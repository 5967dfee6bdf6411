/*
 * Promotion button for a product bundle. IsShowable allows it only when the bundle is unbought,
 * the store has a SKU or a cached price, and the bundle was not force-removed. Its count of
 * still-unowned packs must also reach a minimum, normally 3 unless the server overrides it. A
 * click on the LevelPacks screen with input enabled starts a purchase; if the bundle is owned but
 * cancelled or refunded, a dialog offers to buy it again. ProductUnavailableHandler raises
 * promoPurchaseExpired with the product id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
	
public class PromoPurchase : MonoBehaviour
{
    /// <summary>
    /// Default passed to ServerValues when asking for the minimum.
    /// </summary>
    private static int minLevelPacksToPurchaseInPromo = 3;

    public static event Action<string> promoPurchaseExpired;

    public string productIdentifier;

    public static int GetMinLevelPacksToPurchaseInPromo(string productIdentifier)
    {
        // Check server values for a minimum purchasable override
        return ServerValues.GetMinimumPurchaseableInBundle(productIdentifier, minLevelPacksToPurchaseInPromo);
    }

    // Determine whether we can show this promotion
    public static bool IsShowable(string productIdentifier)
    {
        // Checks short-circuit from top to bottom. For example, a bundle of 4 packs with one owned
        // leaves 3, which meets the default minimum; with two owned it leaves 2 and is hidden.
        if (!StoreKit.GetInstance().HasPurchasedProduct(productIdentifier))
        {
            // Lets see if we can access download/view info or pricing for this product
            if (StoreKit.GetInstance().IsSkuAvailable(productIdentifier) ||
                StoreKit.GetInstance().HasCachedPrice(productIdentifier))
            {
                // Check if the bundle was removed with foce (too many packages in the sequence)
                if (!PromoBundles.WasBundleRemovedWithForce(productIdentifier) &&

                    // Check how many packs can be purchased in the bundle
                    GetPurchaseableLevelPacksCount(productIdentifier) >= GetMinLevelPacksToPurchaseInPromo(productIdentifier))
                {
                    // This promo is showable!
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsPurchased()
    {
        return StoreKit.GetInstance().HasPurchasedProduct(productIdentifier);
    }

    public void TakeMenuButtons(MenuButtonLevelPack[] buttons)
    {
        // Determine what menu buttons are applicable to the bundle
        // This should happen when the screen fades in so that implied purchases
        // have a chance to resolve
        List<MenuButtonLevelPack> inBundle = new List<MenuButtonLevelPack>();

        foreach (MenuButtonLevelPack button in buttons)
        {
            // Matches each button's sequence product id against the bundle contents.
            if (IsSequenceInBundleSequences(button.GetLevelSequence.productIdentifier))
            {
                inBundle.Add(button);
            }
        }
    }

    /// <summary>
    /// Counts ids that are neither bought as products nor have a purchased pack in their menu
    /// sequence; ids with no matching sequence are not counted. A null or empty id, or no bundle,
    /// gives 0.
    /// </summary>
    private static int GetPurchaseableLevelPacksCount(string productIdentifier)
    {
        if (string.IsNullOrEmpty(productIdentifier))
        {
            return 0;
        }

        string[] idsInBundle = PromoBundles.GetBundleContents(productIdentifier);
        if (idsInBundle == null)
        {
            return 0;
        }

        int productCount = 0;
        foreach (string id in idsInBundle)
        {
            if (!StoreKit.GetInstance().HasPurchasedProduct(id))
            {
                LevelSequence seq = ObjectCache.Instance.menuLevelSequences.GetLevelSequenceWithIdentifier(id);
                if (seq != null && !seq.HasPurchasedPack())
                {
                    productCount++;
                }
            }
        }

        return productCount;
    }

    /// <summary>
    /// Exact string match of each id; a bundle with no contents gives false.
    /// </summary>
    private bool IsSequenceInBundleSequences(string packId)
    {
        string[] idsInBundle = PromoBundles.GetBundleContents(productIdentifier);
        if (idsInBundle == null)
        {
            return false;
        }

        foreach (string id in idsInBundle)
        {
            if (id.Equals(packId))
            {
                return true;
            }
        }

        return false;
    }

    void OnClick()
    {
        // Ignored unless menu input is on and the level packs screen is showing.
        if (MenuManager.MenuInputEnabled && MenuManager.CurrentScreen == MenuManager.Screens.LevelPacks)
        {
            if (!IsPurchased())
            {
                StartCoroutine(this.AttemptPurchaseBundle());
            }
            else if (StoreKit.HasCancelledOrRefundedPurchase(productIdentifier))
            {
                StartCoroutine(this.RepurchaseRefundedItemDialog());
            }
        }
    }

    private IEnumerator AttemptPurchaseBundle()
    {
        // Ends quietly when the store cannot transact.
        if (!StoreKit.GetInstance().CanPerformTransaction)
        {
            yield break;
        }

        // The handler is named as a string, which the compiler does not check against
        // ProductUnavailableHandler.
        StoreKit.GetInstance().TriggerPurchaseProductAttempt(productIdentifier, this.name, "ProductUnavailableHandler");
    }

    private void ProductUnavailableHandler()
    {
        // Notify that this promo has expired
        if (promoPurchaseExpired != null)
        {
            promoPurchaseExpired(productIdentifier);
        }
    }

    private IEnumerator RepurchaseRefundedItemDialog()
    {
        if (StoreKit.GetInstance().CanPerformTransaction && MenuManager.MenuInputEnabled)
        {
            // Menu input stays off while the dialog is open; it is turned back on after the dialog
            // and any purchase attempt finish.
            MenuManager.DisableMenuInput();

            SmartAlert smartAlert = SmartAlert.CreateAlertDialog(
                Strings.TransactionCancelledHeading,
                Strings.TransactionCancelledMessage,
                Strings.InfoDialogDismiss,
                Strings.Cancel);

            // Waits one frame before showing the alert, then polls once per frame for an answer.
            yield return new WaitForEndOfFrame();
            smartAlert.ShowAlert();

            while (!smartAlert.HasResponse())
            {
                yield return new WaitForEndOfFrame();
            }

            if (smartAlert.GetResponseAndDie() == SmartAlert.State.OK)
            {
                // Waits for the nested purchase coroutine before input is re-enabled.
                yield return StartCoroutine(AttemptPurchaseBundle());
            }

            MenuManager.EnableMenuInput();
        }
    }
}
