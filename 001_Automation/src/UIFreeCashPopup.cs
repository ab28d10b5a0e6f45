using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Free cash for watching a video. Ads have no video in this build, so asking for one gives the no-video feedback.
/// </summary>
public class UIFreeCashPopup : MonoBehaviour
{
    public Text tfTitle;

    public Text tfDescr;

    public Button watchButton;

    public void OnShow()
    {
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("free_cash_title");
        }
        if (tfDescr != null)
        {
            tfDescr.text = LocalizationManager.Instance.GetLocaleString("free_cash_descr");
        }
        if (watchButton != null)
        {
            watchButton.interactable = SoccerVideoAds.Instance != null && SoccerVideoAds.Instance.VideoAdsAreEnabled;
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnWatchVideoRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveFreeCashPopup();
        UIRoot.Instance.ShowFreeCoinsNoVideoAvailableFeedbackPopup();
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveFreeCashPopup();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
