/*
 * Fills localized texts when shown, enables the video button only when video ads are on, and
 * labels the collect button. Collecting checks readiness with GameManager again. When the bonus is
 * not ready, the label is refreshed and the popup stays open. When it is ready, the click is
 * logged, the server is asked to collect and the popup closes. Watching closes the popup and
 * starts a video with the "FreeCash" tag.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The free coins bonus, collected once it is ready (else the time left is shown), and free cash for watching a video.
/// </summary>
public class UIFreeCashPopup : MonoBehaviour
{
    public Text tfTitle;

    public Text tfDescr;

    public Button watchButton;

    public Text tfCollect;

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
            // The button is disabled when there is no ads instance or ads are off.
            watchButton.interactable = SoccerVideoAds.Instance != null && SoccerVideoAds.Instance.VideoAdsAreEnabled;
        }
        ShowFreeCoinsState();
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    /// <summary>Collect now, or the time left to the next bonus.</summary>
    private void ShowFreeCoinsState()
    {
        // This display check passes false, while the collect press passes true. The remaining time
        // is worked out once per call and is not counted down while the popup is open.
        bool ready = GameManager.Instance.IsFreeCoinsBonusReady(false);
        tfCollect.text = ready ? LocalizationManager.Instance.GetLocaleString("freecash_collect_now") : UIRoot.SecondsToTimeString(GameManager.Instance.TimeToNextFreeCoinsBonus());
    }

    public void Signal_OnCollectRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        // The label is refreshed instead of closing, so a player who presses too early sees the
        // current wait.
        if (!GameManager.Instance.IsFreeCoinsBonusReady(true))
        {
            ShowFreeCoinsState();
            return;
        }
        SoccerAnalyticsEvents.Instance.OnUIFreeCoinsButtonClick();
        ServerConnection.Instance.CollectFreeCoins();
        UIRoot.Instance.RemoveFreeCashPopup();
    }

    public void Signal_OnWatchVideoRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        // The popup is removed before the video is asked for.
        UIRoot.Instance.RemoveFreeCashPopup();
        SoccerVideoAds.Instance.WatchVideo("FreeCash");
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
