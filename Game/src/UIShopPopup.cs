/*
 * Holds static navigation flags for the shop. When soft currency runs short, it records "Coins" as
 * the startup area and scrolls the shop there.
 */
using UnityEngine;

public class UIShopPopup : MonoBehaviour
{
    public static BagData.BagCategory SelectedBagCategory = BagData.BagCategory.premium;

    public static bool fromMinigamesMenu;

    public static bool gotoBags;

    public static bool FromBallsPanel;

    public static bool backToBallsPanel;

    public void OnNotEnoughSoftCurrency()
    {
        UIShopScrollerPage.areaToBeShownAtStartup = "Coins";
        UIRoot.Instance.ShopScrollerPage.shopScroller.AnimateTo("Coins", 0.3f);
    }
}
