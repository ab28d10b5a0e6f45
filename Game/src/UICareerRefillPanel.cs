/*
 * Shows career lives and the time until they are full again, read from CareerManager on every
 * show. InfiniteMatchesPurchased resets on each show and is set when the purchase callback closes
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The career's lives ran out: the time until they are full again, and the offer of infinite
/// matches. Closing may lead to a video offer when CanShowVideoAds.
/// </summary>
public class UICareerRefillPanel : MonoBehaviour
{
    public Text tfLives;

    public CountdownShower refillCountdown;

    public bool CanShowVideoAds { get; set; }

    public bool InfiniteMatchesPurchased { get; private set; }

    public void OnShow()
    {
        // Reset per show so a purchase from an earlier showing is not reported again.
        InfiniteMatchesPurchased = false;
        Refresh();
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void OnHide()
    {
    }

    public void OnInfiniteMatchesProductPurchased()
    {
        InfiniteMatchesPurchased = true;
        UIRoot.Instance.RemoveCareerRefillPanel();
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveCareerRefillPanel();
        // The follow-up popup needs both the caller's CanShowVideoAds and video ads enabled; the
        // purchase path never reaches it.
        if (CanShowVideoAds && SoccerVideoAds.Instance != null && SoccerVideoAds.Instance.VideoAdsAreEnabled)
        {
            UIRoot.Instance.ShowFreeCoinsNoVideoAvailableFeedbackPopup();
        }
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    private void Refresh()
    {
        if (CareerManager.Instance == null)
        {
            return;
        }
        if (tfLives != null)
        {
            // Example: 2 of 5 lives reads "2/5".
            tfLives.text = CareerManager.Instance.Health + "/" + CareerManager.Instance.MaxHealth;
        }
        if (refillCountdown != null)
        {
            refillCountdown.SetRemainigTime(CareerManager.Instance.TimeToFullLifes());
        }
    }
}
