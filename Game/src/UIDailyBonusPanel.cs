/*
 * Holds a daily bonus's title, description, amount, currency kind and product index in static
 * fields until the panel is shown. OnShow copies them into the instance and fills the texts and
 * the icon. Collect and back both remove the panel through UIRoot. Setup must run before each
 * OnShow, or the values from the previous call are shown.
 */
using DALTETEC.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily bonus given at login: title, description and the coins or cash received.
/// </summary>
public class UIDailyBonusPanel : MonoBehaviour
{
    private static string pendingTitle;

    private static string pendingDescr;

    private static int pendingAmount;

    private static bool pendingIsGold;

    private static int pendingProductIdx;

    public Text tfTitle;

    public Text tfDescr;

    public Text tfAmount;

    public Image icon;

    public int Amount { get; private set; }

    public bool IsGold { get; private set; }

    public static void Setup(string title, string descr, int amount, bool isGold, int productIdx)
    {
        pendingTitle = title;
        pendingDescr = descr;
        pendingAmount = amount;
        pendingIsGold = isGold;
        pendingProductIdx = productIdx;
    }

    public void OnShow()
    {
        // Amount and IsGold keep what was shown, even if Setup is called again while the panel is
        // open.
        Amount = pendingAmount;
        IsGold = pendingIsGold;
        if (tfTitle != null)
        {
            tfTitle.text = pendingTitle;
        }
        if (tfDescr != null)
        {
            tfDescr.text = pendingDescr;
        }
        if (tfAmount != null)
        {
            tfAmount.text = StringUtils.FormatGroupSeparator(pendingAmount);
        }
        if (icon != null && Manager<UIData>.Get() != null)
        {
            // Gold picks from the hard currency icons, otherwise from the soft ones.
            Sprite[] icons = pendingIsGold ? Manager<UIData>.Get().hardCurrencyIcons : Manager<UIData>.Get().softCurrencyIcons;
            if (icons.Length > 0)
            {
                // The index is clamped into the array. With three icons, productIdx 5 picks index
                // 2 and -1 picks index 0. An empty array leaves the icon as it was.
                icon.sprite = icons[Mathf.Clamp(pendingProductIdx, 0, icons.Length - 1)];
            }
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnCollectRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveDailyBonusPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCollectRelease();
    }
}
