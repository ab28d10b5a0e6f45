/*
 * Runs the panel that asks the player to update the game. OnShow stores whether the panel can be
 * skipped and the prize amount. It fills the texts, shows the prize only for a positive amount,
 * and shows the close button only when the panel can be skipped. The upgrade button opens the
 * store link when one is set. Closing, from the button or the back action, works only on a
 * skippable panel and asks the root to remove it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player to update the game; a skippable request can be closed, and may carry a prize.
/// </summary>
public class UIUpgradeGamePanel : MonoBehaviour
{
    public Text tfTitle;

    public Text tfDescr;

    public Text tfBottomDescr;

    public Text tfAmount;

    public GameObject closeButton;

    public GameObject prizeRoot;

    /// <summary>
    /// Set in the inspector; while it is empty, the upgrade button only plays a click.
    /// </summary>
    public string storeUrl = string.Empty;

    public bool Skippable { get; private set; }

    public int Amount { get; private set; }

    public bool IsGold { get; private set; }

    public void OnShow(bool skippable, string title, string descr, string bottomDescr, int amount, bool isGold, int productIdx)
    {
        Skippable = skippable;
        Amount = amount;
        IsGold = isGold;
        SetText(tfTitle, title);
        SetText(tfDescr, descr);
        SetText(tfBottomDescr, bottomDescr);
        // The amount text is written even when it is 0; the prize root hides it in that case.
        SetText(tfAmount, amount.ToString());
        if (prizeRoot != null)
        {
            prizeRoot.SetActive(amount > 0);
        }
        if (closeButton != null)
        {
            closeButton.SetActive(skippable);
        }
    }

    public void Signal_OnUpgradeRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        if (!string.IsNullOrEmpty(storeUrl))
        {
            Application.OpenURL(storeUrl);
        }
    }

    public void Signal_OnCloseRelease()
    {
        // A forced update cannot be closed, neither by the button nor by back; these return
        // without even a click.
        if (!Skippable)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveUpgradeGamePanel();
    }

    protected void OnBackButtonAction()
    {
        // Back goes through the same guard as the close button.
        Signal_OnCloseRelease();
    }

    private static void SetText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
