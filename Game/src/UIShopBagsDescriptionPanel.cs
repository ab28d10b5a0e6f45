/*
 * Fills the title, price and two card sections from the given product and from the bag
 * configuration found by its productId. The product is kept until hide, so the buy button can hand
 * it to the shop scroller page, which performs the purchase. Closing goes through UIRoot.
 */
using DALTETEC.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The content of a bag sold in the shop: its cards and price; buying it goes through the shop.
/// </summary>
public class UIShopBagsDescriptionPanel : MonoBehaviour
{
    public Text tfTitle;

    public Text tfPrice;

    public UIBagCardSection premiumCards;

    public UIBagCardSection vipCards;

    public ProductData Product { get; private set; }

    public void OnShow(ProductData data)
    {
        Product = data;
        if (data == null)
        {
            // A null product still clears Product, but the texts keep their previous values.
            return;
        }
        BagData bag = ConfigurationManager.Instance.GetBagInfo(data.productId);
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString(data.id);
        }
        if (tfPrice != null)
        {
            tfPrice.text = StringUtils.FormatGroupSeparator(data.price);
        }
        if (bag != null)
        {
            if (premiumCards != null)
            {
                // The same bag feeds both sections; the flag is false for the premium section and
                // true for the vip one.
                premiumCards.Setup(bag, false);
            }
            if (vipCards != null)
            {
                vipCards.Setup(bag, true);
            }
        }
    }

    public void OnHide()
    {
        Product = null;
    }

    public void Signal_OnBuyRelease()
    {
        // After hide, or after showing null data, the buy button does nothing.
        if (Product != null)
        {
            UIRoot.Instance.ShopScrollerPage.Signal_OnBuyBagRelease(Product);
        }
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveShopBagsDescriptionPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
