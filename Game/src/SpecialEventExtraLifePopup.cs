using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offered on the reward page when a special event's lives ran out: watching a video refills a
/// life (the server gives it back to a run that may have one, SoccerVideoAds.OnVideoAdsAnswer).
/// </summary>
public class SpecialEventExtraLifePopup : MonoBehaviour
{
    public Text tfTitle;

    public Text tfDescription;

    private void OnEnter(UIPopup popup)
    {
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("special_event_extra_life_title");
        }
        if (tfDescription != null)
        {
            tfDescription.text = LocalizationManager.Instance.GetLocaleString("special_event_extra_life_descr");
        }
        UIRoot.Instance.RewardPage.ExtraLifeInTournamentPopupShown();
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnWatchVideoRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIManager.Instance.RemovePopupFromStack(name);
        SoccerVideoAds.Instance.WatchVideo(SoccerVideoAds.ExtraLifePlacement);
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIManager.Instance.RemovePopupFromStack(name);
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
