/*
 * Carries rewarded videos between the server, VideoAdsManager and the UI. Session state sets which
 * ad kinds are on. WatchVideo records the placement and asks for a token, and
 * OnVideoAdsTokenReceived plays the video, asking the server to settle it if watched.
 * OnVideoAdsAnswer closes the flow with feedback and an analytics event. The placement field is
 * shared across these steps, so a new WatchVideo before the answer replaces it.
 */
using Mit_VideoAds;
using UnityEngine;

public class SoccerVideoAds : MonoBehaviour
{
    public static SoccerVideoAds Instance { get; private set; }

    public const string ExtraLifePlacement = "ExtraLife";

    public bool VideoAdsAreEnabled;
    public bool InterstitialsAreEnalbed;
    public bool JustInterstitialsAreEnabled;
    public int ProgressiveVideoAdsProgress;
    public soccer.video_progressive ProgressiveVideoAdsCurrent;

    private bool targetedAdsConsent;
    private string videoPlacement;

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
            // Null data switches every ad kind off but leaves the progressive fields as they were.
            VideoAdsAreEnabled = false;
            InterstitialsAreEnalbed = false;
            JustInterstitialsAreEnabled = false;
            VideoAdsManager.Enabled = false;
            return;
        }
        VideoAdsAreEnabled = data.video_ads_enabled;
        VideoAdsManager.Enabled = VideoAdsAreEnabled;
        InterstitialsAreEnalbed = data.interstitials_enabled;
        // This is true only when interstitials are on and videos are off.
        JustInterstitialsAreEnabled = InterstitialsAreEnalbed && !VideoAdsAreEnabled;
        ProgressiveVideoAdsCurrent = data.progressive;
        // Progress is truncated to an int; no progressive data gives 0.
        ProgressiveVideoAdsProgress = data.progressive != null ? (int)data.progressive.progress : 0;
    }

    /// <summary>Asks the server for a video for the placement; its answer plays it (OnVideoAdsTokenReceived) or
    /// says there is none (OnVideoAdsAnswer).</summary>
    public void WatchVideo(string placement)
    {
        // The placement is stored first because both the token path and the immediate no-video
        // answer read it.
        videoPlacement = placement;
        if (!VideoAdsAreEnabled)
        {
            // With ads disabled, the server is skipped and the answer comes at once as no video.
            OnVideoAdsAnswer(0);
            return;
        }
        UIRoot.Instance.ShowLoadingSpinnerPopup();
        ServerConnection.Instance.RequestVideoAds(soccer.req.type_enum.VIDEO_ADS_TOKEN_REQUEST);
    }

    public void OnVideoAdsTokenReceived()
    {
        UIRoot.Instance.OnVideoLaunching();
        VideoAdsManager.ShowVideo(videoPlacement, watched =>
        {
            // Inputs are turned back on whether or not the video was watched.
            UIRoot.InputsEnabled = true;
            if (watched)
            {
                ServerConnection.Instance.RequestVideoAds(soccer.req.type_enum.VIDEO_ADS_END_REQUEST);
            }
            else
            {
                OnVideoAdsAnswer(0);
            }
        });
    }

    /// <summary>The server's answer to a watched video (its prize, or for the event's extra life the run's lives it
    /// sent before) or to a video asked for when there is none.</summary>
    public void OnVideoAdsAnswer(int prize)
    {
        UIRoot.Instance.HideLoadingSpinnerPopup();
        SpecialEventsManager events = Manager<SpecialEventsManager>.Get();
        // The extra-life case wins over any prize: placement ExtraLife, with an active event that
        // has lives left above 0, counts as a life given.
        bool lifeGiven = videoPlacement == ExtraLifePlacement && events.HasActiveEvent() && events.GetActiveEvent().currentProgress.lifesRemaining > 0;
        if (lifeGiven)
        {
            UIRoot.Instance.RewardPage.ExtraLifeRewardSuccess();
        }
        else if (prize > 0)
        {
            UIRoot.Instance.ShowFreeCoinsFeedbackPopup();
        }
        else
        {
            UIRoot.Instance.ShowFreeCoinsNoVideoAvailableFeedbackPopup();
        }
        // The result is "success" when either a prize or a life came through, otherwise
        // "no_video".
        SoccerAnalyticsEvents.Instance.OnVideoAdsWatched(videoPlacement, prize > 0 || lifeGiven ? "success" : "no_video");
        Debug.Log("SoccerVideoAds: " + videoPlacement + " video " + (lifeGiven ? "gave a life" : prize > 0 ? "paid " + prize : "not available"));
    }

    public void SetTargetedAdsConsentState(bool consent)
    {
        targetedAdsConsent = consent;
        PlayerPrefs.SetInt("targeted_ads_consent", consent ? 1 : 0);
        // The choice is saved straight away so it persists even if the app closes before a regular
        // save.
        PlayerPrefs.Save();
    }

    public void ResetPortraitOrientation()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }
}
