/*
 * Declares the operations a store backend must provide: setup and teardown, listing product
 * identifiers, checking product and SKU availability, starting, failing and restoring purchases,
 * keeping the product list current and reacting to focus changes.
 */
using UnityEngine;

public interface IStore
{
    void Initialise();
    void OnDestroy();
    string[] ProductIdentifiers
    {
        get;
    }

    /// <summary>
    /// Uses the same three parameters as ShowProductNotPurchasableReason below.
    /// </summary>
    bool WillPurchaseAttemptSucceed(string productIdentifier, string productUnavailableObject, string productUnavailableMethod);

    void ShowProductNotPurchasableReason(string productIdentifier, string productUnavailableObject, string productUnavailableMethod);

    bool IsProductAvailable(string productIdentifier);

    StoreProduct GetProduct(string productIdentifier);

    void AttemptPurchaseProduct(string productIdentifier);

    void PurchaseFailed(string productIdentifier);
   
    void RestoreTransactions();

    bool IsSkuAvailable(string sku);

    bool IsProductListUptoDate();

    void ForceUpdateProductList();
    
    void ApplicationGainedFocus();
}
