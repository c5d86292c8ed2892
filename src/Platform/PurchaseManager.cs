using System;

/// <summary>
/// A product being bought.
/// </summary>
public class PurchaseItem
{
    public string ProductId;
}

/// <summary>
/// Buys products through the store's billing service.
/// </summary>
public class PurchaseManager : SingletonBehaviour<PurchaseManager>
{
    /// <summary>
    /// Exactly one callback runs: paid, cancelled (unpaid with no error text), or failed with the
    /// billing service's error text.
    /// </summary>
    public void Purchase(string productId, Action<PurchaseItem> onPurchased, Action<PurchaseItem> onCancelled, Action<PurchaseItem, string> onFailed)
    {
        var item = new PurchaseItem() { ProductId = productId };
        PlayServices.Billing.Purchase(productId, delegate(bool paid, string error)
        {
            if (paid)
            {
                onPurchased(item);
            }
            else if (string.IsNullOrEmpty(error))
            {
                onCancelled(item);
            }
            else
            {
                onFailed(item, error);
            }
        });
    }
}
