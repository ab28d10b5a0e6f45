using System;
using System.IO;
using System.Threading;
using StateManagement;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. It builds the objects the boot scene holds, runs the frame loop
/// for the number of frames given on the command line and prints the game's log.
///
///   Start.exe [frames] [--config-host http://127.0.0.1:8090] [--server 127.0.0.1:8443] [--play | --play-race | --play-event | --play-quit | --play-credits]
///
/// The configuration (and asset bundle) host defaults to the stand-in's http://127.0.0.1:8090; without it
/// running the bundled files are used. Once the configuration is ready the boot scene's preloader shows the
/// login page and logs in again a player who logged in before (at --server, or 127.0.0.1:0 where nothing
/// listens). --play presses the login page's Guest when no login is under way, then plays a free-kick match as a player would
/// (see DevicePlayer), goes from its reward page back to the main page, and ends the start soon after;
/// --play-race does the same through the main page's Play button, whose shooting race runs on its clock;
/// --play-event through the event badge, its enter popup and the event's progress page, back to which it returns;
/// --play-quit plays a second match ten seconds after the first one's reward page (pressing Retry on a network error
/// meanwhile) and quits it through pause; --play-credits opens the options' credits on the main page and presses back over them.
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
                case "--play-quit": play = true; DevicePlayer.Quit = true; break;
                case "--play-credits": play = true; DevicePlayer.Credits = true; break;
                default: frames = int.Parse(args[i]); break;
            }
        }

        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
            ?? Path.Combine(Path.GetTempPath(), "game-data");
        Directory.CreateDirectory(Application.persistentDataPath);

        BootScene.Build(configHost, server);
        UIManager.Instance.OnChangingPage += (sender, e) => Debug.Log("[Start] page " + e.OldPageName + " -> " + e.NewPageName);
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
            // Back on the main page after the match, a few seconds more show it, then the start ends.
            if (DevicePlayer.BackOnMainPage && --framesAfterMatch < 0)
            {
                frames = frame + 1;
                break;
            }
        }

        var configuration = ConfigurationManager.Instance;
        var user = PlayerData.Instance.userData;
        Debug.Log("Configuration: dataReady=" + configuration.dataReady + " version=" + configuration.GetUsedConfigurationVersion());
        Debug.Log("Server: connected=" + ServerConnection.Instance.IsConnected() + " state=" + ServerConnection.Instance.CurrentState);
        Debug.Log("Player: " + user.diplay_name + " level " + user.level + " coins " + user.softCurrency + " bucks " + user.hardCurrency);
        var panel = UIRoot.Instance.GetFrontPanel(true);
        Debug.Log("UI: page=" + UIManager.Instance.ActivePageName + " popup=" + (UIManager.Instance.FrontPopup != null ? UIManager.Instance.FrontPopup.name : "none") + " front panel=" + (panel != null ? panel.name : "none"));
        var bar = Manager<CurrencyBarManager>.Get().HasCurrencyBar ? Manager<CurrencyBarManager>.Get().CurrencyBar : null;
        if (bar != null) Debug.Log("Currency bar: coins " + bar.tfSoftCurrency.text + " bucks " + bar.tfHardCurrency.text + " shown=" + bar.gameObject.activeInHierarchy);
        var footer = FooterManager.Instance != null ? FooterManager.Instance.Footer : null;
        if (footer != null) Debug.Log("Footer: shown=" + footer.gameObject.activeInHierarchy);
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
    public static bool Race, Event, Quit, Credits;
    static bool guestPressed, playPressed, secondMatch, pausePressed, quitPressed, enterPressed, tierPressed, resultLogged, backPressed, chatSent, collectPressed, eventOver;
    static int chatWait = 300, eventMatches, creditsStep, retryWait, mainPageWait = 300;
    static int swipeFrame = -1;
    static Vector2 swipeStart;
    static bool playerBallFlying, opponentBallFlying, keeperTapped;
    static int playerKicks, opponentKicks, playerGoals, opponentGoals;

    public static bool BackOnMainPage { get { return Event ? eventOver : Credits ? creditsStep > 3 : backPressed && (!Quit || quitPressed) && UIManager.Instance.ActivePageName == "MainPage"; } }

    public static void Act()
    {
        var page = UIManager.Instance.ActivePageName;
        if (page == "LoginPage" && !guestPressed && !UIRoot.Instance.waitConnectionPanelGo.activeSelf)
        {
            guestPressed = true;
            Debug.Log("[Start] pressing Guest");
            UIRoot.Instance.GetComponentInChildren<UILoginPage>(true).Signal_OnGuestRelease();
        }
        else if (page == "MainPage" && !playPressed && Event)
        {
            if (!UIRoot.Instance.MainPage.spEventBadge.gameObject.activeInHierarchy) return;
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
            resultLogged = backPressed = chatSent = collectPressed = false;
            chatWait = 300;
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
            playerKicks = opponentKicks = playerGoals = opponentGoals = 0;
        }
        else if (page == "MainPage" && Credits)
        {
            OptionsCredits();
        }
        else if (page == "MainPage" && !playPressed)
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
        else if (page == "IngamePage" && secondMatch && !pausePressed && !UIRoot.Instance.IngamePage.IsCountdownActive())
        {
            pausePressed = true;
            Debug.Log("[Start] pressing pause, then Quit and its confirm");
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
        else if (page == "RewardPage" && resultLogged && !backPressed && Chat(UIRoot.Instance.RewardPage.chatMenu)
            && (Event ? !UIRoot.Instance.RewardPage.specialEventProgress.transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("disabled") : UIRoot.Instance.RewardPage.btBackStandard.gameObject.activeSelf))
        {
            backPressed = true;
            Debug.Log("[Start] reward page: coins " + PlayerData.Instance.userData.softCurrency + (Event ? ", " + EventProgress() : "") + "; pressing back");
            UIRoot.Instance.RewardPage.Signal_OnBackRelease();
        }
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
        // In the event's matches after the first, and with --play-quit, one tap in goal where the opponent's shot will cross the keeper's line.
        var shot = data.otherBallPhysics;
        if (keeperTapped && Input.GetMouseButton(0)) Input.SetMouseButton(0, false);
        else if (!opponentBallFlying) keeperTapped = false;
        else if (!keeperTapped && (Event && eventMatches > 1 || Quit) && data.goalkeeperInputs.inputsEnabled && shot.transform.position.z < 8f)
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
            Input.mousePosition = swipeStart + new Vector2(Event && eventMatches == 1 ? 400f : 40f * (playerKicks % 3 - 1), 330f) * (swipeFrame / 6f);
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
        Debug.Log("[Start] match ended: " + result.status + " " + (int)result.playerPoints + "-" + (int)result.opponentPoints);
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

