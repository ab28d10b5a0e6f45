/*
 * Setup stores a bag category in a static field before the panel shows. OnShow copies it into
 * Category and builds the title from it, so Setup has to run first; otherwise the last category
 * stays, which is premium before any call. Buying selects that category for the shop, removes the
 * panel and opens the shop scroller on its Bags area.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Proposes a bag in promotion; buying it goes through the shop's bags.
/// </summary>
public class UIPromoBagPropose : MonoBehaviour
{
    private static BagData.BagCategory pendingCategory = BagData.BagCategory.premium;

    public Text tfTitle;

    public BagData.BagCategory Category { get; private set; }

    public static void Setup(BagData.BagCategory bagCategory)
    {
        pendingCategory = bagCategory;
    }

    public void OnShow()
    {
        Category = pendingCategory;
        if (tfTitle != null)
        {
            // For example, premium gives the key menu_promo_premium_bag.
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("menu_promo_" + Category.ToString().ToLower() + "_bag");
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnBuyRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIShopPopup.SelectedBagCategory = Category;
        UIRoot.Instance.RemovePromoBagProposePanel();
        UIShopScrollerPage.areaToBeShownAtStartup = "Bags";
        UIShopScrollerPage.shopOpenedFromFooter = false;
        UIManager.Instance.PushPopup("ShopScrollerPage");
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemovePromoBagProposePanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
