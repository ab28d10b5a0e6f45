using UnityEngine;

public class SoccerVideoAds : MonoBehaviour
{
    public static SoccerVideoAds Instance { get; private set; }

    public bool VideoAdsAreEnabled;
    public bool InterstitialsAreEnalbed;
    public bool JustInterstitialsAreEnabled;
    public int ProgressiveVideoAdsProgress;
    public soccer.video_progressive ProgressiveVideoAdsCurrent;

    private bool targetedAdsConsent;

    public bool TargetedAdsConsent
    {
        get { return targetedAdsConsent; }
    }

    public bool ShouldShowVideoButtonForProgressiveRewards
    {
        get { return VideoAdsAreEnabled && ProgressiveVideoAdsCurrent != null; }
    }

    public bool ShouldShowVideoButtonForCupEvent
    {
        get { return VideoAdsAreEnabled; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OnDataFromSessionStateReceived(soccer.video_ads data)
    {
        if (data == null)
        {
            VideoAdsAreEnabled = false;
            InterstitialsAreEnalbed = false;
            JustInterstitialsAreEnabled = false;
            return;
        }
        VideoAdsAreEnabled = data.video_ads_enabled;
        InterstitialsAreEnalbed = data.interstitials_enabled;
        JustInterstitialsAreEnabled = InterstitialsAreEnalbed && !VideoAdsAreEnabled;
        ProgressiveVideoAdsCurrent = data.progressive;
        ProgressiveVideoAdsProgress = data.progressive != null ? (int)data.progressive.progress : 0;
    }

    public void SetTargetedAdsConsentState(bool consent)
    {
        targetedAdsConsent = consent;
        PlayerPrefs.SetInt("targeted_ads_consent", consent ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void ResetPortraitOrientation()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }
}
