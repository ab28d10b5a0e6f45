/*
 * Adds up the owned quantities of the common, premium and vip bags and shows the total on the
 * badge, hiding the badge at zero. Setup must be called again for changes to show.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The footer's shop button: its badge counts the bags the player owns and can open.
/// </summary>
public class UIShopButton : MonoBehaviour
{
    public GameObject badge;

    public Text badgeText;

    public int BadgeCount { get; private set; }

    public void Setup()
    {
        int count = 0;
        // If either singleton is missing, the count stays 0 and the badge is hidden.
        if (PlayerData.Instance != null && ConfigurationManager.Instance != null)
        {
            BagData.BagCategory[] categories = { BagData.BagCategory.common, BagData.BagCategory.premium, BagData.BagCategory.vip };
            foreach (BagData.BagCategory category in categories)
            {
                BagData bag = ConfigurationManager.Instance.GetBagInfo(category);
                // A category with no configured bag or no owned info adds nothing. Example: 2
                // common, none premium and 1 vip give 3.
                PlayerData.ProductInfo info = bag != null ? PlayerData.Instance.GetBagsInfo(bag.id) : null;
                if (info != null)
                {
                    count += info.quantity;
                }
            }
        }
        BadgeCount = count;
        if (badge != null)
        {
            badge.SetActive(count > 0);
        }
        if (badgeText != null)
        {
            badgeText.text = count.ToString();
        }
    }
}
