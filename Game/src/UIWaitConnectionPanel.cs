/*
 * Shows connection progress while the client logs in and loads player data, then hands off to the
 * main page. OnShow picks a title from the static connectionSituation, resets the app state to
 * ConnectingToServer and ends any running challenge. Server callbacks then rewrite the title for
 * connection, pack download, disconnect and login-failure events. Once player data arrives,
 * OnPlayerDataReceived starts the TryToGoToMainPage coroutine. It waits in turn for config upload,
 * the GDPR response, mandatory asset bundles, targets, tutorial loading and GPU preloading, then
 * removes the panel and navigates. Failure paths call CloseDelayed instead, which removes the
 * panel after a delay and can open a page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIWaitConnectionPanel : MonoBehaviour {

    public Text tfWaitConnectionTitle;
    public GameObject loadingIcon;

    /// <summary>
    /// When true, OnFacebookLoginError returns to LoginPage; when false, it returns to MainPage.
    /// </summary>
    public bool comingFromLogin = false;

    /// <summary>
    /// Static, so every instance shares one value; OnShow, OnHide and CloseDelayed all read it to
    /// choose their behavior.
    /// </summary>
    public static LoginManager.ConnectionSituation connectionSituation = LoginManager.ConnectionSituation.None;

    string connectingTxt;
    string connectingToGoogleTxt;
    string connectingToFacebookTxt;
    string connectToFacebookFailedTxt;
    string loadPlayerDataTxt;
    string disconnectedTxt;
    private string updateAssetBundlesTxt;
    string loadingTxt;

    /// <summary>
    /// Holds the title shown before a pack download began; null means no download is in progress,
    /// so a second OnBeginPacksDownload before the matching end keeps the first saved title.
    /// </summary>
    private string prevWaitTxt = null;
    public UIBar progressBar;

    /// <summary>
    /// Makes the GPU preload in TryToGoToMainPage run at most once per instance, even if the panel
    /// is shown again.
    /// </summary>
    private bool preloadObjectsDone = false;

    //Lazy
    private UIManager uiManager;

    /// <summary>
    /// Makes PageInitialize run once, on the first OnShow.
    /// </summary>
    private bool pageInitialized = false;

    void PageInitialize()
    {
        uiManager = Manager<UIManager>.Get();

        // On the first OnShow this reset runs just before the title switch, so that first showing
        // takes the None case and leaves the title empty.
        connectionSituation = LoginManager.ConnectionSituation.None;
        pageInitialized = true;
    }

	void Update()
    {
        if (loadingIcon.activeInHierarchy)
        {
            // Turns the shared spinner angle at 360/2.4 = 150 degrees per second, one turn every
            // 2.4 seconds; at 60 fps each frame adds about 2.5 degrees. The angle lives on UIRoot,
            // so every panel using it spins in step.
            UIRoot.loadingRotZ += (TimeManager.Instance.MasterSource.DeltaTime * (360 / 2.4f)) % 360;
            loadingIcon.transform.eulerAngles = new Vector3(0, 0, -UIRoot.loadingRotZ);
        }
    }

    public void OnShow()
    {
        if (!pageInitialized)
        {
            PageInitialize();
        }

        // Stays false until TryToGoToMainPage reaches the main page and sets it back to true.
        WclManager.MainPageLoaded = false;

        // The texts are re-read on every show, so they follow the current language.
        connectingTxt = LocalizationManager.Instance.GetLocaleString("waiting_connecting");
        connectingToGoogleTxt = LocalizationManager.Instance.GetLocaleString("waiting_connecting_google");
        connectingToFacebookTxt = LocalizationManager.Instance.GetLocaleString("waiting_connecting_facebook");
        connectToFacebookFailedTxt = LocalizationManager.Instance.GetLocaleString("waiting_connecting_facebook_failed");
        loadPlayerDataTxt = LocalizationManager.Instance.GetLocaleString("waiting_loading_player_data");
        disconnectedTxt = LocalizationManager.Instance.GetLocaleString("waiting_disconnected_from_server");
        updateAssetBundlesTxt = LocalizationManager.Instance.GetLocaleString("menu_updating");
        loadingTxt = LocalizationManager.Instance.GetLocaleString("menu_loading").Capitalize();
        // Situations not listed here leave the title text as it was.
        switch (connectionSituation)
        {
            case LoginManager.ConnectionSituation.Guest:
                tfWaitConnectionTitle.text = connectingTxt;
                break;

            case LoginManager.ConnectionSituation.Facebook:
            case LoginManager.ConnectionSituation.FacebookPrize:
            case LoginManager.ConnectionSituation.FacebookFromOptions:
            case LoginManager.ConnectionSituation.FacebookFromShare:
                uiManager.ClearPopups(); //used for clearing popup after upload packs
                tfWaitConnectionTitle.text = connectingToFacebookTxt;
                break;

            case LoginManager.ConnectionSituation.Google:
                tfWaitConnectionTitle.text = connectingToGoogleTxt;
                break;

            case LoginManager.ConnectionSituation.None:
                tfWaitConnectionTitle.text = string.Empty;
                break;
        }

        Manager<StateManagement.AppStateManager>.Get().RemoveOverridingState();
		Manager<StateManagement.AppStateManager>.Get().ClearParenthesis().ChangeState(StateManagement.State.ConnectingToServer);
        UIRoot.Instance.ActivateAlphaBG(false);
        loadingIcon.SetActive(true);
        FakeServer.Instance.ActivateBot(false);

        UIFader.Instance.Reset();

        // Any lucky-shot or box-takedown challenge still running is closed before connecting.
        if (Manager<LuckyShotManager>.Get().ChallengeOnGoing)
            Manager<LuckyShotManager>.Get().QuitLuckyShot();

        if (Manager<BoxTakedownChallengeManager>.Get().ChallengeOngoing())
            Manager<BoxTakedownChallengeManager>.Get().EndChallenge();
    }

    /// <summary>
    /// Paired with OnEndPacksDownload: the title is swapped for an updating message here and
    /// restored when the download ends.
    /// </summary>
    public void OnBeginPacksDownload()
    {
        if (prevWaitTxt == null)
        {
            prevWaitTxt = tfWaitConnectionTitle.text;
            tfWaitConnectionTitle.text = LocalizationManager.Instance.GetLocaleString("menu_updating") + " ...";
        }
    }

    public void OnEndPacksDownload()
    {
        // Only an end that follows a begin restores the title; an unmatched end is ignored.
        if (prevWaitTxt != null)
        {
            tfWaitConnectionTitle.text = prevWaitTxt;
            prevWaitTxt = null;
        }
    }

    /// <summary>
    /// For FacebookFromShare, the title text serves as the outcome flag. Unless
    /// OnFacebookLoginError put the failure text there, hiding the panel goes straight to MainPage
    /// and removes all panels.
    /// </summary>
    public void OnHide()
    {
        if (connectionSituation == LoginManager.ConnectionSituation.FacebookFromShare && tfWaitConnectionTitle.text != connectToFacebookFailedTxt)
        {
            uiManager.GoToPage("MainPage");
            GameManager.Instance.OnChangingToPage("MainPage");
            UIRoot.Instance.RemoveAllPanels();
        }
    }

    public void OnConnectionToServerDone()
    {
        // The title switches to the player-data loading text.
        tfWaitConnectionTitle.text = loadPlayerDataTxt;

        if (SoccerRateIt.Instance != null)
            SoccerRateIt.Instance.OnConnectedToServer();
    }

    public void OnClientDisconnectReceived(soccer.disconnect.reason_enum reason)
    {        
        // The spinner stops whatever the reason. new_software_available opens the upgrade panel
        // with the configured cash reward, and new_software_available_from_store only clears the
        // title. Any other reason shows the disconnected text with the enum name on a second line,
        // then closes the panel after the default two seconds without changing page.
        loadingIcon.SetActive(false);

        if(reason==soccer.disconnect.reason_enum.new_software_available)
        {
            UIRoot.Instance.ShowUpgradeGamePanel(false, LocalizationManager.Instance.GetLocaleString("upgrade_title"), LocalizationManager.Instance.GetLocaleString("upgrade_prize_descr"), LocalizationManager.Instance.GetLocaleString("upgrade_footer"), ConfigurationManager.Instance.GetUpgradeCashReward());
            tfWaitConnectionTitle.text = string.Empty;
        }
        else if (reason == soccer.disconnect.reason_enum.new_software_available_from_store)
        {
            tfWaitConnectionTitle.text = string.Empty;
        }
        else
        {
            tfWaitConnectionTitle.text = disconnectedTxt + "\n" + reason;
            // StartCoroutine fails on an inactive GameObject, so the delayed close is only started
            // while the panel is in the hierarchy.
            if(gameObject.activeInHierarchy)
                StartCoroutine(CloseDelayed());
        }
    }


    public void OnFacebookLoginError()
    {
        // This failure text is also what OnHide compares against.
        tfWaitConnectionTitle.text = connectToFacebookFailedTxt;
        // Enum.IsDefined is checked before parsing, so a missing or unknown stored realm skips the
        // cleanup instead of throwing from Enum.Parse. Only a Guest realm has its stored token and
        // realm keys deleted.
        if (System.Enum.IsDefined(typeof(soccer.create_session.realm_enum), PlayerPrefs.GetString(ServerConnection.realmID, string.Empty)))
        {
            var realm = (soccer.create_session.realm_enum)System.Enum.Parse(typeof(soccer.create_session.realm_enum), PlayerPrefs.GetString(ServerConnection.realmID, string.Empty));
            if (realm == soccer.create_session.realm_enum.Guest)
            {
                PlayerPrefs.DeleteKey(ServerConnection.tokenFBID);
                PlayerPrefs.DeleteKey(ServerConnection.realmID);
            }
        }

        // In MainPage this UI is rised at runtime so must be removed on main for avoiding
        // errors.
        if (!comingFromLogin)
        {
            StartCoroutine(CloseDelayed(1, "MainPage"));
        }
        else
        {
            StartCoroutine(CloseDelayed(1, "LoginPage"));
        }
    }

    void OnPlayerDataReceived()
    {
        // The player-state timeout check stops here unless timeouts are disabled, because the data
        // it waits for has arrived.
        if (!ServerConnection.disableServerConnectionTimeout)
        {
            ServerConnection.Instance.StopPlayerStateCheck();
        }

        // The condition reduces to: any situation except FacebookFromShare, or FacebookFromShare
        // with a logged-in session.
        if (connectionSituation != LoginManager.ConnectionSituation.FacebookFromShare || (connectionSituation == LoginManager.ConnectionSituation.FacebookFromShare && SoccerFacebook.Instance.IsLoggedIn))
        {
            // While a retried upgrade or a guest update is in progress, the coroutine is not
            // started from here.
            bool mustUpdateAssetBundles = ServerConnection.retryUpgrade || ServerConnection.Instance.isUpdatingGuest;
            if (!mustUpdateAssetBundles)
            {
                StartCoroutine(TryToGoToMainPage());
            }
        }
    }

    /// <summary>
    /// Each loop below yields until its condition clears, so the order of the steps is the order
    /// the game waits in.
    /// </summary>
    IEnumerator TryToGoToMainPage()
    {
        // The state change is skipped only at the very start of the hard tutorial, state 0 and
        // step -1; that case is handled further down.
        if (!Manager<TutorialManager>.Get().IsInHardTutorial() || !Manager<TutorialManager>.Get().IsInState(0) || !Manager<TutorialManager>.Get().IsInStep(-1))
        {
            Manager<StateManagement.AppStateManager>.Get().ChangeState(StateManagement.State.ConnectingToServer, "TryToGoToMainPage");
        }

        // The progress bar is kept hidden while config is uploading, polled at each end of frame.
        while (ConfigurationManager.IsUploadingConfig)
        {
            if(progressBar.gameObject.activeSelf)
                progressBar.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
        }

        while (SoccerGDPR.Instance.IsWaitingForResponse)
        {
            yield return null;
        }

        // Bundles are resumed and one frame passes before the first mandatory check. The check
        // then polls the customization downloads manager every frame and updates the title and bar
        // as it goes.
        AssetBundleDownloadsManager.ResumeAssetBundles();
        yield return new WaitForEndOfFrame();
        while (!CheckAssetBundleMandatoryState(CustomizationDownloadsManager.Get()))
        {
            yield return new WaitForEndOfFrame();
        }

        // Wait until all the target are ready
        yield return new WaitUntil(() => Manager<Soccer.Targets.TargetsManager>.Get().AllTargetsAreInitialized);

        // At the hard tutorial's start, the tutorial is stepped and its loading percentage drives
        // the bar. The do-while writes the bar at least once, even if loading has already
        // finished.
        if (Manager<TutorialManager>.Get().IsInHardTutorial() && Manager<TutorialManager>.Get().IsInState(0) && Manager<TutorialManager>.Get().IsInStep(-1))
        {
            Manager<TutorialManager>.Get().Step();
            Manager<StateManagement.AppStateManager>.Get().ChangeState(StateManagement.State.ConnectingToServer, "LoadingTutorial");

            tfWaitConnectionTitle.text = loadingTxt + "...";

            if (!progressBar.gameObject.activeSelf)
                progressBar.gameObject.SetActive(true);

            progressBar.SetValue(Value:0, Max:1);

            do
            {
                progressBar.SetValue(Value: ShootingRaceTutorial.loadingPerc, Max: 1);
                yield return new WaitForEndOfFrame();
            } while (ShootingRaceTutorial.loading);
        }

        // Any bar left visible by the tutorial or the bundle check is hidden before preloading.
        if(progressBar.gameObject.activeSelf)
            progressBar.gameObject.SetActive(false);

        // GPU PRE-LOADER STEP ///////////////////////
        if (!preloadObjectsDone)
        {
            IEnumerator process = Manager<AssetsGPUPreloader>.Get().PreloadObjects();
            // Yielding the IEnumerator runs the preload as a nested coroutine, so the next line
            // waits for it to finish.
            yield return process;
            preloadObjectsDone = true;
        }

        UIRoot.Instance.RemoveWaitConnectionPanel();

        // When the reconnection is meant to keep the shop or spin-and-win open, only the exception
        // flag is cleared and no page change happens.
        if (ServerConnection.Instance.keepReconnectionOnShop || ServerConnection.Instance.keepReconnectionOnSpinAndWin)
        {
            ServerConnection.Instance.exceptionCatched = false;
        }
        else
        {
            UIManager.Instance.PopPopup(); //Ensured Error Popup from the reconnection removal
            ServerConnection.initPlayerDataArrived = true;
            // Navigation happens only if session state has also arrived; the hard tutorial at
            // state 0, step 0 stays where it is.
            if (ServerConnection.initSessionStateArrived)
            {
                if (!Manager<TutorialManager>.Get().IsInHardTutorial() || !Manager<TutorialManager>.Get().IsInState(0) || !Manager<TutorialManager>.Get().IsInStep(0))
                {
                    GameManager.Instance.OnChangingToPage("MainPage");
                    uiManager.GoToPage("MainPage");
                    WclManager.MainPageLoaded = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns true when no manager is in MandatoryActivity without having timed out, so a
    /// timed-out manager counts as done. Otherwise it averages the active managers' mandatory
    /// percentages, treated as 0..1 fractions: two managers at 0.4 and 0.6 give 1.0 / 2 = 0.5,
    /// shown as "50%" with the bar at half. A zero sum clears the title and hides the bar.
    /// </summary>
    bool CheckAssetBundleMandatoryState(params AssetBundleDownloadsManager[] allManagersToWaitFor)
    {
        bool mandatoriesDone = true;
        float percentage = 0f;
        int activeMandatories = 0;
        for (int i = 0; i < allManagersToWaitFor.Length; i++)
        {
            if (allManagersToWaitFor[i].GetState() == AssetBundleDownloadsManager.DownloadManagerState.MandatoryActivity && !allManagersToWaitFor[i].HasTimeouted())
            {
                mandatoriesDone = false;
                activeMandatories++;
                percentage += allManagersToWaitFor[i].GetMandatoryPercentage();
            }
        }

        if (!mandatoriesDone)
        {
            if (percentage > 0)
            {
                // ToString("0") rounds to a whole number, so an average of 0.456 shows as "46%".
                tfWaitConnectionTitle.text = updateAssetBundlesTxt + " " + (((percentage/(float)activeMandatories)) * 100f).ToString("0") + "%";
                if (!progressBar.gameObject.activeSelf)
                    progressBar.gameObject.SetActive(true);
                progressBar.SetValue(Value:percentage/(float)activeMandatories, Max:1);
            }
            else
            {
                tfWaitConnectionTitle.text = string.Empty;
                if(progressBar.gameObject.activeSelf)
                    progressBar.gameObject.SetActive(false);
            }
        }

        return mandatoriesDone;
    }

    public void OnConnectionFailed()
    {
        // Skipped if a network error is already on screen or practice gameplay is running;
        // otherwise shows the server-problem error and returns to LoginPage.
        if(!UIRoot.Instance.networkErrorGo.activeInHierarchy && !GameManager.Instance.IsInPracticeGameplay)
        {
            UIRoot.Instance.ShowNetworkError(UINetworkError.NetworkErrorTypes.SERVER_PROBLEMS);
            uiManager.GoToPage("LoginPage");
            GameManager.Instance.OnChangingToPage("LoginPage");
        }
    }

    /// <summary>
    /// Waits delay seconds, two by default, then removes this panel and re-enables input. A page
    /// opens only when one is given, with OptionsPopup pushed on top for FacebookFromOptions.
    /// </summary>
    IEnumerator CloseDelayed(float delay = 2f, string page = null)
    {
        yield return new WaitForSeconds(delay);
        UIRoot.Instance.RemoveWaitConnectionPanel();
        UIRoot.InputsEnabled = true;

        if (!string.IsNullOrEmpty(page))
        {
            uiManager.GoToPage(page);
            
            if (connectionSituation == LoginManager.ConnectionSituation.FacebookFromOptions)
                uiManager.PushPopup("OptionsPopup");

            GameManager.Instance.OnChangingToPage(page);
        }
    }
}
