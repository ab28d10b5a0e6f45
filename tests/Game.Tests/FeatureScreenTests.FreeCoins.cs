/*
 * Drives the free cash popup through its button handlers on a logged-in game. The timed bonus pays
 * once and then shows the time left. Watched videos pay the configured prize until the day's
 * maximum, and the currency bar follows both. A video from the extra life popup gives a lost event
 * run one life without costing coins. Each test logs in with settings that choose the bonus,
 * whether ads are on and the daily maximum, then runs frames until the wallet, texts or posted
 * events change.
 */
using System.Linq;
using GameServerStandIn;
using Mit_VideoAds;
using Xunit;

/// <summary>The free cash popup: the timed free coins bonus collected, and videos watched for their prize.</summary>
public partial class FeatureScreenTests
{
    /// <summary>
    /// Opens the popup the way the main page's free coins button does, and checks its object is
    /// active before its component is returned.
    /// </summary>
    UIFreeCashPopup FreeCashPopup()
    {
        root.MainPage.Signal_OnFreeCoinsRelease();
        Assert.True(root.freeCashGo.activeSelf);
        return root.freeCashGo.GetComponent<UIFreeCashPopup>();
    }

    static ulong Coins()
    {
        return PlayerData.Instance.userData.softCurrency.Value;
    }

    [Fact]
    public void FreeCoinsAreCollectedOnceThenThePopupAndTheUserPanelShowTheTimeLeft()
    {
        LogIn(new ServerSettings { FreeCoinsBonus = 100 });
        ShowMainPage();
        var panel = root.MainPage.userPanel;
        var collectNow = LocalizationManager.Instance.GetLocaleString("freecash_collect_now");
        Assert.Equal(collectNow, panel.UpperButtonSubtitle.text);
        var coins = Coins();
        panel.Signal_OnFreeCashClick();
        var popup = root.freeCashGo.GetComponent<UIFreeCashPopup>();
        Assert.Equal(collectNow, popup.tfCollect.text);
        // The server's status has ads off.
        Assert.False(popup.watchButton.interactable);
        popup.Signal_OnCollectRelease();
        // The payout comes back asynchronously, so frames run until the 100 bonus coins reach the
        // wallet.
        Assert.True(Wait(() => Coins() == coins + 100));
        Assert.True(Wait(() => panel.UpperButtonSubtitle.text != collectNow));

        popup = FreeCashPopup();
        Assert.NotEqual(collectNow, popup.tfCollect.text);
        popup.Signal_OnCollectRelease();
        // Runs 100 frames on a condition that never holds, so a second payout would have time to
        // land before the wallet is checked.
        Wait(() => false, 100);
        Assert.Equal(coins + 100, Coins());
        // After a collect, the next bonus is more than 3600 seconds away.
        Assert.True(GameManager.Instance.TimeToNextFreeCoinsBonus() > 3600f);
    }

    [Fact]
    public void WatchedVideosPayTheConfiguredPrizeUntilTheDaysMaximumThenThereIsNoVideo()
    {
        LogIn(new ServerSettings { VideoAds = true, VideoAdsDailyMax = 2 });
        ShowMainPage();
        var prize = ConfigurationManager.Instance.VideoAds_GetRewards(VideoAdsData.VideoAdsType.FreeCoins);
        var played = VideoAdsManager.VideosPlayed;
        var coins = Coins();
        // This is a lazy query: each Count() below re-reads the posted events and so sees results
        // posted after this line.
        var results = SoccerGoliath.Instance.PostedEvents.Where(e => e.Name == "video_ads").Select(e => e.Parameters["result"]);
        // Three watches against a daily maximum of 2: the first two pay and the third reports
        // no_video.
        for (var i = 1; i <= 3; i++)
        {
            var popup = FreeCashPopup();
            Assert.True(popup.watchButton.interactable);
            popup.Signal_OnWatchVideoRelease();
            Assert.True(Wait(() => results.Count() == i));
            // Reset before the next popup is pressed, as these tests do before every press.
            UIRoot.lastInputTime = -1f;
        }
        Assert.Equal(new object[] { "success", "success", "no_video" }, results);
        // Only the two successful videos pay; for example, a prize of 50 would add 100.
        Assert.Equal(coins + 2 * (ulong)prize, Coins());
        Assert.Equal(played + 2, VideoAdsManager.VideosPlayed);
    }

    /// <summary>The currency bar shows the free coins collected and a watched video's prize as they come.</summary>
    [Fact]
    public void TheCurrencyBarShowsTheCollectedAndTheVideosCoins()
    {
        LogIn(new ServerSettings { FreeCoinsBonus = 100, VideoAds = true });
        ShowMainPage();
        var bar = Manager<CurrencyBarManager>.Get().CurrencyBar;
        // The expected bar value is kept as a running total: first the wallet plus the 100 bonus,
        // then plus one video prize.
        var coins = Coins() + 100;
        FreeCashPopup().Signal_OnCollectRelease();
        // Waits up to 300 frames for the bar to match the grouped format of the total; the message
        // reports the text it held.
        Assert.True(Wait(() => bar.tfSoftCurrency.text == DALTETEC.Core.StringUtils.FormatGroupSeparator(coins), 300), "the bar shows " + bar.tfSoftCurrency.text);

        UIRoot.lastInputTime = -1f;
        coins += (ulong)ConfigurationManager.Instance.VideoAds_GetRewards(VideoAdsData.VideoAdsType.FreeCoins);
        FreeCashPopup().Signal_OnWatchVideoRelease();
        Assert.True(Wait(() => bar.tfSoftCurrency.text == DALTETEC.Core.StringUtils.FormatGroupSeparator(coins), 300), "the bar shows " + bar.tfSoftCurrency.text);
    }

    [Fact]
    public void AVideoWatchedFromTheExtraLifePopupGivesTheLostRunALifeOnceAndItGoesOn()
    {
        var settings = new ServerSettings { VideoAds = true };
        // Event 1 gets a single life, so losing one match leaves the run needing a refill.
        settings.Events[1].Lives = 1;
        var events = EnteredEvent(1, settings);
        var coins = Coins();
        PlayEventMatch(false, false);
        Assert.True(events.GetActiveEvent().CanRefillLife);
        Assert.True(Wait(() => UIManager.Instance.FrontPopup != null && UIManager.Instance.FrontPopup.name == "ExtraLifePopup"));
        UIManager.Instance.FrontPopup.GetComponent<SpecialEventExtraLifePopup>().Signal_OnWatchVideoRelease();
        // The video refills the life: the run is playable again, one life is shown and the wallet
        // is unchanged.
        Assert.True(Wait(() => root.RewardPage.specialEventIsPlayable));
        Assert.Equal(1, root.RewardPage.specialEventProgress.ShownLives);
        Assert.Equal(coins, Coins());
        root.RewardPage.Signal_OnBackRelease();
        Assert.Equal("SpecialEventProgressPage", UIManager.Instance.ActivePageName);
        Assert.True(events.GetActiveEvent().IsPlaying());

        // Losing again ends the run, and no second refill is offered.
        PlayEventMatch(false);
        Assert.False(events.GetActiveEvent().IsPlaying());
        Assert.False(events.GetActiveEvent().CanRefillLife);
    }
}
