using UnityEngine;

/// <summary>
/// A shop cell showing one product; its buy button hands the product to the shop page: bags are
/// paid from the wallet, the other products are bought in the store.
/// </summary>
public class UIShopPurchaseItem : MonoBehaviour
{
    protected ProductData currentData;

    public ProductData CurrentData
    {
        get { return currentData; }
    }

    public virtual void Setup(ProductData purchase)
    {
        currentData = purchase;
    }

    public virtual void Signal_OnBuyRelease()
    {
        if (currentData == null)
        {
            return;
        }
        UIShopScrollerPage shop = UIRoot.Instance.ShopScrollerPage;
        if (currentData.productType == "bag")
        {
            shop.Signal_OnBuyBagRelease(currentData);
        }
        else
        {
            shop.OnCurrencyReleased(currentData);
        }
    }
}
