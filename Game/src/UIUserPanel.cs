/*
 * Drives the player's header panel: name, visible level, XP bar, avatar, gift and achievement
 * badges, and the buttons that open profile, free cash, leaderboards and gifting. SetupUserPanel
 * fills these from player data and enables or dims the buttons by connection state. SetupFreeCoins
 * sets one of three modes on the upper button: free coins ready, progressive video-ad rewards, or
 * a countdown to the next bonus. freeCoinsActive and isShowingVideoAds hold the current mode, so
 * layout and animations are redone only on a change or when forced. Awake forces this once; Update
 * refreshes it about every half second while connected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DALTETEC.Math;
using System.Collections.Generic;
using soccer;

public class UIUserPanel : MonoBehaviour
{
    public Text tfUserName;
    public Text tfStarsValue;
    public Image avatarImage;
    public Image bar;
    public Image barBg;
    public Animation baloonComingSoon;
    public Image avatarDisabledImage;
    public Button ProfileButton;
    public Button LeaderboardButton;
    public Button LeaderboardButtonLarge;
    public Button FreecoinsButton;
    public Button AchievementBadgeButton;
    public Button GiftButton;

    public Animation UpperButtonActiveAnimation;
    public Image UpperButtonImage1;
    public Image UpperButtonImage2;
    public Text UpperButtonTitle;
    public Text UpperButtonSubtitle;
    public Animation UpperPanelIconAnimation;
    public Image UpperPanelIcon;
    public Text LowerButtonTitle;
    public Image LowerPanelIcon;
    public Image strokeImage;
    public Color strokeDisabledColor;

    public GameObject giftBadgeGo;
    public Text tfGiftsValue;

    public GameObject achievementsBadgeGo;
    public Text tfAchievementsValue;

    /// <summary>
    /// True while the upper button is in the free-coins-ready mode.
    /// </summary>
    private bool freeCoinsActive = false;
    /// <summary>
    /// True while the upper button is in the progressive video-ad mode; at most one of the two
    /// flags is true.
    /// </summary>
    private bool isShowingVideoAds = false;

    /// <summary>
    /// Time of the last accepted free cash or leaderboards click. Those two handlers set it; the
    /// gift handler only checks it.
    /// </summary>
    private float lastNewsClickTimer = -1;
    /// <summary>
    /// Debounce window in seconds. Example: a click at 10.2 is accepted, one at 10.9 is rejected
    /// (0.7 &lt; 1), and one at 11.3 is accepted.
    /// </summary>
    private float newsClickInputDisabledTime = 1f;

    /// <summary>
    /// Localized strings cached by SetupTexts and written onto the upper button by SetupFreeCoins;
    /// empty until SetupTexts runs.
    /// </summary>
    private string freeCoinsTitle = string.Empty;
    private string freeCoinsCollectNow = string.Empty;
    private string freeRewardsTitle = string.Empty; 
    private string freeRewardsDescription = string.Empty;

    /// <summary>
    /// Set true by a gift click; nothing in this class sets it back to false.
    /// </summary>
    public static bool goingToGiftingPage = false;

    /// <summary>
    /// A non-null _isConnected overrides the connection state worked out from the server and the
    /// offline login flag.
    /// </summary>
    public void SetupUserPanel(bool? _isConnected = null)
    {
        bool isConnected = ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode;
        LowerButtonTitle.text = LocalizationManager.Instance.GetLocaleString("leaderboards");

        if (_isConnected != null)
        {
            isConnected = (bool)_isConnected;
        }
        // Runs before SetupFreeCoins below, which writes these cached strings onto the button.
        SetupTexts();

        if (PlayerData.Instance.dataPlayerReady)
        {
            PlayerData.UserData userData = PlayerData.Instance.userData;
            tfUserName.text = userData.diplay_name;
            tfStarsValue.text = Manager<LevelPerceptionManager>.Get().GetVisiblePlayerLevel(userData.id, userData.level).ToString();
            // The XP fraction becomes the bar fill. Example: 250 xp with 1000 to next level gives
            // 0.25. The level shown comes from LevelPerceptionManager, not straight from
            // userData.level.
            SetupBar((float)userData.xp / (float)ConfigurationManager.Instance.GetXPToNextLevel());
        }
        else
        {
            tfUserName.text = "---";
            tfStarsValue.text = "--";
            SetupBar(0);
        }

        // Puts the coming-soon balloon back to hidden, stopped and fully opaque, with its text
        // refreshed.
        CanvasGroup baloonCanvas = baloonComingSoon.GetComponent<CanvasGroup>();
        baloonCanvas.alpha = 1;
        baloonComingSoon.transform.Find("tfValue").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("leaderboards_coming_soon");
        baloonComingSoon.Stop();
        baloonComingSoon.gameObject.SetActive(false);

        ProfileButton.interactable = isConnected;
        FreecoinsButton.interactable = isConnected;
        LeaderboardButton.interactable = isConnected;
        LeaderboardButtonLarge.interactable = isConnected;
        AchievementBadgeButton.interactable = isConnected;
        GiftButton.interactable = isConnected;

        avatarDisabledImage.gameObject.SetActive(!isConnected);
        strokeImage.color = isConnected ? Color.white : strokeDisabledColor;

        // Forced, so the upper button is redrawn even if its mode hasn't changed.
        SetupFreeCoins(true);

        // Offline elements drop to 0.6 alpha. This runs after SetupFreeCoins, so the collect-now
        // subtitle replaces any countdown text it wrote.
        if (!isConnected)
        {
            LeaderboardButton.GetComponent<CanvasRenderer>().SetAlpha(0.6f);
            FreecoinsButton.GetComponent<CanvasRenderer>().SetAlpha(0.6f);
            UpperButtonSubtitle.text = LocalizationManager.Instance.GetLocaleString("freecash_collect_now");
            UpperButtonSubtitle.GetComponent<CanvasRenderer>().SetAlpha(0.6f);
            UpperButtonTitle.GetComponent<CanvasRenderer>().SetAlpha(0.6f);
            UpperPanelIcon.GetComponent<CanvasRenderer>().SetAlpha(0.6f);
            LowerPanelIcon.GetComponent<CanvasRenderer>().SetAlpha(0.6f);
            LowerButtonTitle.GetComponent<CanvasRenderer>().SetAlpha(0.6f);
            GiftButton.transform.Find("icon").GetComponent<CanvasRenderer>().SetAlpha(0.6f);
        }
        else
        {
            LeaderboardButton.GetComponent<CanvasRenderer>().SetAlpha(1);
            FreecoinsButton.GetComponent<CanvasRenderer>().SetAlpha(1);
            UpperButtonSubtitle.GetComponent<CanvasRenderer>().SetAlpha(1);
            UpperButtonTitle.GetComponent<CanvasRenderer>().SetAlpha(1);
            UpperPanelIcon.GetComponent<CanvasRenderer>().SetAlpha(1);
            LowerPanelIcon.GetComponent<CanvasRenderer>().SetAlpha(1);
            LowerButtonTitle.GetComponent<CanvasRenderer>().SetAlpha(1);
            GiftButton.transform.Find("icon").GetComponent<CanvasRenderer>().SetAlpha(1);
        }
  
        UpdateGiftBadge();
        UpdateAchievementsBadge();
    }

    public void SetupTexts()
    {
        freeCoinsTitle = LocalizationManager.Instance.GetLocaleString("menu_free_coins");
        freeCoinsCollectNow = LocalizationManager.Instance.GetLocaleString("freecash_collect_now");
        freeRewardsTitle = LocalizationManager.Instance.GetLocaleString("video_ads_progressive_title");
        freeRewardsDescription = LocalizationManager.Instance.GetLocaleString("video_ads_progressive_btn_title");
    }

    public void SetupAvatar()
    {
        if (PlayerData.Instance.avatarReceived)
        {
            SetupAvatarImage(PlayerData.Instance.userData.avatar);
        }
        else
        {
            SetupAvatarImage(Manager<UIData>.Get().DefaultAvatarSprite);
        }
    }

    public void UpdateAchievementsBadge()
    {
        // Clamped to 0..9 so the badge holds one digit; 14 shows as 9, and 0 or less hides the
        // badge.
        int achievementsBadgeCount = Mathf.Clamp(AchievementsManager.Instance.GetCollectableAchievementsCount(false), 0, 9);
        achievementsBadgeGo.SetActive(achievementsBadgeCount > 0);
        tfAchievementsValue.text = achievementsBadgeCount.ToString();
    }

    public void UpdateGiftBadge()
    {
        int badgeCount = Mathf.Clamp(GiftingManager.Instance.GetInboxGiftsBadgeCount(), 0, 9);
        bool isConnected = ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode;
        bool isLoggedOnFacebook = SoccerFacebook.Instance.IsLoggedIn;

        // The badge needs a Facebook login, a live connection and a positive count; the text is
        // set either way.
        giftBadgeGo.SetActive(isLoggedOnFacebook && isConnected && badgeCount > 0);
        tfGiftsValue.text = badgeCount.ToString();
    }

    private void SetupBar(float value)
    {
        bar.fillAmount = value;
    }

    private void SetupAvatarImage(Sprite sprite)
    {
        avatarImage.sprite = sprite;
    }

    /// <summary>
    /// Coroutine that plays the balloon clip, waits its length, holds for 1 second, then fades out
    /// over 0.3 seconds. It counts down with the UI time source's delta time, not Time.deltaTime.
    /// </summary>
    public IEnumerator ShowingComingSoon()
    {
        CanvasGroup baloonCanvas = baloonComingSoon.GetComponent<CanvasGroup>();
        baloonCanvas.alpha = 1;

        baloonComingSoon.gameObject.SetActive(true);
        baloonComingSoon.Rewind();
        baloonComingSoon.Play();

        // wait baloon end
        float duration = baloonComingSoon.clip.length;
        float t = duration;

        while (t > 0)
        {
            t -= UIManager.Instance.UITimeSource.DeltaTime;
            yield return null;
        }

        // wait for 1 seconds
        duration = 1f;
        t = duration;

        while (t > 0)
        {
            t -= UIManager.Instance.UITimeSource.DeltaTime;
            yield return null;
        }

        // hide baloon
        duration = 0.3f;
        t = duration;

        while (t > 0)
        {
            t -= UIManager.Instance.UITimeSource.DeltaTime;
            // duration - t is the fade's elapsed time; on the last frame t can go below zero, so
            // it can pass 0.3 slightly.
            baloonCanvas.alpha = DALTETECEasing.EaseInCubic(duration - t, 1, -1, 0.3f);
            yield return null;
        }

        // Alpha goes back to 1 while hidden, so the next show starts fully visible.
        baloonComingSoon.Stop();
        baloonCanvas.alpha = 1f;
        baloonComingSoon.gameObject.SetActive(false);
    }

    protected void OnBackButtonAction()
    {
        Signal_OnUserProfileClick();
    }

    // public

    public void Signal_OnUserProfileClick()
    {
        // Opens the profile only when inputs are enabled and valid and no popup is already in
        // front.
        if (!UIRoot.InputsEnabled) return;
        if (!UIRoot.IsInputValid)  return;

        if (UIManager.Instance.FrontPopup == null)
        {
            GameAudioManager.Instance.PlaySound("click", false);
            UIRoot.Instance.ShowUserProfile();
        }
    }

    public void Signal_OnFreeCashClick()
    {
        if (!UIRoot.InputsEnabled) return;
        if (!UIRoot.IsInputValid) return;
        // Clicks inside the debounce window after the last accepted click are ignored.
        if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)  return;

        GameAudioManager.Instance.PlaySound("click", false);
        UIRoot.Instance.ShowFreeCashPopup();
        lastNewsClickTimer = TimeManager.time;

        if (SoccerAnalyticsEvents.Instance != null)
            SoccerAnalyticsEvents.Instance.OnUIFreeCoinsPopupEnter();
    }

    public void Signal_OnLeaderboardsClick()
    {
        if (!UIRoot.InputsEnabled) return;
        if (!UIRoot.IsInputValid) return;
        if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime) return;

        // Blocked during these timed-bag tutorial states.
        if (Manager<TutorialManager>.Get().IsInState(typeof(BeforeTimedBagsTutorial)) ||
            Manager<TutorialManager>.Get().IsInState(typeof(TimedBagsTutorial)) ||
            Manager<TutorialManager>.Get().IsInState(typeof(OpenTimedBagsTutorial))) return;

        GameAudioManager.Instance.PlaySound("click", false);
        UIManager.Instance.PushPopup("LeaderboardPopup");
        lastNewsClickTimer = TimeManager.time;
    }

    /// <summary>
    /// Unlike the other handlers, this one doesn't check IsInputValid or move lastNewsClickTimer.
    /// It sets the static flag and routes to the active page's PlayWithFriendsClick.
    /// </summary>
    public void Signal_OnGiftClick()
    {
        if (!UIRoot.InputsEnabled) return;
        if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime) return;

        if (Manager<TutorialManager>.Get().IsInState(typeof(BeforeTimedBagsTutorial)) ||
            Manager<TutorialManager>.Get().IsInState(typeof(TimedBagsTutorial)) ||
            Manager<TutorialManager>.Get().IsInState(typeof(OpenTimedBagsTutorial))) return;

        GameAudioManager.Instance.PlaySound("click", false);

        goingToGiftingPage = true;

        UIPage page = UIManager.Instance.ActivePage;

        // The target is chosen by the active page's GameObject name; any other page gets only the
        // sound and the flag.
        if (page.name == "MainPage")
        {
            page.GetComponent<UIMainPage>().PlayWithFriendsClick();
        }
        else if (page.name == "TiersPage")
        {
            page.GetComponent<UITiersPage>().PlayWithFriendsClick();
        }
    }

    void Awake()
    {
        SetupFreeCoins(true);
    }

    /// <summary>
    /// Time builds up between refreshes. Starting at -1, the first refresh comes after about 1.5
    /// seconds (past 0.5). Offline, it isn't reset, so the refresh runs on the first connected
    /// frame.
    /// </summary>
    float deltaTime = -1;
    void Update()
    {
        deltaTime += Time.deltaTime;
        bool isConnected = ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode;

        if (deltaTime == -1 || deltaTime > 0.5f)
        {
            if (isConnected)
            {
                SetupFreeCoins(false);
                deltaTime = 0;
            }
        }
    }

    /// <summary>
    /// Branches by priority: a ready free-coins bonus wins, then progressive video rewards, then
    /// neither. Without forceSetup each branch redraws only when it changes mode.
    /// </summary>
    private void SetupFreeCoins(bool forceSetup)
    {
        bool isFreeCoinsBonusReady = GameManager.Instance.IsFreeCoinsBonusReady(false);

        if (isFreeCoinsBonusReady)
        {
            // Redraws when coming from another mode or when forced, restarting the icon and button
            // animations.
            if (!freeCoinsActive || isShowingVideoAds || forceSetup)
            {
                isShowingVideoAds = false;

                UpperButtonTitle.text = freeCoinsTitle;
                UpperButtonTitle.lineSpacing = 0.65f;
                UpperButtonTitle.rectTransform.sizeDelta = new Vector2(UpperButtonTitle.rectTransform.sizeDelta.x, 33);

                UpperButtonImage1.gameObject.SetActive(true);
                UpperButtonImage2.gameObject.SetActive(false);

                UpperButtonSubtitle.gameObject.SetActive(true);
                UpperButtonSubtitle.text = freeCoinsCollectNow;
                freeCoinsActive = true;
                UpperPanelIconAnimation.gameObject.SetActive(true);
                UpperPanelIconAnimation.Rewind();
                UpperPanelIconAnimation.Play();
                UpperPanelIcon.color = new Color(UpperPanelIcon.color.r, UpperPanelIcon.color.g, UpperPanelIcon.color.b, 1f);
                UpperButtonActiveAnimation.Rewind();
                UpperButtonActiveAnimation.Play();
            }
        }
        else if (SoccerVideoAds.Instance.ShouldShowVideoButtonForProgressiveRewards &&
                    SoccerVideoAds.Instance.ProgressiveVideoAdsProgress <= SoccerVideoAds.Instance.ProgressiveVideoAdsCurrent.prize_list.Count)
        {
            if (!isShowingVideoAds || forceSetup)
            {
                isShowingVideoAds = true;

                UpperButtonTitle.text = freeRewardsTitle;
                UpperButtonTitle.lineSpacing = 1f;
                UpperButtonTitle.rectTransform.sizeDelta = new Vector2(UpperButtonTitle.rectTransform.sizeDelta.x, 70f);
                UpperButtonSubtitle.gameObject.SetActive(false);

                UpperButtonImage1.gameObject.SetActive(false);
                UpperButtonImage2.gameObject.SetActive(true);

                if (UpperPanelIconAnimation.gameObject.activeSelf)
                {
                    UpperPanelIconAnimation.gameObject.SetActive(false);
                }

                UpperPanelIconAnimation.Stop();
                UpperPanelIcon.color = new Color(UpperPanelIcon.color.r, UpperPanelIcon.color.g, UpperPanelIcon.color.b, 1f);
                UpperButtonActiveAnimation.Rewind();
                UpperButtonActiveAnimation.Play();
            }
        }
        else if (freeCoinsActive || isShowingVideoAds || forceSetup)
        {
            if (!GameManager.Instance.IsFreeCoinsBonusReady(false))
            {
                isShowingVideoAds = false;
                UpperButtonImage1.gameObject.SetActive(true);
                UpperButtonImage2.gameObject.SetActive(false);
                UpperButtonTitle.text = freeCoinsTitle;
                UpperButtonTitle.lineSpacing = 0.65f;
                UpperButtonTitle.rectTransform.sizeDelta = new Vector2(UpperButtonTitle.rectTransform.sizeDelta.x, 33);
                freeCoinsActive = false;

                if (UpperPanelIconAnimation.gameObject.activeSelf)
                {
                    UpperPanelIconAnimation.gameObject.SetActive(false);
                }

                UpperPanelIconAnimation.Stop();
            }
        }

        // Countdown mode, run on every call, so each half-second refresh from Update updates the
        // time. A negative time to the next bonus shows the collect-now text instead.
        if (!freeCoinsActive && !isShowingVideoAds)
        {
            float timeToNextBonus = GameManager.Instance.TimeToNextFreeCoinsBonus();

            if (!UpperButtonSubtitle.gameObject.activeSelf)
            {
                UpperButtonSubtitle.gameObject.SetActive(true);
            }

            if (timeToNextBonus < 0)
            {
                UpperButtonSubtitle.text = LocalizationManager.Instance.GetLocaleString("freecash_collect_now");
            }
            else
            {
                UpperButtonSubtitle.text = UIRoot.SecondsToTimeString(timeToNextBonus);
            }

            UpperButtonActiveAnimation.Rewind();
        }
    }
}
