/*
 * Shows a fixed localized title with the panel sound and tracks whether it is shown. Close and
 * back both play a click and have the root remove it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player a career prize was acquired.
/// </summary>
public class UIPrizeAcquiredPanel : MonoBehaviour
{
    public Text tfTitle;

    public bool IsShown { get; private set; }

    public void OnShow()
    {
        IsShown = true;
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("career_prize_acquired");
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void OnHide()
    {
        IsShown = false;
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemovePrizeAcquiredPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
