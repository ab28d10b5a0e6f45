/*
 * Setup stores the level, the prize amount and the currency flag. OnEnter runs when the popup
 * appears, writes these into the texts and shows exactly one of the two icons, so Setup has to
 * come before the popup enters. Collect and back both remove the popup from the stack by its name.
 */
using DALTETEC.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level up: the new level and its prize (coins, or cash when visibleCash).
/// </summary>
public class UILevelUpPopup : MonoBehaviour
{
    public Text tfLevel;

    public Text tfPrize;

    public GameObject coinsIcon;

    public GameObject cashIcon;

    public int Level { get; private set; }

    public int Prize { get; private set; }

    public bool IsCash { get; private set; }

    public void Setup(int level, int prize, bool visibleCash)
    {
        Level = level;
        Prize = prize;
        IsCash = visibleCash;
    }

    private void OnEnter(UIPopup popup)
    {
        if (tfLevel != null)
        {
            tfLevel.text = Level.ToString();
        }
        if (tfPrize != null)
        {
            // Formatted with group separators, so a prize such as 12500 shows its thousands
            // grouped.
            tfPrize.text = StringUtils.FormatGroupSeparator(Prize);
        }
        if (coinsIcon != null)
        {
            coinsIcon.SetActive(!IsCash);
        }
        if (cashIcon != null)
        {
            cashIcon.SetActive(IsCash);
        }
        GameAudioManager.Instance.PlaySound("menu_level_up");
    }

    public void Signal_OnCollectRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIManager.Instance.RemovePopupFromStack(name);
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCollectRelease();
    }
}
