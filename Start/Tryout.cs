/*
 * Runs one scripted job by polling, on each Act call, an array of step predicates that Steps()
 * builds for Name. The field step points at the current predicate and advances only when that
 * predicate returns true. The field frames counts Act calls since the last advance and serves both
 * as the one-second wait and as every timeout. Before any step runs, Act gets past the login page
 * or the network error. Swipe, shotOver and Spun carry state between frames through static fields,
 * so only one job and one swipe run at a time.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>With --try NAME, acts as the player on the device would for one job once the main page shows (after Guest
/// on the login page, or with no server Practice offline on the network error), through the screens' own buttons,
/// logging each press and what shows: profile (a leaderboard row of another player), practice-quit (Practice, then
/// pause and Quit), shop-bag (the shop's first bag, opened and its cards turned), language (options, language, es),
/// language-close (options, language, Close), balls (the shop's deal card, then the hub's balls panel: the names shown),
/// event-close (the event badge, Close on its popup, then the main page's options), net-roof (Practice, a shot high at the
/// goal, often onto the net's roof, and one at the goal, each followed for 180 frames, then pause and Quit), spin (the welcome-back popup's Spin
/// when it shows, else the minigames button and the panel's spin and win; on the wheel Spin, again once it has stopped,
/// then Close; when the next free spin is due within a minute, once it comes due its notice's Spin or spin and win, Spin,
/// Close and spin and win again).</summary>
static class Tryout
{
    /// <summary>
    /// The job to run. When it is null or unknown, Steps() returns an empty array and Done is true
    /// at once.
    /// </summary>
    public static string Name;
    /// <summary>
    /// Limits Guest to one press per run, even if the login page stays up or shows again.
    /// </summary>
    static bool guestPressed;
    /// <summary>
    /// step indexes the array from Steps(). frames counts Act calls since the last step passed.
    /// storeRequests holds the store's request count just before a wheel Spin. swipeFrame is how
    /// far the current Swipe has got, and is 0 when no swipe is under way.
    /// </summary>
    static int step, frames, storeRequests, swipeFrame;
    static Vector2 swipeStart;
    /// <summary>
    /// Frame timing for the net-roof log. clock stays stopped until the first Swipe restarts it, so
    /// until then both values stay 0; after that, slowest is the longest gap in ms between Act
    /// calls since the last swipe.
    /// </summary>
    static long slowest, lastFrame;
    static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();

    /// <summary>
    /// These properties are read anew on each access, so every lambda sees the state of the frame
    /// it runs in.
    /// </summary>
    static UIMainPage Main { get { return UIRoot.Instance.MainPage; } }

    static string Page { get { return UIManager.Instance.ActivePageName; } }

    /// <summary>No job given, or its last step done: --play goes on from the main page then.</summary>
    public static bool Done { get { return Name == null || step >= Steps().Length; } }

    /// <summary>
    /// Returns the name of the front popup's GameObject, or "none"; steps compare it with names
    /// such as PausePopup.
    /// </summary>
    static string Popup { get { return UIManager.Instance.FrontPopup != null ? UIManager.Instance.FrontPopup.name : "none"; } }

    public static void Act()
    {
        var root = UIRoot.Instance;
        var error = root.networkErrorGo.GetComponent<UINetworkError>();
        // Guest is pressed only once waitConnectionPanelGo is hidden, and at most once per run.
        if (Page == "LoginPage" && !guestPressed && !root.waitConnectionPanelGo.activeSelf)
        {
            guestPressed = true;
            Press("pressing Guest", root.GetComponentInChildren<UILoginPage>(true).Signal_OnGuestRelease);
        }
        else if (error.gameObject.activeSelf && error.btPracticeOffline.gameObject.activeSelf)
        {
            Press("network error: pressing Practice offline", error.Signal_OnPracticeOfflineRelease);
        }
        // Worked example: Act calls 16 ms and 40 ms after a restart give gaps of 16 ms and 24 ms,
        // leaving slowest at 24. Before the first swipe, ElapsedMilliseconds stays 0, so slowest
        // stays 0.
        slowest = Math.Max(slowest, clock.ElapsedMilliseconds - lastFrame);
        lastFrame = clock.ElapsedMilliseconds;
        // A fresh array is built on every call, so components are looked up each frame, while the
        // array's length for a given Name never changes.
        var steps = Steps();
        // Each step waits a second after the last, as a player looks before pressing.
        if (++frames > 60 && step < steps.Length && steps[step]())
        {
            // frames is incremented before the check and only reset here, so every frames-based
            // timeout counts from the previous step's pass, including its 60-frame wait.
            step++;
            frames = 0;
        }
    }

    /// <summary>
    /// Each entry is polled once per Act call after the wait, until it returns true. Press and Log
    /// always return true, so a step written as cond &amp;&amp; Press(...) presses exactly once, on
    /// the first frame cond holds.
    /// </summary>
    static Func<bool>[] Steps()
    {
        var root = UIRoot.Instance;
        // Requires the main page, no popup and enabled inputs; every job's first press waits for
        // this.
        Func<bool> onMainPage = () => Page == "MainPage" && Popup == "none" && UIRoot.InputsEnabled;
        switch (Name)
        {
            case "profile":
                var panel = root.userDataPanel.GetComponent<UIUserDataPanel>();
                // Step 2 needs more than one shown entry so that OtherRow() can find a row that is
                // not the player's own; OtherRow() searches anew on each of its three calls. Step
                // 3 logs once the header has Data, or after 720 frames (about twelve seconds at 60
                // per second), with whatever the fields show by then.
                return new Func<bool>[]
                {
                    () => onMainPage() && Press("pressing the leaderboards", Main.userPanel.Signal_OnLeaderboardsClick),
                    () => root.leaderboardPopup.ShownEntries > 1 && Press("leaderboard shows " + root.leaderboardPopup.ShownEntries + " players; pressing another's row (winnings " + (OtherRow().tripleLinesGroup.activeSelf ? OtherRow().tfTotalWinningTripleLine : OtherRow().tfTotalWinning).text + ")", OtherRow().Signal_OnClickRelease),
                    () => (panel.userDataHeader.Data != null || frames > 720) && Log("profile: name '" + panel.userDataHeader.tfName.text + "' level '" + panel.userDataHeader.tfLevel.text + "' games played '" + panel.userDataContent.tfGamesPlayed.text + "' won '" + panel.userDataContent.tfGamesWon.text + "' winnings '" + panel.userDataContent.tfTotalWinnings.text + "'"),
                };
            case "practice-quit":
                var data = Manager<Soccer.GameplayManager>.Get().GetStateData();
                var pause = root.GetComponentInChildren<UIPausePopup>(true);
                // In step 4, && binds before ||: the step passes silently once the page is no
                // longer IngamePage, and logs only if 600 frames go by while the page is still
                // IngamePage. Step 5 logs page, popup and IsGameStarted in either case.
                return new Func<bool>[]
                {
                    () => onMainPage() && Press("pressing Practice", Main.startPageMenu.Signal_OnPracticeRelease),
                    () => Page == "IngamePage" && data.playerInputs.inputsEnabled && Press("practice under way; pressing pause", root.GetComponentInChildren<UIIngamePage>(true).Signal_BtPauseRelease),
                    () => Popup == "PausePopup" && Press("pause popup: pressing Quit", pause.Signal_BtQuitRelease),
                    () => Page != "IngamePage" || frames > 600 && Log("quit leaves the player on " + Page),
                    () => Log("after quit: page " + Page + ", popup " + Popup + ", gameplay started " + Manager<Soccer.GameplayManager>.Get().IsGameStarted()),
                };
            case "shop-bag":
                var bag = root.OpenBagMenu;
                // Step 3 either taps the bag once OpenBagPage shows, or after 600 frames logs the
                // state and passes; in both cases step 4 then waits for isBagCardsReady(). Step 4
                // calls TapCards in a loop within that one frame until isBagCardOpen() is true.
                return new Func<bool>[]
                {
                    () => onMainPage() && Press("coins " + PlayerData.Instance.userData.softCurrency + "; pressing the footer's shop", FooterManager.Instance.Footer.Signal_OnShopButtonRelease),
                    () => root.ShopScrollerPage.shopScroller.IsBuilt && Press("shop: pressing Buy on " + ShopBag().CurrentData.id, ShopBag().Signal_OnBuyRelease),
                    () => Page == "OpenBagPage" && Press("open-bag page; tapping the bag", bag.OpenBag) || frames > 600 && Log("after the buy: page " + Page + ", popup " + Popup + ", coins " + PlayerData.Instance.userData.softCurrency),
                    () => bag.isBagCardsReady() && Press("the bag's cards: " + string.Join(", ", bag.Items.Select(c => c.id + " x" + c.quantity)) + "; tapping them", () => { while (!bag.isBagCardOpen()) bag.TapCards(); }),
                    () => Log("cards turned " + bag.ShownCards + ", back shown " + bag.backButton.gameObject.activeSelf + ", coins " + PlayerData.Instance.userData.softCurrency),
                };
            case "language":
                var languages = root.languagePanel.GetComponent<UILanguagePanel>();
                // Labels are logged before and after so the change shows. Single throws unless
                // exactly one item has langId es. The item's click and Confirm run in the same
                // frame, and step 4 waits for the panel to hide.
                return new Func<bool>[]
                {
                    () => onMainPage() && Press("labels: " + Labels() + "; pressing options", Main.Signal_OnOptionsRelease),
                    () => Popup == "OptionsPopup" && Press("options popup: pressing Language", UIManager.Instance.FrontPopup.GetComponent<UIOptionsPopup>().Signal_OnLanguageRelease),
                    () => root.languagePanel.activeSelf && Press("language panel: choosing es and Confirm", () => { languages.languageItems.Single(i => i.langId == "es").Signal_OnClick(); languages.Signal_OnConfirmRelease(); }),
                    () => !root.languagePanel.activeSelf && Log("language " + LocalizationManager.Instance.CurrentLangId + "; labels: " + Labels()),
                };
            case "language-close":
                // Follows the same route as language, but presses Close instead of choosing, then
                // logs the state once the panel hides.
                return new Func<bool>[]
                {
                    () => onMainPage() && Press("pressing options", Main.Signal_OnOptionsRelease),
                    () => Popup == "OptionsPopup" && Press("options popup: pressing Language", UIManager.Instance.FrontPopup.GetComponent<UIOptionsPopup>().Signal_OnLanguageRelease),
                    () => root.languagePanel.activeSelf && Press("language panel: pressing Close", root.languagePanel.GetComponent<UILanguagePanel>().Signal_OnCloseRelease),
                    () => !root.languagePanel.activeSelf && Log("language panel closed: page " + Page + ", popup " + Popup),
                };
            case "balls":
                // cards is the balls scroller's Items as of this Steps() call. Step 4 logs the
                // names of its active cards once any card is active.
                var cards = root.ballsPanel.GetComponent<UIBallsPanel>().newScroller.Items;
                // Step 2 waits for a built shop with an active UIShopBallItem, since
                // GetComponentInChildren skips inactive objects, then logs that item's name and
                // presses customize.
                return new Func<bool>[]
                {
                    () => onMainPage() && Press("pressing the footer's shop", FooterManager.Instance.Footer.Signal_OnShopButtonRelease),
                    () => root.ShopScrollerPage.shopScroller.IsBuilt && root.ShopScrollerPage.GetComponentInChildren<UIShopBallItem>() != null && Press("shop: the deal's card shows '" + root.ShopScrollerPage.GetComponentInChildren<UIShopBallItem>().tfName.text + "'; pressing the footer's customize", FooterManager.Instance.Footer.Signal_OnCustomizeButtonRelease),
                    () => Page == "HubPage" && Popup == "none" && Press("hub: pressing Balls", root.HubPage.Signal_OnBallsRelease),
                    () => cards.Any(c => c.gameObject.activeSelf) && Log("balls panel: " + string.Join(", ", cards.Where(c => c.gameObject.activeSelf).Select(c => "'" + c.tfName.text + "'"))),
                };
            case "event-close":
                // The job stays on step 1 for as long as the event badge does not show. Step 3
                // logs InputsEnabled right after the popup closes, and step 4 logs whichever popup
                // options opened.
                return new Func<bool>[]
                {
                    () => onMainPage() && DevicePlayer.BadgeShows(Main.spEventBadge) && Press("pressing the event badge", Main.spEventBadge.Signal_OnEventTap),
                    () => Popup == "SpecialEventEnterPopup" && Press("enter popup: pressing Close", UIManager.Instance.FrontPopup.GetComponent<UISpecialEventEnterPopup>().Signal_OnCloseRelease),
                    () => Popup == "none" && Press("popup closed, inputs enabled " + UIRoot.InputsEnabled + "; pressing options", Main.Signal_OnOptionsRelease),
                    () => Log("after options: popup " + Popup),
                };
            case "net-roof":
                var match = Manager<Soccer.GameplayManager>.Get().GetStateData();
                // Passes on the 180th Act call after the swipe's release: frames was reset then,
                // and after the 60-frame wait calls 61 to 179 return false. clock restarted at
                // release, so the logged ms is the time those frames took.
                Func<bool> shotOver = () => frames >= 180 && Log("180 frames after the swipe in " + clock.ElapsedMilliseconds + " ms (the slowest " + slowest + " ms); ball at " + match.ballPhysics.GetPosition() + ", last hit " + match.ballPhysics.lastHit.colliderType + ", goal " + match.ballPhysics.isGoal + ", out " + match.ballPhysics.isOut);
                // The second swipe (540 pixels up, against 620) waits for inputs to be enabled
                // again. After the second shotOver, pause is pressed without any condition.
                return new Func<bool>[]
                {
                    () => onMainPage() && Press("pressing Practice", Main.startPageMenu.Signal_OnPracticeRelease),
                    () => Page == "IngamePage" && match.playerInputs.inputsEnabled && Swipe(match, new Vector2(0f, 620f), "swiping high at the goal"),
                    shotOver,
                    () => match.playerInputs.inputsEnabled && Swipe(match, new Vector2(0f, 540f), "swiping at the goal"),
                    shotOver,
                    () => Press("pressing pause", root.GetComponentInChildren<UIIngamePage>(true).Signal_BtPauseRelease),
                    () => Popup == "PausePopup" && Press("pause popup: pressing Quit", root.GetComponentInChildren<UIPausePopup>(true).Signal_BtQuitRelease),
                    () => Page != "IngamePage" && Log("quit: page " + Page + ", gameplay started " + Manager<Soccer.GameplayManager>.Get().IsGameStarted()),
                };
            case "spin":
                var wheel = root.wheelPanel.GetComponent<UIWheelPanel>();
                var info = root.infoWheelPanel.GetComponent<UIInfoWheelPanel>();
                var minigames = root.minigamesPanel.GetComponent<UIMinigamesPanel>();
                // Once the wheel has stopped, gives up waiting for a Prize 300 frames after the
                // previous step.
                Func<bool> stopped = () => !wheel.IsSpinning && (wheel.Prize != null || frames > 300);
                // Records the store's request count before pressing Spin, so that Spun can tell
                // requests made by this spin from older ones.
                Func<string, bool> spin = what => { storeRequests = SoccerInApps.Instance.Store.Requests.Count; return Press(what, wheel.Signal_OnSpinRelease); };
                Func<bool> close = () => Press(Wheel(wheel) + "; pressing Close", wheel.Signal_OnCloseRelease);
                // Passes only while the minigames panel shows; it is used both as a fallback
                // inside other steps and as a step of its own.
                Func<bool> spinAndWin = () => root.minigamesPanel.activeSelf
                    && Press("minigames panel: '" + minigames.tfSpinAndWinDescr.text.Replace("\n", " / ") + "'; pressing its spin and win", minigames.Signal_OnSpinAndWinRelease);
                // Step 10 holds while a free spin is due within a minute: a TimeToNextFreeSpin()
                // of 45 keeps it false until FreeSpinAvailable turns true, while 300 passes at
                // once. Steps 2 and 11 press the popup's Spin when infoWheelPanel shows; otherwise
                // step 2 presses the minigames button and step 11 calls spinAndWin.
                return new Func<bool>[]
                {
                    () => onMainPage() && Log("main page: " + Wallet() + ", spins owned " + PlayerData.Instance.GetDailySpinLeft() + ", free spin " + GameManager.FreeSpinAvailable),
                    () => root.infoWheelPanel.activeSelf ? Press("welcome-back popup '" + info.tfDescr.text + "' (free spin " + info.FreeSpin + "): pressing its Spin", info.Signal_OnSpinRelease)
                        : Press("pressing the minigames button", Main.startPageMenu.Signal_OnMinigamesRelease),
                    () => root.wheelPanel.activeSelf ? Log("the wheel shows") : spinAndWin(),
                    () => root.wheelPanel.activeSelf && spin(Wheel(wheel) + "; " + Wallet() + "; pressing Spin"),
                    () => stopped() && Log(Spun(wheel)),
                    () => spin(Wheel(wheel) + "; pressing Spin again"),
                    () => stopped() && Log(Spun(wheel)),
                    close,
                    () => Log("wheel shown " + root.wheelPanel.activeSelf + "; minigames panel: '" + minigames.tfSpinAndWinDescr.text.Replace("\n", " / ") + "'"),
                    () => (GameManager.FreeSpinAvailable || GameManager.Instance.TimeToNextFreeSpin() > 60f)
                        && Log("waited for the free spin due in the session: free spin " + GameManager.FreeSpinAvailable + ", notice shown " + root.infoWheelPanel.activeSelf),
                    () => root.infoWheelPanel.activeSelf ? Press("notice '" + info.tfDescr.text + "' over the minigames panel '" + minigames.tfSpinAndWinDescr.text.Replace("\n", " / ") + "': pressing its Spin", info.Signal_OnSpinRelease)
                        : spinAndWin(),
                    () => root.wheelPanel.activeSelf && spin(Wheel(wheel) + "; " + Wallet() + "; pressing Spin"),
                    () => stopped() && Log(Spun(wheel)),
                    close,
                    spinAndWin,
                    () => Log(Wheel(wheel)),
                };
        }
        // Reached for a null or unknown Name; the empty array makes Done true.
        return new Func<bool>[0];
    }

    /// <summary>Swipes with the mouse from the ball up the screen by the given pixels over six frames, a frame a call.</summary>
    static bool Swipe(Soccer.GameplayManager.StateData match, Vector2 by, string what)
    {
        // The start point is fixed on the first call by projecting the ball's world position
        // through cam, so later camera moves do not bend the path.
        if (swipeFrame == 0)
        {
            Log(what);
            swipeStart = match.cameraManager.cam.WorldToScreenPoint(match.ballPhysics.transform.position);
            Input.SetMouseButton(0, true);
        }
        // Worked example with by (0, 620): swipeFrame 0 to 6 moves the mouse 0, 103.3, 206.7, 310,
        // 413.3, 516.7 and 620 pixels up. Call 7 repeats 620, because Min caps the factor at 6,
        // and then the button is released.
        Input.mousePosition = swipeStart + by * (Mathf.Min(swipeFrame, 6) / 6f);
        // Returns false on the first seven calls, which keeps the step current. swipeFrame
        // persists across frames, so if the step's condition fails mid-swipe, the next call
        // resumes where it stopped, with the button still down.
        if (++swipeFrame <= 7)
            return false;
        Input.SetMouseButton(0, false);
        swipeFrame = 0;
        // Timing for shotOver starts at release: clock restarts, and slowest and lastFrame return
        // to 0, so the first gap counted is measured from here.
        clock.Restart();
        slowest = lastFrame = 0;
        return true;
    }

    static string Wallet()
    {
        return "coins " + PlayerData.Instance.userData.softCurrency + ", cash " + PlayerData.Instance.userData.hardCurrency;
    }

    static string Wheel(UIWheelPanel wheel)
    {
        return "wheel: " + (wheel.IsFreeWheel ? "free" : "gold") + " [" + string.Join(", ", wheel.sections.Select(s => s.text)) + "], button '" + wheel.tfSpin.text + "'";
    }

    static string Spun(UIWheelPanel wheel)
    {
        // Skip(storeRequests) keeps only the requests added since the latest spin; LastOrDefault
        // gives null when there are none.
        var purchase = SoccerInApps.Instance.Store.Requests.Skip(storeRequests).LastOrDefault();
        // With no new request and a non-null Prize, reports the prize and the section text at
        // wheel.Section. In every other case, including a new request alongside a Prize, reports
        // that request, or nothing.
        return purchase == null && wheel.Prize != null ? "the wheel stopped on " + wheel.Prize.amount + " " + wheel.Prize.type + ": '" + wheel.tfPrize.text.Replace("\n", " ") + "', the section under the pointer reads '" + wheel.sections[wheel.Section].text + "'; " + Wallet()
            : "no prize; store asked for " + (purchase != null ? purchase.fullProductId + " (" + purchase.result + ", paid " + purchase.validationIsSuccessful + ")" : "nothing") + "; " + Wallet();
    }

    static UILeaderboardItem OtherRow()
    {
        // First throws InvalidOperationException when every row is the player's own.
        return UIRoot.Instance.leaderboardPopup.itemsContainer.GetComponentsInChildren<UILeaderboardItem>().First(r => r.leaderboardEntry.user_id != PlayerData.Instance.userData.id);
    }

    static UIShopPurchaseItem ShopBag()
    {
        // Indexing with [0] throws when the Bags area holds no UIShopPurchaseItem.
        return UIRoot.Instance.ShopScrollerPage.shopScroller.GetArea("Bags").GetComponentsInChildren<UIShopPurchaseItem>()[0];
    }

    static string Labels()
    {
        // Transform.Find gives null when there is no tfValue child, and the GetComponent call on
        // that null then throws.
        return "connect '" + Main.tfConnectBtnLabel.text + "', promo '" + Main.tfPromoBtnLabel.text + "', footer shop '" + FooterManager.Instance.Footer.BtnShop.transform.Find("tfValue").GetComponent<UnityEngine.UI.Text>().text + "'";
    }

    static bool Press(string what, Action button)
    {
        // Logs before pressing, so the log shows the intended press even if the button throws.
        Log(what);
        button();
        return true;
    }

    static bool Log(string what)
    {
        // The [Start] prefix marks these lines in the Unity log.
        Debug.Log("[Start] " + what);
        return true;
    }
}
