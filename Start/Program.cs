using System;
using System.IO;
using System.Linq;
using System.Threading;
using StateManagement;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. It builds the objects the boot scene holds, runs the frame loop
/// for the number of frames given on the command line and prints the game's log.
///
///   Start.exe [frames] [--config-host http://127.0.0.1:8090] [--server 127.0.0.1:8443] [--play | --play-race | --play-event | --try NAME | --sign-in | --decline-challenge | --play-challenge | --career-locks | --free-cash | --play-career | --play-shop | --play-gifts | --play-quit | --play-credits | --play-rematch ask|accept|leave] [--challenge-again]
///
/// The configuration (and asset bundle) host defaults to the stand-in's http://127.0.0.1:8090; without it
/// running the bundled files are used. Once the configuration is ready the boot scene's preloader shows the
/// login page and logs in again a player who logged in before (at --server, or 127.0.0.1:0 where nothing
/// listens). --play presses the login page's Guest when no login is under way, then plays a free-kick match as a player would
/// (see DevicePlayer), goes from its reward page back to the main page, and ends the start soon after;
/// --play-race does the same through the main page's Play button, whose shooting race runs on its clock;
/// --play-event through the event badge, its enter popup and the event's progress page, back to which it returns.
/// --try presses one job's buttons from the main page on (see Tryout).
/// --sign-in signs in from the options popup and accepts a friend's challenge when its notification shows (--decline-challenge
/// declines it); --play-challenge
/// also challenges the first friend online; --career-locks presses the career entry and a stage of each chapter.
/// --play-career plays the career's first three stages from its map; --play-shop buys common bags until the wallet is short.
/// --play-gifts signs in with the social network on the main page, sends its friends gifts and takes its own in the gift inbox.
/// --play-quit plays a second match ten seconds after the first one's reward page (pressing Retry on a network error
/// meanwhile) and quits it through pause; --play-credits opens the options' credits on the main page and presses back over them.
/// --play-rematch ask|accept|leave plays a 1v1 and presses its reward page's Rematch or back (see RewardRematch); --challenge-again
/// makes --sign-in and --play-challenge play a second challenge once back on the main page.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var frames = 300;
        string configHost = "http://127.0.0.1:8090";
        string server = null;
        var play = false;
        for (var i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--config-host": configHost = args[++i]; break;
                case "--server": server = args[++i]; break;
                case "--play": play = true; break;
                case "--play-race": play = true; DevicePlayer.Race = true; break;
                case "--play-event": play = true; DevicePlayer.Event = true; break;
                case "--try": Tryout.Name = args[++i]; break;
                case "--sign-in": play = true; DevicePlayer.SignIn = true; break;
                case "--decline-challenge": play = true; DevicePlayer.SignIn = DevicePlayer.Decline = true; break;
                case "--play-challenge": play = true; DevicePlayer.SignIn = DevicePlayer.Challenge = true; break;
                case "--career-locks": play = true; DevicePlayer.CareerLocks = true; break;
                case "--free-cash": FreeCashPlayer.Enabled = true; break;
                case "--play-career": play = true; DevicePlayer.Career = true; break;
                case "--play-shop": play = true; DevicePlayer.Shop = true; break;
                case "--play-gifts": play = true; DevicePlayer.Gifts = true; break;
                case "--play-quit": play = true; DevicePlayer.Quit = true; break;
                case "--play-credits": play = true; DevicePlayer.Credits = true; break;
                case "--play-rematch": play = true; DevicePlayer.Rematch = args[++i]; break;
                case "--challenge-again": DevicePlayer.Again = true; break;
                default: frames = int.Parse(args[i]); break;
            }
        }

        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
            ?? Path.Combine(Path.GetTempPath(), "game-data");
        Directory.CreateDirectory(Application.persistentDataPath);

        BootScene.Build(configHost, server);
        UIManager.Instance.OnChangingPage += (sender, e) => Debug.Log("[Start] page " + e.OldPageName + " -> " + e.NewPageName);
        PlayWithFriendsManager.Instance.OnChallengeDeclined += declined => Debug.Log("[Start] challenge declined by " + declined.opponent_id);
        CustomizationDownloadsManager.Get().OnDownloadStateChanged += (sender, e) => Debug.Log("[Start] customization downloads " + e.oldState + " -> " + e.newState + " " + (int)(CustomizationDownloadsManager.Get().GetMandatoryPercentage() * 100f) + "%");
        foreach (var downloads in new AssetBundleDownloadsManager[] { TiersAndStadiumsDownloadsManager.Get(), CareerSnapsDownloadsManager.Get(), SpecialEventsDownloadsManager.Get() })
            downloads.OnDownloadStateChanged += (sender, e) => Debug.Log("[Start] " + downloads.GetType().Name + " " + e.oldState + " -> " + e.newState + " " + (int)(downloads.GetMandatoryPercentage() * 100f) + "%");
        var framesAfterMatch = 150;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (var frame = 0; frame < frames; frame++)
        {
            EngineLoop.Frame();
            // The network thread runs in real time: with a server, frames keep pace with the clock.
            if (server != null) Thread.Sleep(Math.Max(1, (int)((frame + 1) * EngineLoop.FrameTime * 1000f - clock.ElapsedMilliseconds)));
            if (play) DevicePlayer.Act();
            if (Tryout.Name != null) Tryout.Act();
            if (FreeCashPlayer.Enabled) FreeCashPlayer.Act();
            // Back on the main page after the match, a few seconds more show it, then the start ends.
            if ((DevicePlayer.BackOnMainPage || FreeCashPlayer.Done) && --framesAfterMatch < 0)
            {
                frames = frame + 1;
                break;
            }
        }

        if (play && !(DevicePlayer.Event || DevicePlayer.Career || DevicePlayer.Shop || DevicePlayer.Gifts || DevicePlayer.SignIn || DevicePlayer.CareerLocks || DevicePlayer.Quit || DevicePlayer.Credits || DevicePlayer.Rematch != null) && DevicePlayer.BackOnMainPage) DevicePlayer.ShowBagsAndDeal();

        var configuration = ConfigurationManager.Instance;
        var user = PlayerData.Instance.userData;
        Debug.Log("Configuration: dataReady=" + configuration.dataReady + " version=" + configuration.GetUsedConfigurationVersion());
        Debug.Log("Server: connected=" + ServerConnection.Instance.IsConnected() + " state=" + ServerConnection.Instance.CurrentState);
        Debug.Log("Player: " + user.diplay_name + " level " + user.level + " xp " + user.xp + " coins " + user.softCurrency + " bucks " + user.hardCurrency);
        var panel = UIRoot.Instance.GetFrontPanel(true);
        Debug.Log("UI: page=" + UIManager.Instance.ActivePageName + " popup=" + (UIManager.Instance.FrontPopup != null ? UIManager.Instance.FrontPopup.name : "none") + " front panel=" + (panel != null ? panel.name : "none"));
        Debug.Log("Gameplay: started=" + Manager<Soccer.GameplayManager>.Get().IsGameStarted() + " server state " + ServerConnection.Instance.CurrentState);
        Debug.Log("Event: active=" + Manager<SpecialEventsManager>.Get().HasActiveEvent() + " badge shown=" + (UIRoot.Instance.MainPage.spEventBadge != null && UIRoot.Instance.MainPage.spEventBadge.gameObject.activeInHierarchy));
        var bar = Manager<CurrencyBarManager>.Get().HasCurrencyBar ? Manager<CurrencyBarManager>.Get().CurrencyBar : null;
        if (bar != null) Debug.Log("Currency bar: coins " + bar.tfSoftCurrency.text + " bucks " + bar.tfHardCurrency.text + " shown=" + bar.gameObject.activeInHierarchy);
        var footer = FooterManager.Instance != null ? FooterManager.Instance.Footer : null;
        if (footer != null) Debug.Log("Footer: shown=" + footer.gameObject.activeInHierarchy);
        if (UIRoot.Instance.MainPage.userPanel != null) Debug.Log("Level bar: " + UIRoot.Instance.MainPage.userPanel.bar.fillAmount);
        Debug.Log("App state after " + frames + " frames: " + Manager<AppStateManager>.Get().StringDump());
        PlayerPrefs.Save();
        return 0;
    }
}

/// <summary>With --play, acts as the player on the device would: presses Guest on the login page, Free kicks (with --play-race, Play) on
/// the main page, picks the tier card shown, and in the match swipes the ball from its screen point on each of the player's
/// shooting turns; the game answers with its goalkeeper and plays the opponent's kicks. Each turn's result
/// and the match's result are logged; the reward page's back button leads to the main page again.</summary>
static class DevicePlayer
{
    public static bool Race, Event, SignIn, Decline, Challenge, CareerLocks, Career, Shop, Gifts, Quit, Credits;
    public static string Rematch;
    static int rematchStep, rematchWait = 900;
    public static bool Again;
    static bool again;
    static bool connectPressed, signInLogged, challengePressed, careerPressed, stagesPressed;
    static int waitFrames;
    static bool guestPressed, playPressed, secondMatch, pausePressed, quitPressed, enterPressed, tierPressed, resultLogged, backPressed, chatSent, collectPressed, eventOver, bufferLogged, lifeVideoPressed;
    // The reward page's back is pressed a while after it shows, once its level bar has filled (at most four seconds).
    static int chatWait = 300, backWait = 150, eventMatches, careerStage, shopWait, giftStep, creditsStep, retryWait, mainPageWait = 300;
    static ulong shopCoins;
    static int quitXpWait;
    // The career's first three stages: the crossbar and the boxes hit, the targets missed.
    static readonly Vector2[] CareerSwipes = { new Vector2(0f, 540f), new Vector2(0f, 150f), new Vector2(400f, 330f) };
    static int swipeFrame = -1;
    static Vector2 swipeStart;
    static bool playerBallFlying, opponentBallFlying, keeperTapped;
    static int playerKicks, opponentKicks, playerGoals, opponentGoals;

    public static bool BackOnMainPage { get { return Event || Career || Shop ? eventOver : Credits ? creditsStep > 3 : backPressed && (!Quit || quitPressed) && UIManager.Instance.ActivePageName == "MainPage"; } }

    public static void Act()
    {
        var page = UIManager.Instance.ActivePageName;
        if (page == "LoginPage" && !guestPressed && !UIRoot.Instance.waitConnectionPanelGo.activeSelf)
        {
            guestPressed = true;
            Debug.Log("[Start] pressing Guest");
            UIRoot.Instance.GetComponentInChildren<UILoginPage>(true).Signal_OnGuestRelease();
        }
        else if (Again && !again && backPressed && page == "MainPage")
        {
            again = true;
            tierPressed = playPressed = challengePressed = resultLogged = backPressed = chatSent = false;
            chatWait = 300;
            playerKicks = opponentKicks = playerGoals = opponentGoals = 0;
            Debug.Log("[Start] main page again: " + (Challenge ? "challenging the friend again" : "waiting for the friend's next challenge"));
        }
        else if ((SignIn || CareerLocks) && !tierPressed)
        {
            Social(page);
        }
        else if (Shop)
        {
            BuyBags(page);
        }
        else if (Career && !eventOver && (page != "IngamePage" || UIRoot.Instance.continuePlayPanel.activeInHierarchy))
        {
            PlayCareer(page);
        }
        else if (Gifts)
        {
            Gift(page);
        }
        else if (page == "MainPage" && !playPressed && Event)
        {
            // A competition over shows its end page by itself: its badge is pressed while the event is under way.
            if (!BadgeShows(UIRoot.Instance.MainPage.spEventBadge) || !Manager<SpecialEventsManager>.Get().HasActiveEvent()) return;
            playPressed = true;
            Debug.Log("[Start] pressing the event badge");
            UIRoot.Instance.MainPage.spEventBadge.Signal_OnEventTap();
        }
        else if (Event && !enterPressed && UIManager.Instance.FrontPopup != null && UIManager.Instance.FrontPopup.name == "SpecialEventEnterPopup")
        {
            enterPressed = true;
            Debug.Log("[Start] enter popup: pressing Enter");
            UIManager.Instance.FrontPopup.GetComponent<UISpecialEventEnterPopup>().Signal_OnEnterRelease();
        }
        else if (Event && (!tierPressed || backPressed) && !eventOver && (page == "SpecialEventProgressPage" || page == "WCProgressPage"))
        {
            eventOver = !Manager<SpecialEventsManager>.Get().GetActiveEvent().IsPlaying();
            Debug.Log("[Start] " + page + ": coins " + PlayerData.Instance.userData.softCurrency + ", " + EventProgress() + (eventOver ? "; the run is over" : "; pressing Play"));
            if (eventOver) return;
            tierPressed = true;
            resultLogged = backPressed = chatSent = collectPressed = lifeVideoPressed = false;
            chatWait = 300;
            backWait = 150;
            playerKicks = opponentKicks = playerGoals = opponentGoals = 0;
            eventMatches++;
            UIManager.Instance.ActivePage.GetComponent<UISpecialEventProgressPage>().Signal_OnPlayRelease(false);
        }
        else if (Event && !collectPressed && UIManager.Instance.FrontPopup != null && UIManager.Instance.FrontPopup.GetComponent<UISpecialEventCupCollectPopup>() != null)
        {
            collectPressed = true;
            var popup = UIManager.Instance.FrontPopup.GetComponent<UISpecialEventCupCollectPopup>();
            Debug.Log("[Start] collect popup: " + (popup.prize.ShowsCup ? "the " + UISpecialEventCupCollectPopup.stageDescription.cup + " cup and " : "") + popup.prize.Coins + " coins; pressing Collect");
            popup.Signal_OnCollectRelease();
        }
        else if (Event && page == "SpecialEventCupRewardPage")
        {
            var reward = UIRoot.Instance.SpecialEventCupReward;
            if (!reward.ShownAllCards())
            {
                reward.TapCards();
                return;
            }
            Debug.Log("[Start] cup reward page: " + (reward.ReceivesCup ? reward.Cup + " cup, " : "") + reward.Coins + " coins, wallet " + PlayerData.Instance.userData.softCurrency + "; pressing back");
            reward.Signal_OnBackRelease();
        }
        else if (Event && page == "WCBufferRewardPage" && !bufferLogged)
        {
            bufferLogged = true;
            Debug.Log("[Start] competition's buffer page: the player's points " + UIManager.Instance.ActivePage.transform.Find("userPoints").GetComponent<UnityEngine.UI.Text>().text + ", wallet " + PlayerData.Instance.userData.softCurrency);
        }
        else if (Event && page == "WCEndRewardPage" && !eventOver && UIManager.Instance.ActivePage.GetComponent<UIWCEndRewardPage>().ShowCollect)
        {
            var end = UIManager.Instance.ActivePage.GetComponent<UIWCEndRewardPage>();
            Debug.Log("[Start] competition's end page: award " + (end.Award != null ? end.Award.amount : 0) + ", wallet " + PlayerData.Instance.userData.softCurrency + "; pressing Collect");
            end.Signal_OnCollectRelease();
            eventOver = true;
        }
        else if (Quit && UIRoot.Instance.networkErrorGo.activeSelf && --retryWait < 0)
        {
            retryWait = 60;
            Debug.Log("[Start] network error: pressing Retry");
            UIRoot.Instance.networkErrorGo.GetComponent<UINetworkError>().Signal_OnRetryRelease();
        }
        else if (Quit && page == "MainPage" && backPressed && !secondMatch)
        {
            // A few seconds on the main page first, in which a lost connection shows and is retried.
            if (--mainPageWait > 0) return;
            Debug.Log("[Start] main page again: a second match, quit through pause");
            secondMatch = true;
            playPressed = tierPressed = resultLogged = backPressed = chatSent = false;
            chatWait = 300;
            backWait = 150;
            playerKicks = opponentKicks = playerGoals = opponentGoals = 0;
        }
        else if (page == "MainPage" && Credits)
        {
            OptionsCredits();
        }
        else if (page == "MainPage" && !playPressed && Tryout.Done)
        {
            playPressed = true;
            Debug.Log(Race ? "[Start] pressing Play" : "[Start] pressing Free kicks");
            if (Race) UIRoot.Instance.MainPage.startPageMenu.Signal_OnPlayRelease();
            else UIRoot.Instance.MainPage.startPageMenu.Signal_OnFreeKicksRelease();
        }
        else if (page == "TiersPage" && !tierPressed)
        {
            var tiers = UIRoot.Instance.TiersPage.tiersScroller.Items;
            if (tiers.Count == 0) return;
            tierPressed = true;
            Debug.Log("[Start] tiers page shows " + tiers.Count + " tiers; pressing the first");
            UIRoot.Instance.TiersPage.GetActualTiers().Signal_OnPressed();
        }
        else if (page == "IngamePage" && secondMatch && !pausePressed && !UIRoot.Instance.IngamePage.IsCountdownActive() && Manager<Soccer.GameplayManager>.Get().GetStateData().otherBallPhysics.physicsEnabled)
        {
            pausePressed = true;
            Debug.Log("[Start] the opponent's shot in the air: pressing pause, then Quit and its confirm");
            UIRoot.Instance.IngamePage.Signal_BtPauseRelease();
        }
        else if (Quit && !quitPressed && UIManager.Instance.FrontPopup != null && UIManager.Instance.FrontPopup.name == "PausePopup")
        {
            quitPressed = true;
            UIManager.Instance.FrontPopup.GetComponent<UIPausePopup>().Signal_BtQuitRelease();
        }
        else if (Quit && UIManager.Instance.FrontPopup != null && UIManager.Instance.FrontPopup.name == "QuitConfirmPopup")
        {
            UIManager.Instance.FrontPopup.GetComponent<UIQuitConfirmPopup>().Signal_BtQuitRelease();
        }
        else if (page == "IngamePage" && tierPressed && !resultLogged)
        {
            Play();
        }
        else if (page == "RewardPage" && tierPressed && !resultLogged)
        {
            LogResult();
        }
        else if (Event && page == "RewardPage" && !lifeVideoPressed && UIManager.Instance.FrontPopup != null && UIManager.Instance.FrontPopup.name == "ExtraLifePopup")
        {
            lifeVideoPressed = true;
            Debug.Log("[Start] extra life popup: " + EventProgress() + ", can refill " + Manager<SpecialEventsManager>.Get().GetActiveEvent().CanRefillLife + "; pressing Watch video");
            UIManager.Instance.FrontPopup.GetComponent<SpecialEventExtraLifePopup>().Signal_OnWatchVideoRelease();
        }
        else if (Rematch != null && rematchStep < 2 && page == "RewardPage" && resultLogged && !backPressed && Chat(UIRoot.Instance.RewardPage.chatMenu) && UIRoot.Instance.RewardPage.btBackStandard.gameObject.activeSelf)
        {
            RewardRematch();
        }
        else if (Rematch != null && rematchStep == 1 && page == "MatchMakingPage")
        {
            rematchStep = 3;
            resultLogged = chatSent = false;
            chatWait = 300;
            playerKicks = opponentKicks = playerGoals = opponentGoals = 0;
            Debug.Log("[Start] rematch: matchmaking page against " + TurnManager.Instance.OpponentName + ", coins " + PlayerData.Instance.userData.softCurrency + " after the fee");
        }
        else if (Quit && secondMatch && page == "RewardPage" && resultLogged && !backPressed && !UIRoot.Instance.RewardPage.flyerExp.activeSelf && ++quitXpWait < 600)
        {
            // The quit's reward page shows its xp before back is pressed.
        }
        else if (page == "RewardPage" && resultLogged && !backPressed && Chat(UIRoot.Instance.RewardPage.chatMenu) && (!lifeVideoPressed || UIRoot.Instance.RewardPage.specialEventIsPlayable)
            && (Event ? !UIRoot.Instance.RewardPage.specialEventProgress.transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("disabled") : UIRoot.Instance.RewardPage.btBackStandard.gameObject.activeSelf) && --backWait < 0)
        {
            backPressed = true;
            Debug.Log("[Start] reward page: xp shown '" + (UIRoot.Instance.RewardPage.flyerExp.activeSelf ? UIRoot.Instance.RewardPage.flyerExp.transform.Find("tfValue").GetComponent<UnityEngine.UI.Text>().text : "none") + "', the player's xp " + PlayerData.Instance.userData.xp);
            Debug.Log("[Start] reward page: coins " + PlayerData.Instance.userData.softCurrency + (Event ? ", " + EventProgress() : "") + ", level bar " + UIRoot.Instance.RewardPage.expBarImage.fillAmount.ToString("0.000") + " (xp " + PlayerData.Instance.userData.xp + " of " + ConfigurationManager.Instance.GetXPToNextLevel() + "), footer shown " + (FooterManager.Instance != null && FooterManager.Instance.Footer.gameObject.activeInHierarchy) + "; pressing back");
            UIRoot.Instance.RewardPage.Signal_OnBackRelease();
        }
    }

    /// <summary>The sign-in from the options popup, a challenge to the first friend online or taken from its notification,
    /// and the career's entry and chapters, each press retried a while until it shows its effect.</summary>
    static void Social(string page)
    {
        var root = UIRoot.Instance;
        var popup = UIManager.Instance.FrontPopup;
        var notification = SoccerNotification.NotificationsManager.Instance.Current as SoccerNotification.ChallengeReceivedNotifData;
        if (++waitFrames < 30 || root.waitConnectionPanelGo.activeSelf) return;
        waitFrames = 0;
        UIRoot.lastInputTime = -1f;
        if (notification != null)
        {
            tierPressed = playPressed = !Decline;
            Debug.Log("[Start] notification: " + notification.GetText() + " (tier " + notification.Request.tier_id + "); pressing " + (Decline ? "decline" : "accept"));
            if (Decline) SoccerNotification.NotificationsManager.Instance.Signal_OnDeclineRelease();
            else SoccerNotification.NotificationsManager.Instance.Signal_OnAcceptRelease();
        }
        else if (SignIn && connectPressed && !signInLogged)
        {
            signInLogged = true;
            Debug.Log("[Start] sign-in ended: signed in " + SoccerFacebook.Instance.IsLoggedIn + " as " + PlayerData.Instance.userData.diplay_name + " (" + PlayerData.Instance.loginData.realm + "), page " + page + ", popup " + (popup != null ? popup.name : "none"));
        }
        else if (SignIn && !connectPressed && popup != null && popup.GetComponent<UIOptionsPopup>() != null)
        {
            connectPressed = true;
            Debug.Log("[Start] options popup: sign-in button shown " + popup.GetComponent<UIOptionsPopup>().btConnect.gameObject.activeSelf + "; pressing it");
            popup.GetComponent<UIOptionsPopup>().Signal_OnConnectRelease();
        }
        else if (SignIn && !connectPressed && page == "MainPage" && popup == null)
        {
            Debug.Log("[Start] main page: pressing Options");
            root.MainPage.Signal_OnOptionsRelease();
        }
        else if (Challenge && signInLogged && !challengePressed && page == "MainPage")
        {
            if (popup == null) root.MainPage.userPanel.Signal_OnLeaderboardsClick();
            root.leaderboardPopup.Signal_OnCategoryRelease((int)UILeaderboardPopup.LeaderboardCategories.Friends);
            var row = root.leaderboardPopup.itemsContainer.GetComponentsInChildren<UILeaderboardItem>().FirstOrDefault(r => r.challengeBtnsGroup.activeSelf && r.btChallenge.gameObject.activeSelf && r.btChallenge.interactable);
            if (row == null) return;
            challengePressed = true;
            Debug.Log("[Start] friends leaderboard: pressing Challenge on " + row.tfUserNameTripleLine.text);
            row.Signal_OnChallengeRelease();
        }
        else if (Challenge && challengePressed && page == "ChallengeTiersPage")
        {
            tierPressed = playPressed = true;
            var tier = root.GetComponentInChildren<UIChallengeTiersPage>().GetActualTiers();
            Debug.Log("[Start] challenge tiers page: pressing the tier shown");
            tier.Signal_OnPressed();
        }
        else if (CareerLocks && !careerPressed && page == "MainPage")
        {
            careerPressed = true;
            var career = root.MainPage.startPageMenu.careerButton;
            Debug.Log("[Start] main page: level " + PlayerData.Instance.userData.level + ", career unlocks at " + CareerManager.CAREER_UNLOCK_LEVEL + "; career entry interactable " + career.interactable + (career.interactable ? "; pressing it" : ""));
            if (career.interactable) root.MainPage.startPageMenu.Signal_OnCareerRelease();
        }
        else if (CareerLocks && !stagesPressed && page == "Career3DPage")
        {
            stagesPressed = true;
            Debug.Log("[Start] career map: chapter " + root.Career3DPage.VisualizedChapterId + " shows " + root.Career3DPage.tfStars.text + " stars");
            foreach (var chapter in new[] { 1, 0 })
            {
                var stage = CareerManager.Instance.GetChapterData(chapter).stages[0];
                root.Career3DPage.Signal_OnStageRelease(stage.ID);
                Debug.Log("[Start] career map: " + CareerManager.Instance.GetPlayerStars() + " stars; stage " + stage.ID + " of chapter " + chapter + " (needs " + CareerManager.Instance.GetChapterData(chapter).requiredStars + " stars) pressed: card shown " + root.careerTierPanel.activeSelf);
            }
        }
    }

    /// <summary>Logs the main page's timed bag slots, then presses the footer's Shop and logs the deal's timer.</summary>
    public static void ShowBagsAndDeal()
    {
        var slots = UIRoot.Instance.MainPage.timedBagsBar.items;
        LogSlots(slots);
        if (slots[0].Bag != null && slots[0].Bag.state == TimedBag.TimedBagState.collected)
        {
            Debug.Log("[Start] pressing the first bag's slot and Start");
            slots[0].GetComponent<UITimedBagButton>().Signal_OnRelease();
            UIRoot.Instance.infoTimedBagPanel.GetComponent<UIInfoTimedBagsPanel>().Signal_OnStartRelease();
            for (var i = 0; i < 120; i++)
            {
                EngineLoop.Frame();
                Thread.Sleep(20);
            }
            LogSlots(slots);
        }
        FooterManager.Instance.Footer.Signal_OnShopButtonRelease();
        EngineLoop.Run(60);
        var deal = UIRoot.Instance.ShopScrollerPage.GetComponentInChildren<UIShopDealSection>();
        Debug.Log("[Start] shop: " + (deal == null ? "no deal" : "the deal's timer reads " + deal.tfTimer.text + " (" + deal.tfReducedSubtitle.text + ")"));
    }

    static void LogSlots(System.Collections.Generic.List<UITimedBagItem> slots)
    {
        foreach (var slot in slots)
            Debug.Log("[Start] timed bag slot " + slot.SlotIndex + ": " + (slot.Bag == null ? "empty" : slot.tfState.text + (slot.countdown.gameObject.activeSelf ? " " + slot.countdown.GetComponent<UnityEngine.UI.Text>().text : "")));
    }

    /// <summary>With --play-gifts, from the main page: signs in with the social network (as FACEBOOK_ACCOUNT names it), sends
    /// each friend who plays a gift, opens the gift inbox and keeps it open until two gifts are held (or the frames run out),
    /// then goes home, opens it again with the gift button and presses Accept all.</summary>
    static void Gift(string page)
    {
        var inbox = UIRoot.Instance.PlayWithFriendsPage.giftSection.GetComponentInChildren<UIPlayWithFriendsInboxSection>();
        var rows = inbox == null ? 0 : Array.FindAll(inbox.GetComponentsInChildren<UIGiftRequestItem>(), r => r.Token != null).Length;
        var held = GiftingManager.Instance.GetInboxGiftsBadgeCount();
        var coins = PlayerData.Instance.userData.softCurrency;
        if (!UIRoot.InputsEnabled || UIRoot.Instance.PlayWithFriendsPage.IsBlocked || ServerConnection.Instance.CurrentState != ClientState.Offgame) return;
        if (giftStep == 0 && page == "MainPage")
        {
            Debug.Log("[Start] main page: pressing the sign-in");
            UIRoot.Instance.MainPage.LoginWithFacebookWithPrize();
        }
        else if (giftStep == 1 && page == "MainPage" && PlayerData.Instance.loginData.realm == soccer.create_session.realm_enum.FACEBOOK)
        {
            var friends = PlayWithFriendsManager.Instance.GetFriendsList();
            Debug.Log("[Start] signed in as " + PlayerData.Instance.userData.diplay_name + ", coins " + coins + ", friends who play " + (friends != null ? friends.Count : 0) + "; sending each a gift");
            UIRoot.Instance.ShowSendGiftsPanel();
            UIRoot.Instance.sendGiftsPanel.GetComponent<UISendGiftsPanel>().Signal_OnSendToAllRelease();
        }
        else if ((giftStep == 2 || giftStep == 5) && page == "MainPage")
        {
            Debug.Log("[Start] main page: " + held + " gifts held; pressing the gift button");
            UIRoot.Instance.MainPage.userPanel.Signal_OnGiftClick();
        }
        else if (giftStep == 3 && page == "PlayWithFriendsPage")
        {
            Debug.Log("[Start] pressing the gift tab");
            UIRoot.Instance.PlayWithFriendsPage.Signal_OnGiftSectionRelease();
        }
        else if (giftStep == 4 && page == "PlayWithFriendsPage" && held >= 2)
        {
            Debug.Log("[Start] gift inbox open: " + held + " gifts held, rows shown " + rows + "; pressing home");
            UIRoot.Instance.PlayWithFriendsPage.Signal_OnHomeRelease();
        }
        else if (giftStep == 6 && page == "PlayWithFriendsPage" && rows > 0)
        {
            Debug.Log("[Start] gift inbox opened again: " + held + " gifts held, rows shown " + rows + ", coins " + coins + "; pressing Accept all");
            inbox.Signal_OnAcceptAllRelease();
        }
        else if (giftStep == 7 && inbox != null && inbox.noGiftsGo.activeSelf)
        {
            Debug.Log("[Start] gift inbox: " + held + " gifts held, rows shown " + rows + ", no gifts shown; pressing home");
            UIRoot.Instance.PlayWithFriendsPage.Signal_OnHomeRelease();
            backPressed = true;
        }
        else return;
        giftStep++;
    }

    /// <summary>With --play-credits, on the main page: Options, its Credits, then the device's back key over them.</summary>
    static void OptionsCredits()
    {
        var root = UIRoot.Instance;
        var front = UIManager.Instance.FrontPopup;
        if (creditsStep == 0 && root.MainPage.IsPageEnterAnimDone())
        {
            Debug.Log("[Start] pressing Options");
            root.MainPage.Signal_OnOptionsRelease();
        }
        else if (creditsStep == 1 && front != null && front.name == "OptionsPopup")
        {
            Debug.Log("[Start] options popup: pressing Credits");
            front.GetComponent<UIOptionsPopup>().Signal_OnCreditsRelease();
        }
        else if (creditsStep == 2 && root.creditsPanel.activeSelf)
        {
            Debug.Log("[Start] credits over the options popup: pressing back");
            Input.SetKey(KeyCode.Escape, true);
        }
        else if (creditsStep == 3)
        {
            Input.SetKey(KeyCode.Escape, false);
            Debug.Log("[Start] after back: credits shown=" + root.creditsPanel.activeSelf + ", front popup=" + (front != null ? front.name : "none"));
        }
        else return;
        creditsStep++;
    }

    /// <summary>With --play-rematch, on a 1v1's reward page: "ask" presses Rematch once it shows, "accept" and "leave" wait for
    /// the opponent's rematch balloon and press Rematch or leave the page; a refusal, or 30 seconds with neither, leaves it.</summary>
    static void RewardRematch()
    {
        var reward = UIRoot.Instance.RewardPage;
        var balloons = reward.transform.Find("content/Balloons");
        var wants = balloons.Find("balloonOpponentRematch").gameObject.activeSelf;
        var refused = balloons.Find("balloonOpponentRefuse").gameObject.activeSelf;
        if (rematchStep == 0 && (Rematch == "ask" ? reward.rematchGo.activeSelf && reward.rematchGo.transform.Find("btRematch").gameObject.activeSelf : wants))
        {
            Debug.Log("[Start] reward page: " + (wants ? "the opponent wants a rematch, " : "") + "coins " + PlayerData.Instance.userData.softCurrency + (Rematch == "leave" ? "; leaving the page" : "; pressing Rematch"));
            rematchStep = Rematch == "leave" ? 2 : 1;
            if (Rematch != "leave") reward.Signal_OnRematchRelease();
        }
        else if (refused || --rematchWait < 0)
        {
            Debug.Log("[Start] reward page: " + (refused ? "the opponent refuses the rematch" : "no rematch after 30 s") + ", back shown " + reward.btBackStandard.gameObject.activeSelf);
            rematchStep = 2;
        }
    }

    /// <summary>Against a player, says the first phrase on the reward page's chat and waits a while for the
    /// opponent's; true once done.</summary>
    static bool Chat(UIChatMenu chat)
    {
        if (!chat.btShowChat.activeSelf) return true;
        if (!chatSent)
        {
            chatSent = true;
            chat.Signal_OnShowChatRelease();
            chat.Signal_OnChatRelease((int)ChatManager.ChatIDs.chat_fk_1);
            Debug.Log("[Start] reward page: saying " + chat.playerBalloon.text);
        }
        if (chatWait > 0 && chat.opponentBalloon.gameObject.activeSelf)
        {
            Debug.Log("[Start] reward page: the opponent says " + chat.opponentBalloon.text);
            chatWait = 0;
        }
        return --chatWait < 0;
    }

    static void Play()
    {
        var data = Manager<Soccer.GameplayManager>.Get().GetStateData();
        if (playerBallFlying && !data.ballPhysics.physicsEnabled)
        {
            playerKicks++;
            if (data.ballPhysics.isGoal) playerGoals++;
            Debug.Log("[Start] player's kick " + playerKicks + ": " + Outcome(data.ballPhysics) + " (" + playerGoals + "-" + opponentGoals + ")");
        }
        if (opponentBallFlying && !data.otherBallPhysics.physicsEnabled)
        {
            opponentKicks++;
            if (data.otherBallPhysics.isGoal) opponentGoals++;
            Debug.Log("[Start] opponent's kick " + opponentKicks + ": " + Outcome(data.otherBallPhysics) + " (" + playerGoals + "-" + opponentGoals + ")");
        }
        playerBallFlying = data.ballPhysics.physicsEnabled;
        opponentBallFlying = data.otherBallPhysics.physicsEnabled;
        // In each match but the event's first, one tap in goal where the opponent's shot will cross the keeper's line.
        var shot = data.otherBallPhysics;
        if (keeperTapped && Input.GetMouseButton(0)) Input.SetMouseButton(0, false);
        else if (!opponentBallFlying) keeperTapped = false;
        else if (!keeperTapped && (!Event || eventMatches > 1) && data.goalkeeperInputs.inputsEnabled && shot.transform.position.z < 8f)
        {
            keeperTapped = true;
            var t = (shot.transform.position.z - data.goalkeeper.lineOffset) / -shot.GetVelocity().z;
            Input.mousePosition = data.cameraManager.cam.WorldToScreenPoint(shot.transform.position + shot.GetVelocity() * t + Physics.gravity * (0.5f * t * t));
            Input.SetMouseButton(0, true);
        }

        var connection = ServerConnection.Instance;
        if (connection.IsMatchEnded)
        {
            LogResult();
            return;
        }

        if (swipeFrame < 0)
        {
            if (!data.playerInputs.inputsEnabled || !data.ballPhysics.gameObject.activeInHierarchy) return;
            swipeStart = data.cameraManager.cam.WorldToScreenPoint(data.ballPhysics.transform.position);
            Input.mousePosition = swipeStart;
            Input.SetMouseButton(0, true);
            swipeFrame = 0;
        }
        else if (++swipeFrame <= 6)
        {
            // The event's first match is shot wide, which costs the run a life.
            Input.mousePosition = swipeStart + (Career ? CareerSwipes[careerStage] : new Vector2(Event && eventMatches == 1 ? 400f : 40f * (playerKicks % 3 - 1), 330f)) * (swipeFrame / 6f);
        }
        else
        {
            Input.SetMouseButton(0, false);
            swipeFrame = -1;
        }
    }

    static void LogResult()
    {
        resultLogged = true;
        var result = ServerConnection.Instance.CurrentEndGameStatus;
        Debug.Log("[Start] match ended: " + result.status + " " + (int)result.playerPoints + "-" + (int)result.opponentPoints + ", weather " + WeatherManager.Instance.CurrentWeather);
    }

    /// <summary>The career from the main page: each stage pressed on the map and played from its card (given up when its
    /// time is up without a star), back to the map from its reward page; the run is over after the third.</summary>
    static void PlayCareer(string page)
    {
        var root = UIRoot.Instance;
        var coins = PlayerData.Instance.userData.softCurrency;
        if (root.continuePlayPanel.activeInHierarchy)
        {
            Debug.Log("[Start] the stage's time is up without a star; pressing Give up");
            root.continuePlayPanel.GetComponent<UIContinuePlayPanel>().Signal_OnGiveUpRelease();
        }
        else if (page == "MainPage" && !playPressed)
        {
            playPressed = true;
            Debug.Log("[Start] coins " + coins + "; pressing Career");
            root.MainPage.PlayCareerClick();
        }
        else if (page == "Career3DPage" && backPressed)
        {
            tierPressed = resultLogged = backPressed = false;
            eventOver = ++careerStage == CareerSwipes.Length;
            Debug.Log("[Start] career map: coins " + coins + ", stars " + CareerManager.Instance.GetPlayerStars() + (eventOver ? "; the run is over" : ""));
        }
        else if (page == "Career3DPage" && !tierPressed && !root.careerTierPanel.activeSelf)
        {
            Debug.Log("[Start] career map: pressing stage " + (careerStage + 1));
            root.Career3DPage.Signal_OnStageRelease(careerStage + 1);
        }
        else if (page == "Career3DPage" && !tierPressed && CareerSnapsDownloadsManager.Get().GetIsRequestInCache("career_snaps_base"))
        {
            tierPressed = true;
            Debug.Log("[Start] stage card: fee " + root.careerTierPanel.GetComponent<UICareerTierPanel>().Stage.entryFee + "; pressing it");
            root.careerTierPanel.GetComponent<UICareerTierPanel>().tierItem.Signal_OnPressed();
        }
        else if (page == "RewardPage" && tierPressed && !resultLogged)
        {
            LogResult();
        }
        else if (page == "RewardPage" && !backPressed && (root.RewardPage.continueCareerButton.gameObject.activeSelf || root.RewardPage.btBackCareer.gameObject.activeSelf))
        {
            backPressed = true;
            Debug.Log("[Start] reward page: " + GameManager.Instance.CurrentCareerStageData.starsWon + " stars, coins " + coins + " (the bar shows " + Manager<CurrencyBarManager>.Get().CurrencyBar.tfSoftCurrency.text + "); pressing back");
            root.RewardPage.Signal_OnBackRelease();
        }
    }

    /// <summary>The shop from the main page's footer: its common bag bought at the price it shows until the wallet
    /// is short of it and the bag is refused.</summary>
    static void BuyBags(string page)
    {
        var shop = UIRoot.Instance.ShopScrollerPage;
        var bags = shop.shopScroller.GetArea("Bags");
        var coins = PlayerData.Instance.userData.softCurrency.Value;
        if (page == "OpenBagPage")
        {
            Debug.Log("[Start] open-bag page: coins " + coins + "; pressing back");
            UIRoot.Instance.OpenBagMenu.Signal_OnBackRelease();
        }
        else if (page == "MainPage" && !eventOver && !shop.gameObject.activeInHierarchy && UIRoot.Instance.MainPage.IsPageEnterAnimDone())
        {
            playPressed = true;
            Debug.Log("[Start] coins " + coins + "; pressing Shop");
            FooterManager.Instance.Footer.Signal_OnShopButtonRelease();
        }
        else if (playPressed && !eventOver && shop.gameObject.activeInHierarchy && bags != null && bags.GetComponentsInChildren<UIShopPurchaseItem>().Length > 0 && (coins != shopCoins || ++shopWait > 300))
        {
            var bag = bags.GetComponentsInChildren<UIShopPurchaseItem>()[0];
            eventOver = coins == shopCoins;
            Debug.Log("[Start] shop: " + bag.CurrentData.id + " shows " + bag.transform.Find("tfProductPrice").GetComponent<UnityEngine.UI.Text>().text + ", coins " + coins + (eventOver ? ", the last buy refused" : "; pressing it"));
            shopCoins = coins;
            shopWait = 0;
            if (!eventOver) bag.Signal_OnBuyRelease();
        }
    }

    /// <summary>The event badge can be tapped once it shows: it stays in its hidden state until the event's data are in.</summary>
    public static bool BadgeShows(UISpecialEventBadgeBase badge)
    {
        if (badge == null || !badge.gameObject.activeInHierarchy) return false;
        var state = badge.anim.GetCurrentAnimatorStateInfo(0);
        return state.IsName("showing") || state.IsName("shown");
    }

    static string EventProgress()
    {
        var progress = Manager<SpecialEventsManager>.Get().GetActiveEvent().currentProgress;
        return "event stage " + progress.currentStageId + ", " + progress.lifesRemaining + " lives";
    }

    static string Outcome(Soccer.Ball.BallPhysics ball)
    {
        return ball.isGoal ? "goal" : ball.gkCollided ? "saved" : ball.wallCollided ? "wall" : "out";
    }
}

