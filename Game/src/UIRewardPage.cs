/*
 * Settles a finished match on the reward screen and then walks the player through its feedback
 * before offering the next action. Signal_OnShow credits the coin prize or deducts the loss share
 * in PlayerData, computes the earned exp, predicts a level-up and grants its bag. It also
 * snapshots the currency and exp values the animations start from, and sets up the player and
 * opponent panels, the 3D reward scene and the tier or event logo. Update then polls timers and
 * flags each frame, and the coroutines report back through expBarProgress and showBagDone. The
 * Signal_On handlers and footer callbacks leave the page, most of them held back until the
 * level-up popup and the event progress panel have been shown, while Signal_OnHide ends gameplay,
 * declines the rematch session under the rule the shop click also uses, and unloads customization
 * bundles unless another match or a popup still needs them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DALTETEC.Core;
using soccer;
using StateManagement;
using Soccer;

/// <summary>
/// End-of-match reward page. Update drives the sequence as a state machine: winner banner, coin
/// transfer (feeDone), exp bar and level-up, timed bag (showBagDone), then rematch/share/back
/// buttons. Each stage is gated on flags that Signal_OnShow resets, so a new flag must also be
/// reset there or it leaks into the next match.
/// </summary>
public class UIRewardPage : MonoBehaviour, FooterHandlerInterface
{
    //Parte comuna
    protected float winnerAnimTimer = -1f;
    public Transform versusImg;
	public RectTransform currencyBarPlaceholder;
	public GameObject userPanelPrefab;
    public RectTransform userPanelPlaceholder;
    [HideInInspector]
    public UIUserPanel userPanel;
	public GameObject tierPanelRoot;
    public ParticleSystem winnerFx;
    public Image tierImageName;
    public RawImage tierImageCareer;
    public Image tierImageBgLeft;
    public Image tierImageBgRight;
    public Animator anim;
    public GameObject playerPanelSingleplayerGO;
    public GameObject playerPanelGO;
    public GameObject OpponentGO;
    /// <summary>
    /// Duration handed to UIFader.FadeToTransparent when the page is shown while a fader is still
    /// active, so the reward screen fades in over 0.3s instead of appearing at once.
    /// </summary>
    private float fadeTime = 0.3f;
    public Text tfPlayerName;
    public GameObject PlayerStar;
    public Text tfPlayerLevel;   
    public Text tfOpponentName;
	public GameObject OpponentStar;
    public Text tfOpponentLevel;
    public Image avatarImage;
    public Image officialKitLogoPlayer;
    public Image avatarImageOpponent;
    public Image officialKitLogoOpponent;
    /// <summary>
    /// Spawns the flying coins of the fee stage. Update rewrites its start point (coinsIco) and end
    /// point (the winner's avatar) on every frame of the transfer, and ResetComingBackFromShop
    /// clears it.
    /// </summary>
    public UIFloatingImageController coinsAnim;
    public GameObject jackpotGo;
    public Text tfJackpot;
    public GameObject shareGo;
    public Animation shareBtnsAnimation;
    public GameObject playAgainGo;
    public Animation playAgainAnimation;
    public GameObject rematchGo;
    public Animation rematchAnimation;
    public Animation BackBtnAnimation;

    public Text tfRematchBtnLabel;
    public Button shareOnFacebookBtn;
    public Button shareOnTwitterBtn;
    public Text tfShareOnFacebookBtnLabel;
    public Text tfShareOnTwitterBtnLabel;
    
    public Animation winnerPlayerAnimation;
    public Animation winnerRaysPlayerAnimation;
    public Text tfWinnerPlayer;
    public Animation winnerOpponentAnimation;
    public Animation winnerRaysOpponentAnimation;
    public Text tfWinnerOpponent;
    public GameObject flyerExp;
    public GameObject flyerLevelUp;

    /// <summary>
    /// Set true on every showing. Signal_OnBackRelease clears it before pushing a special-event
    /// collect popup, and Signal_OnHide unloads customization bundles only while it is still true
    /// and neither a rematch nor a career retry is pending.
    /// </summary>
    public static bool CanUnloadBundles = false;
    /// <summary>
    /// Read by Signal_OnBackRelease after the career branch: when set, and the match is not the
    /// first one after the tutorial, back leads to the tiers page instead of the event or main
    /// page.
    /// </summary>
    public static bool BackBtnGoToTiersPage = false;
    /// <summary>
    /// When set before a showing, Signal_OnShow stops after the shared setup, calls
    /// SetupElements(false) and clears it. The stage flags, timers and balloons then keep the
    /// values of the earlier showing.
    /// </summary>
    public static bool justReturned = false;
    public static int pageExitId = Animator.StringToHash("Base Layer.MainPageStart");
    /// <summary>
    /// Full-path hash of the match-points animator state. Update compares the current state against
    /// it, so the level-up popup and the action buttons can wait on how far that clip has played.
    /// </summary>
    public static int pageMatchPointsAnimId = Animator.StringToHash("Base Layer.RewardMatchPoints");
    
    //Parte comuna

    //Footer
    public Button btBackStandard;
    public Button btBackCareer;
    public Button continueCareerButton;
    public Text tfContinueCareer;
    public Text tfPlayAgainCareer;
    public GameObject FooterBarStandard;
    public GameObject FooterBarCareer;
    //Footer

    //Timed Bags
    public Transform TimedBagsEndAnims;
    public CanvasGroup     timedBagAnimParent;
    public Animation noTimedBagAnimParent;
    public Image           timedBagAnimIcon;

    /// <summary>
    /// World position of the bag icon, cached once by PageInitialize. ShowBagAnim starts the icon
    /// from it and puts the icon back there at the end, so each run begins at the same spot.
    /// </summary>
    protected Vector3      timedBaginitialPos;

    public Image          timedBagAnimShadow;
    public GameObject      timedBagAnimPlaceholder;
    public Image                  timedBagAnimBg;
    public GameObject timedBagAnimTextParent;
    public Text            timedBagAnimTextName;
    public Text            timedBagAnimTextTitle;

    public GameObject loadingBG;

    public Color commonTextStrokeColor;
    public Color premiumTextStrokeColor;
    public Color vipTextStrokeColor;
    

    public Transform timedBagFinalPositionPlaceholder;
    public CanvasGroup     timedBagFinalGlow;
    public Image            timedBagFinalIcon;
    public Transform      timedBagsParticles;
    /// <summary>
    /// Evaluated at t/duration from 0 to 1 to move the bag toward the footer Home icon and to fade
    /// its background. Because the position uses LerpUnclamped, curve values above 1 make the bag
    /// overshoot the icon.
    /// </summary>
    public AnimationCurve timedBagMovementCurve;
    /// <summary>
    /// Drives the bag's shrink from its start scale toward 0.2 on the flight to the footer. It is
    /// also applied with LerpUnclamped, so curve values outside 0 to 1 over- or undershoot the
    /// scale.
    /// </summary>
    public AnimationCurve timedBagScaleCurve;
    /// <summary>
    /// ShowBagAnim instantiates one of these three prefabs under timedBagsParticles, chosen by the
    /// category of the last bag won. A null prefab leaves thisBagParticle null and the bag appears
    /// without particles.
    /// </summary>
    public ParticleSystem timedBag_CommonParticlePrefab;
    public ParticleSystem timedBag_PremiumParticlePrefab;
    public ParticleSystem timedBag_VipParticlePrefab;
    /// <summary>
    /// In career mode the shared career health UI is attached here on each showing and its health
    /// updates are enabled.
    /// </summary>
    public RectTransform             healthBarAnchor;
    public UIChatMenu                           chatMenu;

    //Special Event
    public UISpecialEventProgressPanel specialEventProgress;
    public LocalizedText specialEventLost;
    public Image specialEventLostBg;
    
	/// <summary>
	/// True while the event panel offers another match. Update's end-of-event check and the
	/// lost-all-lives branch set it false, and ActiveEventUpdate sets it true again once an extra
	/// life has been granted.
	/// </summary>
	public bool  specialEventIsPlayable;
    //SpecialEvent

    public Text tfUserIdEditor;

    /// <summary>
    /// Recomputed on each showing from the career stage type. For single-player career stages the
    /// opponent, versus image, jackpot and chat are hidden, no exp is earned, the fee stage is
    /// skipped, and a loss offers play again instead of rematch.
    /// </summary>
    private bool isCareerSinglePlayer = false;
    public Button opponentProfileButton;
    /// <summary>
    /// Predicted in Signal_OnShow from the exp about to be earned. While it is true, back, home and
    /// the footer wait on levelUpPopupShown, and opponent info and profile wait on
    /// levelUpCompleted.
    /// </summary>
    private bool levelUp = false;
    private bool levelUpPopupShown = false;
    private bool levelUpCompleted = false;
    /// <summary>
    /// Level being reached, computed as the current level plus one. The bag, gold and cash lookups
    /// use levelUpValue - 1, and the promotion and Facebook-login checks use it as is.
    /// </summary>
    private int levelUpValue = 0;

    [Header("Events section")]
    public GameObject tierPanelForEventsRoot;
    public Image eventImageLogo;
    public Image eventImageBgLeft;
    public Image eventImageBgRight;
    public Transform particleEventPlaceholder;
    public Sprite wcSprite;
    public UIRewardElements rewardElements;

    /// <summary>
    /// Set once the player's rematch request has been sent or faked. A further press returns early,
    /// and OnRematchOpponentRefused checks it to decide whether the refusal balloon must appear now
    /// or only on a later request.
    /// </summary>
    public bool rematchPlayerRequested;

    [Header("Exp Bar Section")]
    public Image expBarImage;
    /// <summary>
    /// Eases the exp fill. Each frame it is evaluated at a step that runs from 0 to 1, and the
    /// result is the lerp factor between the start and end fill amounts.
    /// </summary>
    public AnimationCurve expBarCurve;
    [Space]
    public RectTransform coinsIco;
    /// <summary>
    /// The fee stage switches its childControlWidth on before writing the jackpot text and off
    /// again right after, within the same frame.
    /// </summary>
    public HorizontalLayoutGroup coinsContainerLayout;
    
    /// <summary>
    /// Set when the event panel pushes the extra-life popup. Until ExtraLifeInTournamentPopupShown
    /// is called, both back handlers ignore presses.
    /// </summary>
    private bool extraLifeInTournament;
    private bool extraLifeInTournamentPopupShown;


    private bool shouldShowSpecial;
    private bool isSpecialEvent;
    private bool specialShown;
    /// <summary>
    /// Set once the event progress panel has been started in the button stage. While
    /// shouldShowSpecial is true, Signal_OnBackRelease ignores presses until this is set.
    /// </summary>
    private bool canSkipSpecialEventAnimation;

    /// <summary>
    /// Ends the coin transfer stage. The level-up, bag and button stages all sit in the else branch
    /// of the fee check in Update, so none of them run until this is true.
    /// </summary>
    private bool feeDone;
    private bool showShareBtnsDone;
    private bool showBagDone;
    /// <summary>
    /// Makes Update start the bag or no-bag coroutine only once per showing. showBagDone, set by
    /// that coroutine or preset when no animation is owed, is what lets the action buttons appear.
    /// </summary>
    private bool showBagStarted;
    private bool winnerDone;
    /// <summary>
    /// Set by play again or career try again. Signal_OnHide then keeps the customization bundles
    /// loaded because another match follows at once.
    /// </summary>
    private bool careerRetryRequested;
    /// <summary>
    /// Set only when a real rematch request is sent to the server, not when the refusal is faked.
    /// It also keeps the bundles loaded on hide.
    /// </summary>
    private bool rematchStartRequested;
    private bool rematchOpponentRequested;
    private bool rematchOpponentRefused;
    private Animation balloonPlayerRematchAnim;
    private Animation balloonOpponentRematchAnim;
    private Animation balloonOpponentRefusedAnim;

    private Coroutine rewardTriggerPromoCoroutine;
    private bool continuePressed;
    private MedalAnimationHandler multiplayerMedals;
    private MedalAnimationHandler singleplayerMedals;
    /// <summary>
    /// Marks that the shop was pushed because the entry fee could not be paid. While it is set,
    /// Update calls Signal_OnRematchRelease again on each frame without a front popup, and a second
    /// shortfall clears it.
    /// </summary>
    private bool rematchInsufficientFounds;
    /// <summary>
    /// Becomes true once SetupTierLogo has found the image the current mode needs. Until then
    /// Update calls SetupTierLogo again at most every 0.2s.
    /// </summary>
    private bool imagesReady;
    private bool promoRewardTrigger;
    /// <summary>
    /// On a win, the coins credited for the match and animated into the currency bar. On a loss,
    /// the entry fee from which the deducted share is computed. The fee stage and
    /// OnCollectLevelUpReward add it only when won.
    /// </summary>
    private int cashPrize;
    private bool isCareerWithSpecialPrize;
    /// <summary>
    /// Set by the career try-again button. Signal_OnHide then skips declining the rematch session.
    /// </summary>
    private bool careerTriedAgain;
    private UITimedBagItem openingSlot;
    /// <summary>
    /// Set when leaving for the open-bag page, so Signal_OnHide and the shop click do not decline
    /// the rematch session. Each showing clears it.
    /// </summary>
    private bool isOpeningBagPage;
    /// <summary>
    /// Set by ResetComingBackFromShop and cleared on a full showing. While set, the end of the fee
    /// stage skips the exp sound and bar, and schedules no level-up timers.
    /// </summary>
    private bool returningFromShop;
    private ParticleSystem thisBagParticle;
    private ParticleSystem eventParticleEffect;
    /// <summary>
    /// Passed to ShowUserInfoPanelForBot and replaced by its result, so repeated profile opens for
    /// the same bot reuse the data built the first time. Each showing clears it.
    /// </summary>
    private user_data botUserData;
    private bool careerButtonsShown;
    private bool pageInitialized;
    private Vector3 tryAgainCareerLocalPosOrig;

    private bool won = true;
    /// <summary>
    /// Level-up timers hold absolute TimeManager.time moments set when the fee stage ends, or at
    /// show time for prize-free tiers. A value of -1 means not scheduled.
    /// </summary>
    private float showLevelUpFlyerTime = -1f;
    private float showLevelUpPopupTime = -1f;
    private float showSkillsInviteTime = -1f;
    /// <summary>
    /// Moment of the last full showing. The winner banner waits 0.5s and the fee stage 1s, both
    /// measured from it.
    /// </summary>
    private float enterTimer = -1f;
    private float feeTimer = -1f;
    private float winnerFxTimer = -1f;
    private float lastNewsClickTimer = -1f;
    private float newsClickInputDisabledTime = 1f;
    private float imagesReadyTime = -1f;
    /// <summary>
    /// Set by LaunchGameplay to the UI time source plus 0.1s. Update calls StartGamePlay once that
    /// time has passed, and Signal_OnBackRelease ignores presses while it is pending.
    /// </summary>
    private float startGameplayTimer = -1f;
    private float playerPanelsAnimTimer = -1f;

    private static System.Action<bool> pendingCallback;

    /// <summary>
    /// Releases the back-button hold that the extra-life popup put in place when
    /// extraLifeInTournament was set.
    /// </summary>
    public void ExtraLifeInTournamentPopupShown()
    {
        extraLifeInTournamentPopupShown = true;
    }

    /// <summary>
    /// Refreshes the opponent level text with the level the perception manager reports as visible
    /// for that user id and raw level, which can replace the value written at show time.
    /// </summary>
    public void OnOpponentInfoReceived(user_data _userData, string equippedBallId)
    {
        tfOpponentLevel.text = Manager<LevelPerceptionManager>.Get().GetVisiblePlayerLevel(_userData.user_id, _userData.level).ToString();
    }

    /// <summary>
    /// Hides the exp and level-up flyers and resets the coin animation. returningFromShop then
    /// keeps the end of the fee stage from replaying the exp feedback until the next full showing
    /// clears it.
    /// </summary>
    public void ResetComingBackFromShop()
    {
        returningFromShop = true;
        flyerExp.gameObject.SetActive(false);
        if (flyerLevelUp)
        {
            flyerLevelUp.SetActive(false);
        }

        if(coinsAnim)
        {
            coinsAnim.ResetAll();
        }        
    }

    /// <summary>
    /// Unlocked balls are consumed two at a time per call. levelUpCompleted is set only on a call
    /// made when the list is already empty, so each batch needs one more call.
    /// </summary>
    public void OnLevelUpCompleted()
    {
        // For example, with three unlocked balls the first call removes two, the second removes
        // the last one, and the third finds the list empty and sets levelUpCompleted. A null list
        // sets it at once.
        if(unlockedBalls != null && unlockedBalls.Count > 0)
        {
            List<int> ballIdList = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                if (i <= unlockedBalls.Count - 1)
                {
                    ballIdList.Add(unlockedBalls[i].id);
                }
            }

            // The count is checked on each pass, so a list holding one entry loses just that entry
            // and the second pass does nothing.
            for (int j = 0; j < 2; j++)
            {
                if (unlockedBalls.Count >= 1)
                {
                    unlockedBalls.RemoveAt(0);
                }
            }
        }
        else
        {
            levelUpCompleted = true;
        }
        
    }

    /// <summary>
    /// The preview is based on the coins held on entry plus the match prize when won, so the bar
    /// does not double count the amount already applied.
    /// </summary>
    public void OnCollectLevelUpReward(int amount, bool isCash)
    {
        // For example, with cashOnEnter 1000, a won prize of 300 and a reward of 50, the bar shows
        // 1350. Hard currency has no match prize, so only goldOnEnter is added to.
        if (isCash)
        {
            ulong targetValue = cashOnEnter.Value;
            if (won)
            {
                targetValue += (ulong)cashPrize;
            }
            Manager<CurrencyBarManager>.Get().CurrencyBar.SetSoftCurrencyValue(targetValue + (ulong)amount);
        }
        else
        {
            Manager<CurrencyBarManager>.Get().CurrencyBar.SetHardCurrencyValue(goldOnEnter + (ulong)amount);
        }    
    }

    /// <summary>
    /// Tier of the match, read from GameManager on each showing. It supplies the prize, entry fee,
    /// exp rewards, logo, title and the ids in the promotion events.
    /// </summary>
    private TierData tierData;
    private OuLong cashOnEnter;
    private ulong goldOnEnter;
    /// <summary>
    /// Exp earned in this match, computed in Signal_OnShow. When it is 0, as for single-player
    /// career, the end of the fee stage never starts the exp bar.
    /// </summary>
    private int expPoints;
    private List<BallJsonData> unlockedBalls;

    /// <summary>
    /// Bar color read in Awake before any blink. InitializeExpBar and BlinkBarCO both return the
    /// bar to it.
    /// </summary>
    private Color cachedExpColor;
    /// <summary>
    /// Handles for the two exp coroutines. OnDisable stops both, and Update treats a null
    /// expBarProgress during a pending level-up flyer as a stopped fill and restarts it.
    /// </summary>
    private Coroutine expBarProgress;
    private Coroutine expBarBlink;
    private const float EXP_BAR_WHOLE_FILL_TIME = 4f;
    private const float EXP_BAR_MIN_FILL_TIME = 0.7f;

    private void InitializeExpBar()
    {
        // Sets the bar to the cached pre-match ratio right away, so the fee stage later animates
        // from there. Resetting the color clears any highlight left by an interrupted blink.
        expBarImage.fillAmount = GetStartValueOfExpBar();
        expBarImage.color = cachedExpColor;
    }

    /// <summary>
    /// Restarts the fill from the beginning: a running fill is stopped first, so a second call
    /// replays the animation instead of running two at once. If the bar is hidden by the
    /// level-visibility setting, the handle stays null.
    /// </summary>
    private void ShowExpFeedbacks()
    {        
        if (expBarImage == null) return;

        if (expBarProgress != null)
        {
            StopCoroutine(expBarProgress);
            expBarProgress = null;
        }

        if (!expBarImage.gameObject.activeSelf)
            return;

        expBarProgress = StartCoroutine(ShowExpBarProgressCO());
    }

    /// <summary>
    /// Fills from the cached pre-match exp to the new exp. On a level-up the first pass fills to 1,
    /// then waits for levelUpCompleted and refills from 0 toward the new level's progress.
    /// </summary>
    private IEnumerator ShowExpBarProgressCO()
    {
        // All three values are computed before the first yield, which StartCoroutine reaches
        // synchronously, so the start reflects the cached exp at the moment the fill begins.
        float step = 0;
        float startFillAmount = GetStartValueOfExpBar();
        float endFillAmount = GetEndCachedValueOfExpBar(startFillAmount);
        float fillTIme = GetExpBarFillTime(startFillAmount, endFillAmount);

        //Wait a little bit before beginning
        yield return new WaitForSeconds(0.1f);        

        // The localized text contains a '$' placeholder that receives the earned exp, and the
        // flyer shows it prefixed with '+'.
        string expStr = LocalizationManager.Instance.GetLocaleString("reward_exp");
        expStr = expStr.Replace("$", expPoints.ToString());
        flyerExp.transform.Find("tfValue").GetComponent<Text>().text = "+" + expStr;
        flyerExp.SetActive(true);

        // The fill time is at least 0.7s and at most 4s. Going from 0.2 to 0.5 takes 4*0.3 = 1.2s.
        while (step < 1f)
        {
            // step grows by the frame's share of fillTIme, so the loop lasts about fillTIme
            // seconds at any frame rate. The last step can pass 1, and the assignment after the
            // loop sets the exact end.
            step += Time.deltaTime / fillTIme;

            expBarImage.fillAmount = Mathf.Lerp(startFillAmount, endFillAmount, expBarCurve.Evaluate(step));
            yield return null;
        }
        expBarImage.fillAmount = endFillAmount;

        if (levelUp)
        {
            // This blocks until OnLevelUpCompleted runs with no unlocked balls left. If it never
            // runs, the bar stays full.
            yield return new WaitUntil(() => levelUpCompleted);

            // The level text changes to the new level only here, which is why Signal_OnShow and
            // OnPlayerDataReceived leave it alone while levelUp is true.
            tfPlayerLevel.text = PlayerData.Instance.userData.level.ToString();
            step = 0;
            startFillAmount = 0f;
            // The second pass targets the new xp against the requirement of the level now held,
            // and it is not clamped.
            endFillAmount = GetEndCurrentValueOfExpBar();
            fillTIme = GetExpBarFillTime(startFillAmount, endFillAmount);

            while (step < 1f)
            {
                step += Time.deltaTime / fillTIme;

                expBarImage.fillAmount = Mathf.Lerp(startFillAmount, endFillAmount, expBarCurve.Evaluate(step));
                yield return null;
            }
            expBarImage.fillAmount = endFillAmount;
        }

        // It is cleared so Update can tell the fill has ended and won't restart it.
        expBarProgress = null;
        yield break;
    }

    private IEnumerator BlinkBarCO(int _blinkNumbers)
    {
        // Each blink ramps to the highlight in 0.25s, falls back in 0.13s and then pauses 0.15s.
        // Three blinks therefore take about 1.8s, including the 0.2s wait at the start.
        Color blinkColor = new Color(0.655f, 1f, 0.94f, 1f);
        float step = 0;

        yield return new WaitForSeconds(0.2f);

        for (int i = 0; i < _blinkNumbers; i++)
        {
            while (step < 1f)
            {
                step += Time.deltaTime / 0.25f;

                expBarImage.color = Color.Lerp(cachedExpColor, blinkColor, step);
                yield return null;
            }
            step = 1f;
            expBarImage.color = blinkColor;

            while (step > 0f)
            {
                step -= Time.deltaTime / 0.13f;

                expBarImage.color = Color.Lerp(cachedExpColor, blinkColor, step);
                yield return null;
            }
            step = 0f;
            expBarImage.color = cachedExpColor;
            yield return new WaitForSeconds(0.15f);
        }
        yield break;
    }

    private float GetStartValueOfExpBar()
    {
        // This is the pre-match ratio from cached values. A cachedXpToNextLevel of 0 would divide
        // by zero.
        return (float)PlayerData.Instance.cachedExp / (float)PlayerData.Instance.cachedXpToNextLevel;
    }

    /// <summary>
    /// If the new exp ratio isn't above the start, the level was crossed, so the bar fills to the
    /// end. A ratio over 1 is clamped.
    /// </summary>
    private float GetEndCachedValueOfExpBar(float _startFillAmount)
    {
        // For example, with cached exp 300 of 500 the start is 0.6. A new xp of 400 gives an end
        // of 0.8. If xp has wrapped to 50 after a level-up, 0.1 <= 0.6, so the end becomes 1.
        float endFillAmount = Mathf.Clamp((float)(PlayerData.Instance.userData.xp) / (float)PlayerData.Instance.cachedXpToNextLevel, 0f, 1f);

        if (endFillAmount <= _startFillAmount)
        {
            endFillAmount = 1f;
        }

        return endFillAmount;
    }

    private float GetEndCurrentValueOfExpBar()
    {
        // Unlike the first pass, this divides by the requirement of the level now held. With xp 50
        // and 600 needed for the next level, the bar ends at about 0.083.
        return (float)PlayerData.Instance.userData.xp / (float)ConfigurationManager.Instance.GetXPToNextLevel();
    }

    /// <summary>
    /// The clamp keeps small gains visible and large ones bounded.
    /// </summary>
    private float GetExpBarFillTime(float _startFillAmountValue, float _endFillAmountValue)
    {
        // For example, filling 0.1 of the bar would take 0.4s and is raised to 0.7s, while a full
        // bar takes the whole 4s.
        return Mathf.Clamp((EXP_BAR_WHOLE_FILL_TIME * (_endFillAmountValue - _startFillAmountValue)), EXP_BAR_MIN_FILL_TIME, EXP_BAR_WHOLE_FILL_TIME);
    }

    private void SetupAvatarImage(Sprite sprite)
    {
        avatarImage.sprite = sprite;
    }

    /// <summary>
    /// The badge sprite comes from the first item returned by GetOfficialKitEquippedItems(2), and
    /// SetNativeSize resizes the image to it. Without an official kit, the badge's parent object is
    /// hidden.
    /// </summary>
    private void SetupPlayerOfficialKitLogo()
    {
        if (Manager<PlayerCustomizationDataManager>.Get().HasOfficialKit(2))
        {
            officialKitLogoPlayer.transform.parent.gameObject.SetActive(true);
            int equippeditems = Manager<PlayerCustomizationDataManager>.Get().GetOfficialKitEquippedItems(2)[0];
            officialKitLogoPlayer.sprite = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(equippeditems).model.officialKitSprite;
            officialKitLogoPlayer.SetNativeSize();
        }
        else
        {
            officialKitLogoPlayer.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows or hides the exp bar and both level stars together. Each reference is checked for
    /// null, so a missing one is skipped. A hidden bar also makes ShowExpFeedbacks return without
    /// starting the fill.
    /// </summary>
    private void SetupLevelVisibility(bool visibility)
    {
        if (visibility)
        {          
                if (expBarImage != null && !expBarImage.gameObject.activeSelf)
                {
                    expBarImage.gameObject.SetActive(true);
                }

                if (PlayerStar != null && !PlayerStar.activeSelf)
                {
                    PlayerStar.SetActive(true);
                }
                
                if (OpponentStar != null && !OpponentStar.activeSelf)
                {
                    OpponentStar.SetActive(true);
                }            
        }
        else
        {
                if (expBarImage != null && expBarImage.gameObject.activeSelf)
                {
                    expBarImage.gameObject.SetActive(false);
                }

                if (PlayerStar != null && PlayerStar.activeSelf)
                {
                    PlayerStar.SetActive(false);
                }
                
                if (OpponentStar != null && OpponentStar.activeSelf)
                {
                    OpponentStar.SetActive(false);
                }      
        }
    }

    private void SetupOpponentAvatarImage(Sprite sprite)
    {
        avatarImageOpponent.sprite = sprite;
    }

    /// <summary>
    /// Same as the player badge, but read from the opponent's customization data.
    /// </summary>
    private void SetupOpponentOfficialKitLogo()
    {
        if (Manager<OpponentCustomizationDataManager>.Get().HasOfficialKit(2))
        {
            officialKitLogoOpponent.transform.parent.gameObject.SetActive(true);
            int equippeditems = Manager<OpponentCustomizationDataManager>.Get().GetOfficialKitEquippedItems(2)[0];
            officialKitLogoOpponent.sprite = Manager<CharacterCustomizationManager>.Get().GetCustomizationItem(equippeditems).model.officialKitSprite;
            officialKitLogoOpponent.SetNativeSize();
        }
        else
        {
            officialKitLogoOpponent.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stops, clears and destroys the event effect created by SetupTierLogo. Once the destroy takes
    /// effect, Unity's overloaded null check treats the field as null, so later calls from
    /// ForceClose, back or hide do nothing.
    /// </summary>
    private void DestroyEventParticles()
    {
        if (eventParticleEffect != null)
        {
            eventParticleEffect.Stop();
            eventParticleEffect.Clear();
            Destroy(eventParticleEffect.gameObject);
        }
    }


    /// <summary>
    /// Plays the enter clip at double speed from its first frame. The rematch button inside is
    /// shown only while the opponent is connected and no to-the-bitter-end sequence is running;
    /// otherwise the container appears without it.
    /// </summary>
    private void ShowRematch()
    {
        if (!canShowRematch) return;

        GameAudioManager.Instance.PlaySound("menu_rew_rematch");
        rematchGo.SetActive(true);
        rematchAnimation["rematch_enter"].speed = 2f;
        rematchAnimation["rematch_enter"].normalizedTime = 0f;
        rematchAnimation.Sample();
        rematchAnimation.Play();
        rematchGo.transform.Find("btRematch").gameObject.SetActive(!ServerConnection.Instance.OpponentDisconnect && !Manager<Soccer.GameplayManager>.Get().ToTheBitterEndOngoing);
    }

    /// <summary>
    /// Same double-speed enter animation on the play-again container, used when a single-player
    /// career stage is lost.
    /// </summary>
    private void ShowPlayAgain()
    {
        GameAudioManager.Instance.PlaySound("menu_rew_rematch");
        playAgainGo.SetActive(true);
        playAgainAnimation["rematch_enter"].speed = 2f;
        playAgainAnimation["rematch_enter"].normalizedTime = 0f;
        playAgainAnimation.Sample();
        playAgainAnimation.Play();

    }

    /// <summary>
    /// The standard back button stays hidden in career mode and during the FreeKicksUnlocked
    /// tutorial state. The footer back animation is restarted from its first frame in every case.
    /// </summary>
    public void ShowBackBtn()
    {
        btBackStandard.gameObject.SetActive(!GameManager.isInCareerMode && !Manager<TutorialManager>.Get().IsInState(typeof(FreeKicksUnlocked)));
        BackBtnAnimation["reward_career_footerbar_back"].speed = 2f;
        BackBtnAnimation["reward_career_footerbar_back"].normalizedTime = 0f;
        BackBtnAnimation.Sample();
        BackBtnAnimation.Play();
    }

    /// <summary>
    /// Notifies GameManager of the target page before UIManager switches to it.
    /// </summary>
    private void GoToPageInternal(string pageName)
    {
        GameManager.Instance.OnChangingToPage(pageName);
        UIManager.Instance.GoToPage(pageName);
    }

    /// <summary>
    /// In a match of an active special event no rematch balloons are shown, and the same check
    /// guards the opponent balloon below.
    /// </summary>
    private void ShowPlayerWantRematchBalloon()
    {
        if(Manager<SpecialEventsManager>.Get().HasActiveEvent() && GameManager.isInSpecialEventMode)
        {
            return;
        }
        balloonPlayerRematchAnim.gameObject.SetActive(true);
        balloonPlayerRematchAnim["balloon_show"].normalizedTime = 0f;
        balloonPlayerRematchAnim.Sample();
        balloonPlayerRematchAnim.Play();
        GameAudioManager.Instance.PlaySound("baloon_want_to_play");
    }

    private void ShowOpponentWantRematchBalloon()
    {
        if(Manager<SpecialEventsManager>.Get().HasActiveEvent() && GameManager.isInSpecialEventMode)
        {
            return;
        }
        balloonOpponentRematchAnim.gameObject.SetActive(true);
        balloonOpponentRematchAnim["balloon_show"].normalizedTime = 0f;
        balloonOpponentRematchAnim.Sample();
        balloonOpponentRematchAnim.Play();
        GameAudioManager.Instance.PlaySound("baloon_rematch_yes");
    }

    /// <summary>
    /// After the delay, replaces the opponent's want-rematch balloon with the refusal balloon. Its
    /// handle is then cleared, so Signal_OnShow has nothing to stop.
    /// </summary>
    private IEnumerator ShowOpponentRefuseRematchBalloon(float delay)
    {
        yield return new WaitForSeconds(delay);

        balloonOpponentRematchAnim.gameObject.SetActive(false);
        balloonOpponentRefusedAnim.gameObject.SetActive(true);
        balloonOpponentRefusedAnim["balloon_show"].normalizedTime = 0f;
        balloonOpponentRefusedAnim.Sample();
        balloonOpponentRefusedAnim.Play();
        showOpponentRefuseRematchBalloonCoroutine = null;
        GameAudioManager.Instance.PlaySound("baloon_rematch_no");
    }

    private Coroutine showOpponentRefuseRematchBalloonCoroutine;

    private bool canShowRematch = true;

    /// <summary>
    /// Picks one of three logo sources: the career chapter's stadium flag, the active special
    /// event's logo and particle effect, or the tier logo sprite. imagesReady records whether the
    /// chosen image was found, and Update keeps calling this while it is false.
    /// </summary>
    private void SetupTierLogo()
    {
        if (GameManager.isInCareerMode)
        {
            tierImageName.gameObject.SetActive(false);

            tierImageCareer.transform.Find("flag").gameObject.SetActive(GameManager.Instance.CurrentCareerStageData.stageType == CareerManager.CareerStageTypes.single);

            tierImageCareer.texture = null;
            CareerChapterUiData chapterUiData = CareerManager.Instance.GetChapterUIData(GameManager.Instance.CurrentCareerStageData.chapterID);
            if (chapterUiData != null)
            {
                var stadium = Manager<StadiumPersonalization>.Get().GetStadiumConfiguration(chapterUiData.configurationId);
                if (stadium != null)
                {
                    tierImageCareer.texture = stadium.smallFlagTexture;
                    tierImageCareer.uvRect = stadium.flagUiUv;
                }
            }

            bool flagLoaded = tierImageCareer.texture != null;

            tierImageCareer.gameObject.SetActive(flagLoaded);
			
            if (flagLoaded)
            {
                CareerChapterUiData chapterUiData2 = CareerManager.Instance.GetChapterUIData(GameManager.Instance.CurrentCareerStageData.chapterID);
                tierImageBgLeft.color = tierImageBgRight.color = chapterUiData2.tierLogoColor;
            }
            
            imagesReady = flagLoaded;
        }
        else if (GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            // Success here both instantiates the event effect and sets imagesReady, so the retry
            // in Update cannot create a second effect within the same showing. A missing response
            // leaves imagesReady false and the lookup is tried again.
            SpecialEventsManager.RamDataResponse<SpecialEventDataSO> response = Manager<SpecialEventsManager>.Get().GetEventRamData(Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEventId, null);            
             if (response != null && response.data != null)
             {
                 Sprite dataLogo = response.data.Logo;
                 if (particleEventPlaceholder != null && response.data.eventUIEffect != null)
                 {
                     eventParticleEffect = Instantiate(response.data.eventUIEffect, particleEventPlaceholder).GetComponent<ParticleSystem>();
                     eventParticleEffect.Play();
                 }
                 // The two world-phase tags swap in wcSprite. The world_cup tag uses the UI cup
                 // icon when one exists; any other tag keeps the event logo.
                 if (Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag == "world_group_phase" ||
                     Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag == "world_final_phase")
                 {
                     dataLogo = wcSprite;
                 }
                 else if(Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag == "world_cup")
                 {
                     Sprite cupIcon = Manager<UIData>.Get().GetSpecialEventCupIcon();
                     if (cupIcon != null)
                     {
                         dataLogo = cupIcon;
                     }
                 }
                 eventImageLogo.gameObject.SetActive(dataLogo != null);
                 eventImageLogo.sprite = dataLogo;
                 eventImageBgLeft.color = eventImageBgRight.color = response.data.LogoBgColor;

                 imagesReady = true;
             }
        }
        else if (Manager<UIData>.Get() != null)
        {
            // For normal tiers, both the logo and the color of the side backgrounds come from
            // UIData for the current tierData.
            Sprite tierImage = Manager<UIData>.Get().GetTierLogoSprite(tierData);
            tierImageName.gameObject.SetActive(tierImage != null);
            tierImageCareer.gameObject.SetActive(false);

            if (tierImage != null)
            {
                tierImageName.sprite = tierImage;
                tierImageBgLeft.color = tierImageBgRight.color = Manager<UIData>.Get().GetTierTitleColor(tierData);
            }
			
            imagesReady = tierImage != null;
        }        
    }

    /// <summary>
    /// Fires the promo pack's start event (the pack name in upper case replaces '$'), records the
    /// trigger level and start date, then shows the promo panel. Without a promotions instance it
    /// ends at once. Signal_OnHide stops it if its handle is set.
    /// </summary>
    IEnumerator RewardTriggerPromoCoroutine()
    {
        SoccerPromotions promo = SoccerPromotions.Instance;
        if (promo == null)
        {
            yield break;
        }

        bool resetBadge = false;
        if (resetBadge)
        {
            string eid = "$_BADGE_RESET_EVENT";
            eid = eid.Replace("$", GameManager.PromoPackName.ToUpper());
            promo.TriggerPromotionEvent(eid);
        }
        else
        {
            string pkg = string.Empty;
            pkg = "$_START_EVENT";
            pkg = pkg.Replace("$", GameManager.PromoPackName.ToUpper());
            promo.TriggerPromotionEvent(pkg);
        }

        //Save promo flags
        GameManager.Instance.SavePromoRewardTriggerDone(GameManager.PromoPackName, PlayerData.Instance.userData.level);
        GameManager.Instance.SavePromoStartDate(GameManager.PromoPackName);

        promo.ShowPromoPanel(GameManager.PromoPackName);
        yield break;
    }

    /// <summary>
    /// Guarded by careerButtonsShown, so Update can call it on every frame of the button stage. A
    /// win reveals continue; a loss reveals back, plus play again for single-player stages.
    /// </summary>
    private void ShowCareerContinue()
    {
        if (careerButtonsShown)
        {
            return;
        }

        if (won)
        {
            continueCareerButton.gameObject.SetActive(true);
        }
        else
        {
            if(isCareerSinglePlayer)
            {
                ShowPlayAgain();
            }
            btBackCareer.gameObject.SetActive(true);
        }

        careerButtonsShown = true;
    }

    /// <summary>
    /// Plays the notice used for both the slots-full and the one-more-victory cases; the caller
    /// writes the text before starting it.
    /// </summary>
    private IEnumerator ShowNoBagAnim()
    {
        yield return new WaitForSeconds(0.1f);

        noTimedBagAnimParent.gameObject.SetActive(true);

        noTimedBagAnimParent["anim_no_timed_bag_slots_anim"].speed = 2;
        noTimedBagAnimParent["anim_no_timed_bag_slots_anim"].time = 0;
        noTimedBagAnimParent.Play();
        // Plays forward at double speed, holds 0.5s, then reverses at triple speed. showBagDone is
        // set after a sixth of the clip.
        yield return new WaitForSeconds((noTimedBagAnimParent["anim_no_timed_bag_slots_anim"].length / 2)+0.5f);
        noTimedBagAnimParent["anim_no_timed_bag_slots_anim"].speed = -3;
        noTimedBagAnimParent["anim_no_timed_bag_slots_anim"].time = noTimedBagAnimParent["anim_no_timed_bag_slots_anim"].length;
        noTimedBagAnimParent.Play();
        yield return new WaitForSeconds(noTimedBagAnimParent["anim_no_timed_bag_slots_anim"].length / 6);
        showBagDone = true;

    }
    /// <summary>
    /// Sequence: fade in the panel, pop the bag with class particles, then fly it to the footer
    /// home icon while the glow pulses. showBagDone is set as the glow begins, so the buttons need
    /// not wait for the fade out.
    /// </summary>
    private IEnumerator ShowBagAnim()
    {
        // The icon starts from the cached position even when an earlier run was cut off before it
        // could restore it.
        timedBagAnimIcon.transform.position = timedBaginitialPos;
        GameAudioManager.Instance.PlaySound("menu_rew_questionmark_bag");
        float firstDelay = 0.75f;
        // When a level-up has just completed, the bag follows sooner: the first delay is 0.15s
        // instead of 0.75s.
        if (levelUp && levelUpCompleted)
        {
            firstDelay = 0.15f;
        }

        yield return new WaitForSeconds(firstDelay);
        // The sprite comes from the category of the last bag won, which also picks the particle
        // prefab further down.
        timedBagAnimIcon.sprite = Manager<UIData>.Get().GetTimedBadSprite(Manager<TimedBagManager>.Get().lastBagWon.data.Category);
        timedBagAnimPlaceholder.SetActive(true);
        timedBagAnimParent.gameObject.SetActive(true);

        timedBagAnimIcon.gameObject.SetActive(false);
        timedBagAnimShadow.gameObject.SetActive(false);
        timedBagAnimIcon.color = Color.clear;
        timedBagAnimTextParent.transform.localScale = Vector3.zero;

        // Fade in over 0.35s of TimeManager time: t counts down, so the alpha, 1 - t/duration,
        // climbs from 0 to 1.
        float duration = 0.35f;
        float t = duration;
        while (t >= 0)
        {
            t -= TimeManager.deltaTime;
            timedBagAnimParent.alpha = 1f - (t / duration);
            yield return null;
        }

        yield return new WaitForSeconds(0.35f);

        // The icon and its shadow then pop in over 0.08s while the icon's own Animation plays.
        duration = 0.08f;
        t = duration;

        timedBagAnimIcon.GetComponent<Animation>().Play();
        timedBagAnimIcon.gameObject.SetActive(true);
        timedBagAnimShadow.gameObject.SetActive(true);
        Color      before = timedBagAnimShadow.color;

        while (t >= 0)
        {
            t -= TimeManager.deltaTime;

            timedBagAnimIcon.color = Color.Lerp(Color.clear, Color.white, 1f - (t / duration));
            timedBagAnimShadow.color = Color.Lerp(Color.clear, before, 1f - (t / duration));
            yield return null;
        }

        
        // The name and title texts are scaled up once the bag is fully visible, and shrink back to
        // zero before the flight.
        timedBagAnimTextParent.transform.localScale = Vector3.one;

        timedBagAnimPlaceholder.SetActive(false);

        thisBagParticle = null;

        GameAudioManager.Instance.PlaySound("menu_rew_bag_light");

        switch (Manager<TimedBagManager>.Get().lastBagWon.data.Category)
        {
            case BagData.BagCategory.timedCommon:
                
                if (timedBag_CommonParticlePrefab != null)
                    thisBagParticle = Instantiate(timedBag_CommonParticlePrefab, timedBagsParticles);
                break;
            case BagData.BagCategory.timedPremium:
                
                if (timedBag_PremiumParticlePrefab != null)
                    thisBagParticle = Instantiate(timedBag_PremiumParticlePrefab, timedBagsParticles);
                break;
            case BagData.BagCategory.timedVip:
                
                if (timedBag_VipParticlePrefab != null)
                    thisBagParticle = Instantiate(timedBag_VipParticlePrefab, timedBagsParticles);
                GameAudioManager.Instance.PlaySound("menu_career_crowd");
                GameAudioManager.Instance.PlaySound("goal_sound", 0.5f);
                break;
        }

        // Particles play only while the chat button is visible.
        if(thisBagParticle != null && chatMenu.btShowChat.activeInHierarchy)
        {
            thisBagParticle.transform.localPosition = Vector3.zero;
            thisBagParticle.transform.localRotation = Quaternion.identity;
            thisBagParticle.Play();
        }
        
        // The particles run for 0.5s and are then stopped and removed.
        yield return new WaitForSeconds(0.5f);

        
        if(thisBagParticle != null)
        {
            thisBagParticle.Stop();
            GameUtils.DestroyChildrenRecursive(thisBagParticle.transform);
            Destroy(thisBagParticle);
            thisBagParticle = null;    
        }
        

        // The shadow then fades back to transparent over 0.3s.
        duration = 0.3f;
        t = duration;


        while (t >= 0)
        {
            t -= TimeManager.deltaTime;
            timedBagAnimShadow.color = Color.Lerp(before, Color.clear, 1f - (t / duration));
            yield return null;
        }

		timedBagAnimTextParent.transform.localScale = Vector3.zero;

        Transform endState = timedBagFinalPositionPlaceholder;

        timedBagFinalGlow.gameObject.SetActive(true);
        timedBagFinalGlow.alpha = 0f;
        timedBagFinalIcon.transform.localScale = Vector3.one;

        // The flight to the footer lasts 0.6s. The glow starts at 65%, that is at 0.39s. Over the
        // remaining 0.21s the Home icon grows to 1.5x, the glow fades in and the bag fades out.
        duration = 0.6f;
        t = 0;
        Vector3 startScale = timedBagAnimIcon.transform.localScale;
        Vector3 startPos = timedBaginitialPos;
        Color startColor = timedBagAnimBg.color;
        float glowAnimStart = duration * 0.65f;

        GameAudioManager.Instance.PlaySound("menu_rew_bag_bounce");
        Vector3 finalScale = new Vector3(0.2f, 0.2f, 0.2f);

        while (t < duration)
        {
            t += TimeManager.deltaTime;

            timedBagAnimIcon.transform.position = Vector3.LerpUnclamped(startPos, endState.position, timedBagMovementCurve.Evaluate(t / duration));
            timedBagAnimIcon.transform.localScale = Vector3.LerpUnclamped(startScale,finalScale, timedBagScaleCurve.Evaluate(t / duration));
            // The background fades at half the rate of the movement, so it reaches only the
            // curve's value at 0.5 when the flight ends. Its color is restored after the
            // animation.
            timedBagAnimBg.color = Color.Lerp(startColor, Color.clear, timedBagMovementCurve.Evaluate(t / (duration*2)));

            if (t >= glowAnimStart)
            {
                timedBagFinalIcon.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.5f, 1.5f, 1.5f), (t - glowAnimStart) / (duration - glowAnimStart));
                timedBagFinalGlow.alpha = Mathf.Lerp(0f, 1f,(t - glowAnimStart) / (duration - glowAnimStart));
                timedBagAnimIcon.color = Color.Lerp(Color.white, Color.clear, (t - glowAnimStart) / (duration - glowAnimStart));
			}

            yield return null;
        }

        GameAudioManager.Instance.PlaySound("menu_rew_bag_house");

        t = 0;
        duration = 0.5f;

        showBagDone = true;

        while (t < duration)
        {
            t += TimeManager.deltaTime;

            timedBagFinalGlow.alpha = Mathf.Lerp(1f, 0f, t / duration);
            timedBagFinalIcon.transform.localScale = Vector3.Lerp(new Vector3(1.5f, 1.5f, 1.5f), Vector3.one, t / duration);
            yield return null;
        }

        // Restores the icon, background and shadow, so the next run starts from the same state.
        timedBagAnimBg.color = startColor;
        timedBagAnimIcon.transform.position = startPos;
        timedBagAnimIcon.transform.localScale = startScale;
        timedBagAnimShadow.color = before;

        timedBagAnimPlaceholder.SetActive(true);
        timedBagAnimParent.gameObject.SetActive(false);

        showBagDone = true;
    }

    /// <summary>
    /// Fires MATCH_FINISHED, then MATCH_WON or MATCH_LOST, each plain and with the tier id in place
    /// of '$'. Penalty-kick tiers add AD_ variants and target-race tiers add SH_ variants. A won
    /// target-race match in tier 7 fires MATCH_FINISHED, MATCH_FINISHED_7, SH_MATCH_FINISHED,
    /// SH_MATCH_FINISHED_7, MATCH_WON, MATCH_WON_7, SH_MATCH_WON and SH_MATCH_WON_7.
    /// </summary>
    private void TriggerEndMatchPromotionEvents()
    {
        if (SoccerTierPromotions.Instance != null && !GameManager.isInSpecialEventMode && won)
        {
            SoccerTierPromotions.Instance.OnMatchWon(tierData.TierId);
        }

        SoccerPromotions promo = SoccerPromotions.Instance;
        if (promo != null)
        {
            promo.TriggerPromotionEvent ("MATCH_FINISHED");
            string eid = "MATCH_FINISHED_$";
            eid = eid.Replace("$", tierData.id.ToString());
            promo.TriggerPromotionEvent (eid);
            
            if (tierData.gameplayType == GameManager.GameplayTypes.Penaltykick)
            {				
				promo.TriggerPromotionEvent("AD_MATCH_FINISHED");
				eid = "AD_MATCH_FINISHED_$";
				eid = eid.Replace("$", tierData.id.ToString());
				promo.TriggerPromotionEvent(eid);
				
            }else if (tierData.gameplayType == GameManager.GameplayTypes.TargetRace)
            {		
				promo.TriggerPromotionEvent("SH_MATCH_FINISHED");
				eid = "SH_MATCH_FINISHED_$";
				eid = eid.Replace("$", tierData.id.ToString());
				promo.TriggerPromotionEvent(eid);
            }

            if (won)
            {
                promo.TriggerPromotionEvent ("MATCH_WON");
                eid = "MATCH_WON_$";
                eid = eid.Replace("$", tierData.id.ToString());
                promo.TriggerPromotionEvent (eid);
                
                if (tierData.gameplayType == GameManager.GameplayTypes.Penaltykick)
                {
					promo.TriggerPromotionEvent("AD_MATCH_WON");
					eid = "AD_MATCH_WON_$";
					eid = eid.Replace("$", tierData.id.ToString());
					promo.TriggerPromotionEvent(eid);
                }else if (tierData.gameplayType == GameManager.GameplayTypes.TargetRace)
                {
					promo.TriggerPromotionEvent("SH_MATCH_WON");
					eid = "SH_MATCH_WON_$";
					eid = eid.Replace("$", tierData.id.ToString());
					promo.TriggerPromotionEvent(eid);
                }	
            }
            else
            {
                promo.TriggerPromotionEvent ("MATCH_LOST");
                eid = "MATCH_LOST_$";
                eid = eid.Replace("$", tierData.id.ToString());
                promo.TriggerPromotionEvent (eid);
				
				if (tierData.gameplayType == GameManager.GameplayTypes.Penaltykick)
                {
					promo.TriggerPromotionEvent("AD_MATCH_LOST");
					eid = "AD_MATCH_LOST_$";
					eid = eid.Replace("$", tierData.id.ToString());
					promo.TriggerPromotionEvent(eid);
                }else if (tierData.gameplayType == GameManager.GameplayTypes.TargetRace)
                {
					promo.TriggerPromotionEvent("SH_MATCH_LOST");
					eid = "SH_MATCH_LOST_$";
					eid = eid.Replace("$", tierData.id.ToString());
					promo.TriggerPromotionEvent(eid);
                }				
            }
        }
    }

    /// <summary>
    /// Requests a promo system restart, then fires the generic level-up event, one carrying the
    /// reached level and the even or odd variant. Reaching level 12 fires PLAYER_LEVEL_UP,
    /// PLAYER_LEVEL_UP_12 and PLAYER_EVEN_LEVEL_UP.
    /// </summary>
    private void TriggerLevelUpPromotionEvents()
    {
        SoccerPromotions.Instance.RequestPromoSystemRestart ();
        SoccerPromotions promo = SoccerPromotions.Instance;
        if (promo != null)
        {
            promo.TriggerPromotionEvent ("PLAYER_LEVEL_UP");
            string eid = "PLAYER_LEVEL_UP_$";
            eid = eid.Replace("$", levelUpValue.ToString());
            promo.TriggerPromotionEvent (eid);
            promo.TriggerPromotionEvent (levelUpValue % 2 == 0 ? "PLAYER_EVEN_LEVEL_UP" : "PLAYER_ODD_LEVEL_UP");
        }
    }

    /// <summary>
    /// Entry point for callers that have no UIPage argument; it passes the UIPage component found
    /// on this object.
    /// </summary>
    public void OnShow()
    {
		
		Signal_OnShow(GetComponent<UIPage>());
    }

    /// <summary>
    /// Runs on every showing. It resets per-match state and starts the sequence that Update then
    /// plays.
    /// </summary>
    void Signal_OnShow(UIPage page)
    {
        // Chat is switched on here, and OnDisable switches it off again.
        Manager<AppStateManager>.Get().ChangeState(StateManagement.State.RewardPage);
        Manager<ChatManager>.Get().ChatActive = true;
        UIBackgroundController.Instance.ResumeRendering();

        CanUnloadBundles = true;
        // The event progress panel starts in its disabled state. The button stage later plays
        // normal, no_next or finished on it.
        specialEventProgress.transform.parent.GetComponent<Animator>().Play("disabled");
        specialEventIsPlayable = false;


        // The bag icon's start position is cached once, on the first showing. ShowBagAnim moves
        // the icon and resets it back to this position.
        if(!pageInitialized)
        {
            PageInitialize();
        }

        AssetBundleDownloadsManager.ResumeAssetBundles();

        tierPanelRoot.SetActive(true);
        tierPanelForEventsRoot.SetActive(false);
        // Profile access stays off until the winner stage in Update enables it according to
        // BotProfileCreator.enableOpponentProfile.
        opponentProfileButton.interactable = false;
        botUserData = null;
        careerButtonsShown = false;
        startGameplayTimer = -1.0f;


        GameManager.Instance.SetupForOffgame();

        if (UIFader.IsActive())
        {
            UIFader.FadeToTransparent(fadeTime, 0f);
        }

        ((FooterHandlerInterface) this).Setup();
        isOpeningBagPage = false;
        UICareer3DPage.FromReward = true;

        if (GameManager.isInCareerMode)
        {
            // Career progress is updated with the server's win flag and the stars won before the
            // health UI is attached and starts updating.
            Manager<Career3DManager>.Get().UpdateCareerUpdateData(GameManager.Instance.CurrentCareerStageData,
                ServerConnection.Instance.CurrentEndGameStatus.GetGameWon(),
                GameManager.Instance.CurrentCareerStageData.starsWon);
            UIRoot.Instance.careerHealthUI.Attach(healthBarAnchor, Vector3.zero);
            UIRoot.Instance.careerHealthUI.EnableHealthUpdate(true);
        }

        // Rematch is offered only in friend challenges or once the timed-bag tutorial is done.
        canShowRematch = Manager<PlayWithFriendsManager>.Get().ChallengeActive ||
                         Manager<TutorialManager>.Get().GetStateDone(typeof(OpenTimedBagsTutorial));

        //Setup page elements
        continuePressed = false;

        //Configure Players
        playerPanelGO.SetActive(true);
        // Both panels' animations are reset and stopped, so they do not continue from the previous
        // showing.
        var playerAnimation = playerPanelGO.GetComponent<Animation>();
        GameUtils.Reset(playerAnimation);
        playerAnimation.Stop();

        OpponentGO.SetActive(true);
        versusImg.gameObject.SetActive(true);	
        var opponentAnimation = OpponentGO.GetComponent<Animation>();
        GameUtils.Reset(opponentAnimation);
        opponentAnimation.Stop();

        playerPanelSingleplayerGO.SetActive(false);


        //Stops gameplay camera
        Manager<Soccer.GameplayManager>.Get().GetStateData().cameraManager.cam.enabled = false;

        //Remove waiting panel in case we are returning after some match making.
        UIRoot.Instance.RemoveWaitingMiniPanel();
        BasketballPopupPriorityManager.Instance.ResetHightPriorityPopup();

		careerTriedAgain = false;
        
        tierData = GameManager.Instance.CurrentTierData;

        // Only Winner counts as won. Any other end status, such as a draw or disconnect, is
        // treated as a loss.
        ServerConnection.EndGameStatus endGameStatus = ServerConnection.Instance.CurrentEndGameStatus.status;
        won = endGameStatus == ServerConnection.EndGameStatus.Winner ? true : false;        

        shareOnTwitterBtn.interactable = true;
        shareOnFacebookBtn.interactable = true;

        winnerFx.gameObject.SetActive(false);
        winnerFxTimer = -1.0f;

        // A fake refusal still pending from the previous match is cancelled, so it cannot appear
        // over this one.
        if (showOpponentRefuseRematchBalloonCoroutine != null)
        {
            StopCoroutine(showOpponentRefuseRematchBalloonCoroutine);
        }
        showOpponentRefuseRematchBalloonCoroutine = null;

        Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder, false);
        if (GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            tierPanelRoot.SetActive(false);
            tierPanelForEventsRoot.SetActive(true);
        }
        // The order matters: interface updates are enabled to push the starting values, then
        // disabled at once so later AddSoftCurrency calls don't jump the bar before the animation
        // runs.
        Manager<CurrencyBarManager>.Get().SetUpdateInterfaceEnabled(true).SetLerpingActiveForBoth(false)
            .CurrencyBar.UpdateInterface(GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent() && GameManager.receivedSpecialEventReward);

        // Hard currency keeps lerping, both currency buttons are disabled, and any running soft or
        // hard count animation is stopped before the fee stage starts its own.
        Manager<CurrencyBarManager>.Get().SetUpdateInterfaceEnabled(false).SetButtonActiveForBoth(false).CurrencyBar.LerpingHardCurrencyEnabled = true;
        Manager<CurrencyBarManager>.Get().CurrencyBar.StopSoftCurrencyAnim();
        Manager<CurrencyBarManager>.Get().CurrencyBar.StopHardCurrencyAnim();
        

        // This is the coin total before this match's prize. When a special-event reward was
        // already applied, the pre-reward value (prevSoftCurrency) is used so the bar can animate
        // up from it. The coin animation and OnCollectLevelUpReward both add to this baseline.
        cashOnEnter = (OuLong)(GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent() && GameManager.receivedSpecialEventReward ? PlayerData.Instance.userData.prevSoftCurrency.Value : PlayerData.Instance.userData.softCurrency.Value);
        // Gold has no pre-reward variant. OnCollectLevelUpReward adds level-up gold on top of this
        // snapshot.
        goldOnEnter = PlayerData.Instance.userData.hardCurrency.Value;

        // The flag is consumed here, so a later showing of the page uses the live softCurrency
        // instead.
        GameManager.receivedSpecialEventReward = false;

        // The bar is set to the cached pre-match ratio now, before any prize or exp stage runs.
        InitializeExpBar();
        //Reward currencies
        cashPrize = 0;
        if (won)
        {
            // Career wins pay the stage's winPrize; tier wins pay GetTierPrizeWithTaxes.
            cashPrize = GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.winPrize : tierData.GetTierPrizeWithTaxes();

            if (cashPrize != 0)
            {
                // The prize is credited at once. The currency bar, with interface updates disabled
                // above, only catches up visually during the fee animation.
                PlayerData.Instance.AddSoftCurrency(cashPrize);
            }
            
            GameManager.Instance.PlayedInCurrentCompetition = true;
        }
        else
        {
            // On a loss the stake is the entry fee. Only the part given by the loss ball bonus is
            // deducted. The bonus is a percentage: entryFee 200 with a bonus of 25 takes
            // round(200/100*25) = 50 coins. Friend challenges use a bonus of 0, so nothing is
            // taken.
            cashPrize = GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.entryFee : tierData.entryFee;

            // Friend challenges have no loss bonus.
            float lossBonus = (Manager<PlayWithFriendsManager>.Get().ChallengeActive) ? 0f : Manager<BallsBonuses>.Get().GetBallBonusValueByType(BallsBonuses.BallBonusType.loss);
            int finalValue = Mathf.RoundToInt((float)cashPrize / 100f * lossBonus);

            if (cashPrize != 0)
            {
                PlayerData.Instance.AddSoftCurrency(-finalValue);
            }

            // On a loss the bar is set straight to the reduced balance, because the fee stage only
            // counts coins up when the player has won.
            Manager<CurrencyBarManager>.Get().CurrencyBar.SetSoftCurrencyValue(PlayerData.Instance.userData.softCurrency.Value);
        }

        //Setup logo
        if (PlayerData.Instance.avatarReceived)
        {
            SetupAvatarImage(PlayerData.Instance.userData.avatar);
        }
        else
        {
            SetupAvatarImage(Manager<UIData>.Get().DefaultAvatarSprite);
        }
        SetupPlayerOfficialKitLogo();
        SetupLevelVisibility(ConfigurationManager.Instance.ShowPlayerLevelInMatchMaking());

        // Without player data, both fields show placeholder dashes until OnPlayerDataReceived
        // fills them in.
        if (PlayerData.Instance.dataPlayerReady)
        {
            tfPlayerName.text = PlayerData.Instance.userData.diplay_name;      
            if (!levelUp)
            {
                tfPlayerLevel.text = PlayerData.Instance.userData.level.ToString();
            }
        }
        else
        {
            tfPlayerName.text = "---";
            tfPlayerLevel.text = "-";
        }

        //Hide contiune / try again buttons
        continueCareerButton.gameObject.SetActive(false);
        btBackCareer.gameObject.SetActive(false);
        

        //Setup opponent
        tfOpponentName.text = TurnManager.Instance.OpponentName;
        tfOpponentLevel.text = TurnManager.Instance.VisibleOpponentLevel.ToString();

        SetupOpponentAvatarImage(TurnManager.Instance.OpponentAvatarSprite);
        SetupOpponentOfficialKitLogo();

        // rewardElements and the two medal handlers belong to the background controller's reward
        // object. Start fetches them too; they are looked up here again only while still null.
        if (rewardElements == null)
        {
            rewardElements = UIBackgroundController.Instance.rewardElementsGO.GetComponent<UIRewardElements>();
        }

        if(multiplayerMedals == null)
        {
            multiplayerMedals = rewardElements.multiplayerGo.GetComponentInChildren<MedalAnimationHandler>();
        }

        if(singleplayerMedals == null)
        {
            singleplayerMedals = rewardElements.GetComponent<MedalAnimationHandler>();
        }

        rewardElements.gameObject.SetActive(true);
        multiplayerMedals.Stop();
        singleplayerMedals.Stop();

        rewardElements.tfPlayerPointsLabel.text = LocalizationManager.Instance.GetLocaleString("your_score");

        isCareerSinglePlayer = false;
        if (GameManager.isInCareerMode)
        {
            continueCareerButton.gameObject.SetActive(false);
            btBackCareer.gameObject.SetActive(false);

            CareerManager.CareerStageTypes stageType = GameManager.Instance.CurrentCareerStageData.stageType;

            bool isCareerMultiPlayer = stageType == CareerManager.CareerStageTypes.multi;
            isCareerSinglePlayer = stageType == CareerManager.CareerStageTypes.single;            

            rewardElements.SetTitleTexts(won);

            if (isCareerMultiPlayer)
            {
                UI3DManager.Get().ShowScene("RewardPage_multiPlayer");
                multiplayerMedals.GoldMedal.gameObject.SetActive(true);
                multiplayerMedals.SilverMedal.gameObject.SetActive(true);
                multiplayerMedals.BronzeMedal.gameObject.SetActive(true);
                multiplayerMedals.MedalBackground.gameObject.SetActive(true);

                multiplayerMedals.PlayMedalsAnimation(GameManager.Instance.CurrentCareerStageData.stars, GameManager.Instance.CurrentCareerStageData.starsWon, 1f);

                rewardElements.multiplayerGo.SetActive(true);
                rewardElements.singleplayerGo.SetActive(false);

                // Real opponents show the server's end-game points, and bot matches use the ingame
                // page's hit counters. A space pads the one-digit side when the other has two
                // digits: 7 against 12 reads " 7 - 12", and 12 against 7 reads "12 -  7".
                if (!GameManager.BotEnabled)
                {
                    rewardElements.tfPointsMulti.text = (ServerConnection.Instance.CurrentEndGameStatus.playerPoints < 10 && ServerConnection.Instance.CurrentEndGameStatus.opponentPoints >= 10 ? " " : string.Empty) + 
                                                        ServerConnection.Instance.CurrentEndGameStatus.playerPoints.Value.ToString() + " - " +
                                                        (ServerConnection.Instance.CurrentEndGameStatus.playerPoints >= 10 && ServerConnection.Instance.CurrentEndGameStatus.opponentPoints < 10 ? " " : string.Empty) +
                                                        ServerConnection.Instance.CurrentEndGameStatus.opponentPoints.Value.ToString();
                }
                else
                {
                    rewardElements.tfPointsMulti.text = (UIRoot.Instance.IngamePage.PlayerHits < 10 && UIRoot.Instance.IngamePage.OpponentHits >= 10 ? " " : string.Empty) +
                                                        UIRoot.Instance.IngamePage.PlayerHits.ToString() + " - " +
                                                        (UIRoot.Instance.IngamePage.PlayerHits >= 10 && UIRoot.Instance.IngamePage.OpponentHits < 10 ? " " : string.Empty) +
                                                        UIRoot.Instance.IngamePage.OpponentHits.ToString();
                }
                rewardElements.matchPointsMultiGo.SetActive(true);
                rewardElements.matchPointsSingleGo.SetActive(false);
            }
            else if (isCareerSinglePlayer)
            {
                rewardElements.multiplayerGo.SetActive(false);
                rewardElements.singleplayerGo.SetActive(true);

                if (Manager<Soccer.GameplayManager>.Get().GetStateData().miniGameType == Soccer.GameplayManager.MiniGameType.Goalkeeper)
                {
                    UI3DManager.Get().ShowScene("RewardPage_singlePlayer_goalkeeper");
                }
                else
                {
                    UI3DManager.Get().ShowScene("RewardPage_singlePlayer");
                }

                singleplayerMedals.Initialize(GameManager.Instance.CurrentCareerStageData.stars, GameManager.Instance.CurrentCareerStageData.starsWon, GameManager.Instance.CurrentCareerStageData.StarsDataList);
                singleplayerMedals.autoPlay = true;
                singleplayerMedals.PlayBackgroundAnimation();

                string totalPoints = GameManager.Instance.PlayerHits.ToString();

                rewardElements.tfSinglePlayerPoints.text = totalPoints;

                rewardElements.matchPointsSingleGo.SetActive(false);
                rewardElements.matchPointsSingleGo.SetActive(true);

                playerPanelSingleplayerGO.SetActive(false);
                playerPanelGO.SetActive(false);

                playerAnimation = playerPanelGO.GetComponent<Animation>();
                playerAnimation.Rewind();
                playerAnimation.Play("RewardPlayerPanelAnim");
                playerAnimation.Stop();
            }
        }
        else
        {
            multiplayerMedals.GoldMedal.gameObject.SetActive(false);
            multiplayerMedals.SilverMedal.gameObject.SetActive(false);
            multiplayerMedals.BronzeMedal.gameObject.SetActive(false);
            multiplayerMedals.MedalBackground.gameObject.SetActive(false);

            UI3DManager.Get().ShowScene("RewardPage_multiPlayer");

            rewardElements.multiplayerGo.SetActive(true);
            rewardElements.matchPointsMultiGo.SetActive(true);

            rewardElements.singleplayerGo.SetActive(false);
            rewardElements.matchPointsSingleGo.SetActive(false);

            // Outside career the second pad is added after the opponent's score, so 12 against 7
            // reads "12 - 7 ".
            rewardElements.tfPointsMulti.text = (UIRoot.Instance.IngamePage.PlayerHits < 10 && UIRoot.Instance.IngamePage.OpponentHits >= 10 ? " " : string.Empty) + 
                                                    UIRoot.Instance.IngamePage.PlayerHits.ToString() + " - " + 
                                                    UIRoot.Instance.IngamePage.OpponentHits.ToString() +
                                                    (UIRoot.Instance.IngamePage.PlayerHits >= 10 && UIRoot.Instance.IngamePage.OpponentHits < 10 ? " " : string.Empty);

            // The title names the mode: shooting race for TargetRace tiers, free kicks for every
            // other gameplay type.
            string title = tierData.gameplayType == GameManager.GameplayTypes.TargetRace ? "menu_shooting_race" : "menu_free_kicks";
            rewardElements.tfTitleMultiplayer.text = LocalizationManager.Instance.GetLocaleString(title);
        }


        //Exibe ou oculta oponent e presentes valor ou rematch
        OpponentGO.SetActive(!isCareerSinglePlayer);
        versusImg.gameObject.SetActive(!isCareerSinglePlayer);
        jackpotGo.SetActive(!isCareerSinglePlayer);
        // The jackpot shows the full win prize even on a loss, and the fee stage then counts it
        // down toward whichever avatar won.
        tfJackpot.text = StringUtils.FormatGroupSeparator(GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.winPrize : tierData.GetTierPrizeWithTaxes());


        // Returning from another page (justReturned) keeps the existing animation state. It skips
        // the whole intro sequence and all flag resets below, so the flags keep their values from
        // the first showing.
        if (justReturned)
        {
            SetupElements(false);
            justReturned = false; 
            return;
        }

        // Start of the timeline: the winner banner and the fee stage measure their delays from
        // this moment.
        enterTimer = TimeManager.time;
        feeTimer = -1.0f;

        //Share
        showShareBtnsDone = false;
        shareGo.SetActive(false);

        //Rematch
        rematchGo.SetActive(false);
        playAgainGo.SetActive(false);
        btBackStandard.gameObject.SetActive(false);

        //Player Winner
        winnerDone = false;
        // The rays of both winner banners rotate their root at half speed.
        winnerRaysPlayerAnimation.transform.Find("root").GetComponent<Animation>()["rot_loop"].speed = 0.5f;
        winnerRaysPlayerAnimation.gameObject.SetActive(false);

        winnerAnimTimer = -1;
        winnerPlayerAnimation[winnerPlayerAnimation.clip.name].normalizedTime = 0f;
        winnerPlayerAnimation.Sample();
        winnerPlayerAnimation.gameObject.SetActive(false);

        tfWinnerPlayer.text = LocalizationManager.Instance.GetLocaleString("reward_winner");

        //Opponent Winner
        winnerRaysOpponentAnimation.transform.Find("root").GetComponent<Animation>()["rot_loop"].speed = 0.5f;
        winnerRaysOpponentAnimation.gameObject.SetActive(false);

        winnerOpponentAnimation[winnerOpponentAnimation.clip.name].normalizedTime = 0f;
        winnerOpponentAnimation.Sample();
        winnerOpponentAnimation.gameObject.SetActive(false);

        tfWinnerOpponent.text = LocalizationManager.Instance.GetLocaleString("reward_winner");

        //Balloons
        careerRetryRequested = false;
        rematchStartRequested = false;
        rematchPlayerRequested = false;
        // The balloon Animation references are looked up by path on every full showing.
        balloonPlayerRematchAnim = transform.Find("content/Balloons/balloonRematch").GetComponent<Animation>();
        balloonPlayerRematchAnim.gameObject.SetActive(false);

        rematchOpponentRequested = false;
        balloonOpponentRematchAnim = transform.Find("content/Balloons/balloonOpponentRematch").GetComponent<Animation>();
        balloonOpponentRematchAnim.gameObject.SetActive(false);

        rematchOpponentRefused = false;
        balloonOpponentRefusedAnim = transform.Find("content/Balloons/balloonOpponentRefuse").GetComponent<Animation>();
        balloonOpponentRefusedAnim.gameObject.SetActive(false);

        balloonPlayerRematchAnim.transform.Find("tfValue").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("reward_balloon_rematch_player");
        balloonOpponentRematchAnim.transform.Find("tfValue").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("reward_balloon_rematch_opponent");
        balloonOpponentRefusedAnim.transform.Find("tfValue").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("reward_balloon_rematch_refused");

        tfRematchBtnLabel.text = LocalizationManager.Instance.GetLocaleString("reward_rematch");
        tfShareOnFacebookBtnLabel.text = LocalizationManager.Instance.GetLocaleString("menu_share");
        tfShareOnTwitterBtnLabel.text = LocalizationManager.Instance.GetLocaleString("menu_share");

        //Flyers
        returningFromShop = false;
        flyerExp.SetActive(false);
        flyerLevelUp.SetActive(false);
        

        //Calculate prizes

        if (!isCareerSinglePlayer)
        {
            float xpBonus = 0;
            xpBonus = Manager<BallsBonuses>.Get().GetBallBonusValueByType(BallsBonuses.BallBonusType.xp) /100f;

            if (won)
            {
                // The xp bonus is a percentage applied on top of the tier reward. rewardXpWin 40
                // with a bonus of 10 gives 40 + 4 = 44.
                float result = tierData.rewardXpWin + (tierData.rewardXpWin * xpBonus);

                expPoints = Mathf.RoundToInt(result);
            }
            else
            {
                // A loss uses rewardXpLoss with the same bonus: rewardXpLoss 15 with a bonus of 20
                // gives 15 + 3 = 18.
                float result = tierData.rewardXpLoss + (tierData.rewardXpLoss * xpBonus);

                expPoints = Mathf.RoundToInt(result);
            }
        }
        else
        {
            // Single-player career stages grant no exp, so the exp bar and level-up flow never
            // start for them.
            expPoints = 0;
        }

        int xpToNextLevel = ConfigurationManager.Instance.GetXPToNextLevel();
        // Level-up is predicted from the xp still missing against the earned exp. For example,
        // xpToNextLevel 500 with userData.xp 450 and expPoints 60 gives 50 <= 60, so levelUp is
        // true. An exact hit (50 needed, 50 earned) also counts as a level-up.
        levelUp = xpToNextLevel - PlayerData.Instance.userData.xp <= expPoints;

        //Extra life in tournament
        extraLifeInTournament = false;
        extraLifeInTournamentPopupShown = false;

        //SE Section
        isSpecialEvent = GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent();
        bool   specialEventWasPlayingAtStart = isSpecialEvent && 
                                               Manager<SpecialEventsManager>.Get().GetActiveEvent().WasPlayingBefore();
        bool   specialEventIsPlaying = isSpecialEvent && 
                                       Manager<SpecialEventsManager>.Get().GetActiveEvent().IsPlaying();
        // The progress panel appears only for an event being played now or at match start, and
        // never in career or friend challenges. Back and footer actions are blocked until it has
        // been shown.
        shouldShowSpecial = isSpecialEvent && (specialEventWasPlayingAtStart || specialEventIsPlaying)
                && !GameManager.isInCareerMode && !GameManager.wasInCareerModeBefore && !PlayWithFriendsManager.Instance.ChallengeActive;
        specialShown = false;
        canSkipSpecialEventAnimation = false;

        // The level-up progress flags restart for the new match before any of its timers can be
        // scheduled.
        levelUpPopupShown = false;
        levelUpCompleted = false;

        showLevelUpFlyerTime = -1.0f;
        showLevelUpPopupTime = -1.0f;
        showSkillsInviteTime = -1.0f;
        
        if (levelUp)
        {
            // levelUpValue is the level being reached. Config lookups below use levelUpValue - 1,
            // the level being left.
            levelUpValue = PlayerData.Instance.userData.level + 1;

            // The bag for reaching the level is added to the owned bags at once. The config value
            // is compared in lower case; "none" or any unknown value grants nothing.
            string bagTypeReward = ConfigurationManager.Instance.GetLevelUpBagPrize(levelUpValue - 1).ToLower();
            switch (bagTypeReward)
            {
                case "common":
                    PlayerData.Instance.UpdateBagsOwned(
                        ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.common).id, 1);
                    break;
                case "premium":
                    PlayerData.Instance.UpdateBagsOwned(
                        ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.premium).id, 1);
                    break;
                case "vip":
                    PlayerData.Instance.UpdateBagsOwned(
                        ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.vip).id, 1);
                    break;
                case "none":
                default:
                    break;
            }

            btBackCareer.gameObject.SetActive(false);
            continueCareerButton.gameObject.SetActive(false);
        }
        else
        {
            // Without a level-up the list is reset to empty, so OnLevelUpCompleted takes its else
            // branch and sets levelUpCompleted. With a level-up the list is left as it stands.
            unlockedBalls = new List<BallJsonData>();
        }

        if (FooterBarStandard != null)
        {
            FooterBarStandard.SetActive(!GameManager.isInCareerMode);
            FooterBarCareer.SetActive(GameManager.isInCareerMode);
        }

        tfContinueCareer.text = LocalizationManager.Instance.GetLocaleString("menu_continue");
        tfPlayAgainCareer.text = LocalizationManager.Instance.GetLocaleString("menu_try_again");

        //Show feedbacks
        anim.SetBool("showMatchPoints", false);
        // The match-points bool is cleared before the enter clip, so the points appear only when
        // the fee stage ends or, for prize-free tiers, at once.
        anim.Play("RewardEnter");

        // With no prize there is no coin transfer, so the fee stage is skipped outright.
        // Single-player career never has one either.
        feeDone = isCareerSinglePlayer || tierData.prize == 0;

        // The prize-free path never reaches the branch at the end of the fee stage that schedules
        // the level-up timers, so they are scheduled here instead.
        if (tierData.prize == 0)
        {
            jackpotGo.SetActive(false);
            rewardElements.matchPointsMultiGo.SetActive(true);

            if (levelUp)
            {
                showLevelUpFlyerTime = TimeManager.time + 0.9f;
                showLevelUpPopupTime = TimeManager.time + 2f;
            }
            anim.SetBool("showMatchPoints", true);
        }

        // Called directly here. If the image is still missing, Update retries it.
        SetupTierLogo();

        //Request user information to ensure that we have updated data when access avatar logo.
        ServerConnection.Instance.GetUserInfo();

        Canvas bg = UIRoot.Instance.GetComponent<Canvas>();
        Vector2 bt = bg.GetComponent<RectTransform>().sizeDelta;

        ServerConnection.Instance.CheckChatMsgOutsideReward();

        if (SoccerRateIt.Instance != null)
        {
            SoccerRateIt.Instance.OnMatchFinished(won && (!ServerConnection.Instance.OpponentDisconnect));
        }

        SoccerAnalyticsEvents.Instance.OnUIRewardEnter();

        // The promo reward trigger is checked only without a level-up, so a level-up match never
        // arms it.
        promoRewardTrigger = false;
        if (!levelUp)
        {
            promoRewardTrigger = GameManager.Instance.CheckPromoRewardTrigger();
        }


        

        rematchInsufficientFounds = false;
        // The invite-friend flag is considered only for a win when the rate-it prompt would not be
        // shown. The player must also be logged in, the popup enabled in the config and the level
        // at or above its minimum.
        if (won && !SoccerRateIt.Instance.RateItWouldBeShow())
        {
            bool playerLoggedIn = PlayerData.Instance.loginData.realm != create_session.realm_enum.anon;
            if (playerLoggedIn)
            {
                if (ConfigurationManager.Instance.IsInviteFriendPopupEnabled())
                {
                    if (PlayerData.Instance.userData.level >= ConfigurationManager.Instance.GetInviteFriendPopupLevelMin())
                    {
                        //Trigger invite friend popup acording to the configuration
                        bool popup = false;
                        // when starts as now and is replaced through ref when a last invite date
                        // is stored. With inviteFriendsDays 3 and a last invite two days ago, no
                        // popup is flagged.
                        DateTime when = DateTime.Now;
                        if (GameManager.Instance.GetLastFacebookFriendsInviteDate(ref when))
                        {
                            // Invite again only after the configured day count since the last
                            // invite. With no recorded invite date, always invite.
                            if (GameUtils.ComputeDayPassed(when, DateTime.Now) >= ConfigurationManager.Instance.GetGeneralParameter("inviteFriendsDays", 1))
                            {
                                popup = true;
                            }
                        }
                        else
                        {
                            popup = true;
                        }

                        if (popup)
                        {
                            GameManager.ShowFacebookFriendsInvite = true;
                        }
                    }
                }
            }
        }

        if(won)
        {
            bool isAnon = PlayerData.Instance.loginData.realm == create_session.realm_enum.anon;
            // Despite its name, this flag is true when no Facebook id is stored.
            bool fbIdSaved = PlayerPrefs.GetString(ServerConnection.tokenFBID, string.Empty) == string.Empty;

            if (isAnon && fbIdSaved)
            {                
                // This uses the level the player will have after this match, so the invite fires
                // on the level just reached.
                int levelToCheck = levelUp ? levelUpValue : PlayerData.Instance.userData.level;

                // For example, with configured levels 3, 5 and 8 and a level-up to 5, the login
                // invite is flagged unless it has already been shown for level 5. The loop stops
                // at the first match.
                int[] facebookInviteLoginLevels = ConfigurationManager.Instance.GetFacebookInviteLoginLevels();
                int count = facebookInviteLoginLevels.Length;
                for (int i = 0; i < count; i++)
                {
                    if (levelToCheck == facebookInviteLoginLevels[i])
                    {

                        if (!GameManager.Instance.FacebookInviteLoginAlreadyShown(levelToCheck))
                        {
                            GameManager.ShowFacebookInviteLogin = true;
                        }
                        break;
                    }
                }
            }
        }


        // Promotion events fire on every full showing, before the timed-bag setup.
        TriggerEndMatchPromotionEvents();

        if (SoccerAdjust.Instance != null)
        {
            SoccerAdjust.Instance.OnMatchPlayed();
        }

        if (TimedBagManager.AreTimedBagsEnabled)
        {
            // A bag animation is owed only if a bag was won or would have been won with full
            // slots. Otherwise the bag stage counts as already done.
            showBagDone = !Manager<TimedBagManager>.Get().HaveWonTimedBag && !Manager<TimedBagManager>.Get().WhouldWonTimedBag;
            showBagStarted = false;
            
            SetupElements(true);

            // Single-player career stages skip the bag stage even when a bag was won, unless the
            // A/B block below sets the flag back.
            if (isCareerSinglePlayer)
            {
                showBagDone = true;
            }

            UpdateOpeningTimer();
        }else
        {
            showBagDone = true;
        }
        // On a full showing the bag, glow and notice objects start hidden, whatever the timed-bag
        // settings.
        timedBagFinalGlow.gameObject.SetActive(false);
        timedBagAnimParent.gameObject.SetActive(false);

        noTimedBagAnimParent.gameObject.SetActive(false);
        // The notice text defaults to slots-full. Passing true to GetComponentInChildren finds the
        // text while its parent is still inactive.
        noTimedBagAnimParent.GetComponentInChildren<Text>(true).text = LocalizationManager.Instance.GetLocaleString("bags_slots_full");
        // In test group A, a win with no bag earned still plays the "one more victory" notice. On
        // a loss nothing is shown.
        if(SoccerABTests.Instance.IsAbTestActive("timed_bags_setup") && SoccerABTests.Instance.GetGroupForAbTest("timed_bags_setup") == "A" && !Manager<TimedBagManager>.Get().HaveWonTimedBag && !PlayWithFriendsManager.Instance.ChallengeActive && !Manager<TimedBagManager>.Get().WhouldWonTimedBag && Manager<TutorialManager>.Get().GetStateDone(typeof(OpenTimedBagsTutorial)))
        {
            if(won)
            {
                showBagDone = false;
            } else
            {
                showBagDone = true;
            }
            noTimedBagAnimParent.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetLocaleString("one_more_victory");
        }
        // The chat button is shown only in multiplayer with a connected opponent, no
        // to-the-bitter-end sequence and the timed-bag tutorial done.
        Manager<ChatManager>.Get().InitializeRewardChat();
        chatMenu.Setup(isCareerSinglePlayer);
        chatMenu.SetChatButtonActive(!isCareerSinglePlayer && !ServerConnection.Instance.OpponentDisconnect &&  !Manager<Soccer.GameplayManager>.Get().ToTheBitterEndOngoing && Manager<TutorialManager>.Get().GetStateDone(typeof(OpenTimedBagsTutorial)));
    }

    void OnEnable()
    {
        if (FooterBarStandard != null)
        {
            FooterBarStandard.SetActive(!GameManager.isInCareerMode);
            FooterBarCareer.SetActive(GameManager.isInCareerMode);
        }
    }

    private void PageInitialize()
    {
        timedBaginitialPos = timedBagAnimIcon.transform.position;
        pageInitialized = true;
    }

    /// <summary>
    /// While the chat is open, the career back and continue buttons stop taking input, and
    /// OnHidingChat restores them.
    /// </summary>
    public void OnShowingChat()
    {
        btBackCareer.interactable = false;
        continueCareerButton.interactable = false;
    }

    public void OnHidingChat()
    {
        btBackCareer.interactable = true;
        continueCareerButton.interactable = true;
    }

    void Signal_OnChatScrollerItemChanged(int idx)
    {
        chatMenu.UpdateChatPoints(idx);
    }

    /// <summary>
    /// The event effect is stopped and cleared while a popup covers the page. On close it plays
    /// again without prewarm, so it starts from empty.
    /// </summary>
    public void OnPopupOpened()
    {
        if (eventParticleEffect != null)
        {
            eventParticleEffect.Stop();
            eventParticleEffect.Clear();
        }
    }

    /// <summary>
    /// The effect is only resumed if SetupTierLogo created one.
    /// </summary>
    public void OnPopupClosed()
    {
        if (eventParticleEffect != null)
        {
            var main = eventParticleEffect.main;
            main.prewarm = false;
            eventParticleEffect.Play();
        }
    }

    public void ToggleLoading(bool value)
    {
        loadingBG.SetActive(value);
    }

    public void SetupElements(bool hideWon = false)
    {
    }

    public void UpdateOpeningTimer()
    {
        if (openingSlot != null)
        {
            openingSlot.UpdateTextOnOpening();
        }
    }

    /// <summary>
    /// isOpeningBagPage keeps the hide handler from declining the rematch session. Tutorial bags
    /// are shown as common timed bags. Here UIManager switches first and GameManager is notified
    /// after, the reverse of GoToPageInternal.
    /// </summary>
    public void GoToOpenBagPage(TimedBag slot)
    {
        isOpeningBagPage = true;
        UIOpenBagPage.FromReward = true;
        // Tutorial bags open as common timed bags.
        UIShopPopup.SelectedBagCategory = slot.data.Category == BagData.BagCategory.tutorial ? BagData.BagCategory.timedCommon : slot.data.Category;
        UIManager.Instance.GoToPage("OpenBagPage");
        GameManager.Instance.OnChangingToPage("OpenBagPage");
    }

    /// <summary>
    /// Tears down in order: the user info panel, promo panels, gameplay and the looping coin sound,
    /// then the rematch decline, the promo coroutine, medals, bag particles, 3D scene and footer,
    /// and last the bundles and the event effect.
    /// </summary>
    void Signal_OnHide(UIPage page)
    {
        UIRoot.Instance.RemoveUserInfoPanel(false);
        opponentProfileButton.interactable = false;
        PromoManager.Instance.RemoveAllPromoPanels();
        GameManager.Instance.EndGameplay(true);
        GameAudioManager.Instance.StopSound("menu_money_out");

        // isPlaying becomes true once a new match has started, since StartGamePlay sets the client
        // state to Playing.
        bool isPlaying = ServerConnection.Instance.CurrentState == ClientState.Playing;
        bool playerOrOpponentRematchRequest = rematchPlayerRequested || rematchOpponentRequested;
        // The opponent has not asked for a rematch, so the pending session is declined. The
        // leaving player is treated as the one disconnecting.
        bool opponentDisconnecting = !rematchOpponentRequested;

        // Decline only while the session is still open. Skip it for a career retry, a bag page, a
        // departed opponent or a match already started.
        if (!careerTriedAgain && !isOpeningBagPage && !ServerConnection.Instance.OpponentDisconnect && !isPlaying)
        {
            if (playerOrOpponentRematchRequest || opponentDisconnecting)
            {
                ServerConnection.Instance.DeclineRematchRequest();
            }
        }

        if (rewardTriggerPromoCoroutine != null)
        {
            StopCoroutine(rewardTriggerPromoCoroutine);
            rewardTriggerPromoCoroutine = null;
        }

        multiplayerMedals.Stop();
        singleplayerMedals.Stop();
        rewardElements.gameObject.SetActive(false);

        if (thisBagParticle != null)
        {
            thisBagParticle.Stop();
            GameUtils.DestroyChildrenRecursive(thisBagParticle.transform);
            Destroy(thisBagParticle);
            thisBagParticle = null;
        }

        UI3DManager.Get().HideScene(false);
        ((FooterHandlerInterface)this).OnHide();

        // Bundles are kept when another match follows at once, or when a popup cleared
        // CanUnloadBundles because it still needs them.
        if (!rematchStartRequested && !careerRetryRequested && CanUnloadBundles)
        {
            // Unloading drops the opponent's customization, the player's non-equipped bundles and
            // then any unused assets.
            Manager<OpponentCustomizationDataManager>.Get().UnequipAll();
            Manager<PlayerCustomizationDataManager>.Get().UnloadNonEquippedItemsAssetBundles(false);
            Manager<ResourcesUnloaderManager>.Get().RequestUnloadUnusedAssets(false, 0f);
        }

        tierPanelRoot.SetActive(false);
        tierPanelForEventsRoot.SetActive(false);
        DestroyEventParticles();
        GameManager.Instance.CheckFirstSessionGift();
    }

    public void ForceClose()
    {
        DestroyEventParticles();
    }

    /// <summary>
    /// Back is ignored while a timed gameplay start, level-up popup, extra-life popup or event
    /// animation is still pending.
    /// </summary>
    public void Signal_OnBackRelease()
    {
        if (startGameplayTimer > 0f)
        {
            return;
        }

        if (levelUp && !levelUpPopupShown)
        {
            return;
        }

        if (extraLifeInTournament && !extraLifeInTournamentPopupShown)
        {
            return;
        }

        if (shouldShowSpecial && !canSkipSpecialEventAnimation)
        {
            return;
        }

        DestroyEventParticles();

        // Leaving through back ends a friend challenge.
        if (PlayWithFriendsManager.Instance.ChallengeActive)
        {
            PlayWithFriendsManager.Instance.ChallengeActive = false;
        }

        // Career returns to the career map. After a caught server exception it logs in to the
        // server again instead of navigating.
        if (GameManager.isInCareerMode || GameManager.wasInCareerModeBefore)
        {
            if (!ServerConnection.Instance.exceptionCatched)
            {
                GameManager.isInCareerMode = true;
                UICareer3DPage.FromReward = true;
                GoToPageInternal("Career3DPage");
            }
            else
            {
                ServerConnection.Instance.LoginToServer();
            }
        }
        else if (BackBtnGoToTiersPage && !FakeServer.Instance.firstMatchAfterTutorial)
        {
            // ShowMoreExpensiveTier is set and then cleared unless the A/B test uses the default
            // tier selection mode, so it stays true only in that case.
            UITiersPage.ShowMoreExpensiveTier = true;
            if (!SoccerABTests.Instance.UseTierSelectionModeDefault)
            {
                UITiersPage.ShowMoreExpensiveTier = false;
            }
            GoToPageInternal("TiersPage");
        }
        else if (GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            if (Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInOngoingState(true) ||
                (!Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInUIEndedState() && Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInLastChanceState()))
            {
                ActiveEventState activeEvent = Manager<SpecialEventsManager>.Get().GetActiveEvent();
                // StopOnGoingAnimation's result gates the prize flow; when it is false, this press
                // goes straight to the event navigation below.
                if (specialEventProgress.StopOnGoingAnimation())
                {
                    SpecialEventStageDescription previousStage = activeEvent.thisEvent.GetStageById(activeEvent.previousProgress.currentStageId);
                    int previousPosition = previousStage.stagePosition;
                    int currentPosition = activeEvent.thisEvent.GetStageById(activeEvent.currentProgress.currentStageId).stagePosition;

                    // Advancing past a prize stage pays that stage's rewards first, through a
                    // collect popup or the cup reward page, before any normal navigation.
                    if (previousPosition < currentPosition && activeEvent.StageHasAnyPrize(previousPosition, true))
                    {
                        if (activeEvent.GetLastCupReward() != null || activeEvent.IsEndless)
                        {
                            List<SpecialEventReward> rewards = activeEvent.GetRewards(previousPosition, true);
                            Manager<WclManager>.Get().OnPlayerHasWonRewards(rewards);
                            SpecialEventDataSO eventData = Manager<SpecialEventsManager>.Get().GetEventRamData(activeEvent.thisEventId, null).data;
                            if (eventData != null)
                            {
                                if (eventData.showCollectPopup)
                                {
                                    UISpecialEventCupCollectPopup.stageDescription = previousStage;
                                    string popupName = Manager<CustomViewManager>.Get().GetSpecialEventCollectPopupName(activeEvent.thisEvent.customEventTag);
                                    // The collect popup uses the loaded event assets, so the
                                    // unload on hide is disabled.
                                    CanUnloadBundles = false;
                                    if (!string.IsNullOrEmpty(popupName))
                                    {
                                        Manager<UIManager>.Get().PushPopup(popupName);
                                    }
                                    UIRoot.Instance.SpecialEventCupReward.SetData(activeEvent.GetLastCupReward(), previousStage.cup, activeEvent.ShouldReceiveCup(previousStage.stagePosition, true), rewards);
                                }
                                else
                                {
                                    UIRoot.Instance.SpecialEventCupReward.SetData(activeEvent.GetLastCupReward(), previousStage.cup, activeEvent.ShouldReceiveCup(previousStage.stagePosition, true), rewards);
                                    AssetBundleDownloadsManager.ResumeAssetBundles();
                                    UIManager.Instance.GoToPage("SpecialEventCupRewardPage");
                                    UIShopPopup.SelectedBagCategory = BagData.BagCategory.premium;
                                    GameManager.Instance.OnChangingToPage("OpenBagPage");
                                }
                                // Both prize routes return here, so this press does not also open
                                // the event progress page.
                                return;
                            }
                        }
                    }
                }
            }

            if (Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInOngoingState(true) ||
                (!Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInUIEndedState() && Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInLastChanceState()))
            {
                UISpecialEventProgressPage.AnimateEntrance = false;
                string eventTag = Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag;
                string progressPageName = Manager<CustomViewManager>.Get().GetSpecialEventProgressPageName(eventTag);
                if (!string.IsNullOrEmpty(progressPageName))
                {
                    GoToPageInternal(progressPageName);
                }
            }
            else
            {
                string eventTag = Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag;
                string bufferPageName = Manager<CustomViewManager>.Get().GetSpecialEventBufferRewardPageName(eventTag);
                if (!string.IsNullOrEmpty(bufferPageName))
                {
                    GoToPageInternal(bufferPageName);
                }
                else
                {
                    GoToPageInternal("MainPage");
                }
            }
        }
        else
        {
            GoToPageInternal("MainPage");
        }
    }

    /// <summary>
    /// Replaces $n in the share text with the opponent's name. Without a Facebook login, the share
    /// is prepared for after login and the button is enabled again when login ends; a failed login
    /// clears the prepared share. With a login the text is posted at once and the button stays
    /// disabled.
    /// </summary>
    public void Signal_OnFacebookShareRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        string shareText = LocalizationManager.Instance.GetLocaleString("fb_share_victory");
        shareText = shareText.Replace("$n", TurnManager.Instance.OpponentName);
        shareOnFacebookBtn.interactable = false;

        if (!SoccerFacebook.Instance.IsLoggedIn)
        {
            UIRoot.Instance.PrepareShareForFacebookAcquisition(true, shareText, "won_match");
            LoginManager.Instance.LoginWithFacebook(LoginManager.ConnectionSituation.FacebookFromShare, (bool success) =>
            {
                shareOnFacebookBtn.interactable = true;
                if (!success)
                {
                    UIRoot.Instance.PrepareShareForFacebookAcquisition(false, null, "won_match");
                }
            });
            UIRoot.Instance.ShowWaitConnectionPanel(false);
        }
        else
        {
            SoccerFacebook.SafeFeed(shareText, (bool success) => { });
        }
    }

    public void Signal_OnTwitterShareRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        shareOnTwitterBtn.interactable = false;
    }

    /// <summary>
    /// Starts another event match; the flag passed in is true for target-race tiers.
    /// </summary>
    public void Signal_OnNextMatchRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        GameManager.Instance.StartSpecialEventGame(tierData.gameplayType == GameManager.GameplayTypes.TargetRace);
    }

    /// <summary>
    /// Requests fresh event status and subscribes ActiveEventUpdate to the active event's update
    /// notification.
    /// </summary>
    public void ExtraLifeRewardSuccess()
    {
        ServerConnection.Instance.SpecialEventStatusRequest();
        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            Manager<SpecialEventsManager>.Get().GetActiveEvent().OnEventStateUpdated += ActiveEventUpdate;
        }
    }

    /// <summary>
    /// Unsubscribes itself on the first update, so one grant handles one notification. It then
    /// plays the success state if the animator exists, removes a life icon and opens play again.
    /// </summary>
    public void ActiveEventUpdate(object sender, EventArgs e)
    {
        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            Manager<SpecialEventsManager>.Get().GetActiveEvent().OnEventStateUpdated -= ActiveEventUpdate;
        }

        Animator progressAnimator = specialEventProgress.transform.parent.GetComponent<Animator>();
        if (progressAnimator != null)
        {
            progressAnimator.Play("show_video_success");
        }

        specialEventProgress.RemoveLastLife();
        specialEventIsPlayable = true;
    }

    public void Signal_OnRematchRelease()
    {
        GameAudioManager.Instance.PlaySound("click");

        // A career rematch with no health and no infinite matches opens the refill panel instead.
        if (GameManager.isInCareerMode && CareerManager.Instance.Health <= 0 && !CareerManager.Instance.IsInfiniteMatchesActive())
        {
            UIRoot.Instance.ShowCareerRefillPanel(false);
            return;
        }

        // A second press after a request has been sent does nothing.
        if (rematchPlayerRequested)
        {
            return;
        }

        // The rematch costs the same entry fee as the match just played: the career stage's fee or
        // the tier's fee.
        int entryFee = GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.entryFee : tierData.entryFee;

        // If the shop was already shown and coins are still short, the retry loop stops here.
        if (rematchInsufficientFounds && !PlayerData.Instance.CanAfford(CostData.CurrencyType.SoftCurrency, entryFee))
        {
            rematchInsufficientFounds = false;
            return;
        }

        if (!PlayerData.Instance.CanAfford(CostData.CurrencyType.SoftCurrency, entryFee))
        {
            // The shop popup is pushed, and this flag arms the automatic retry in Update.
            rematchInsufficientFounds = true;
            UIShopScrollerPage.areaToBeShownAtStartup = "Coins";
            UIShopScrollerPage.shopOpenedFromFooter = false;
            UIManager.Instance.PushPopup("ShopScrollerPage");
            return;
        }

        rematchInsufficientFounds = false;

        rematchPlayerRequested = true;
        Manager<ChatManager>.Get().NotifyPlayerRematchRequested();
        ShowPlayerWantRematchBalloon();

        // With a bot, a disconnected or a refusing opponent, the refusal balloon is faked after
        // 0.5-1.35s.
        if (rematchOpponentRefused || ServerConnection.Instance.OpponentDisconnect || GameManager.BotEnabled)
        {
            // The delay is random.
            showOpponentRefuseRematchBalloonCoroutine = StartCoroutine(ShowOpponentRefuseRematchBalloon(0.5f + UnityEngine.Random.Range(0f, 0.85f)));
        }
        else
        {
            if (SoccerAnalyticsEvents.Instance)
            {
                SoccerAnalyticsEvents.Instance.OnMatchMakingRematch();
            }
            rematchStartRequested = true;
            ServerConnection.Instance.SendRematchRequest();
        }

        // Once a request is made, all action buttons hide and only the balloons remain.
        playAgainGo.SetActive(false);
        rematchGo.SetActive(false);
        shareGo.SetActive(false);
    }

    public void Signal_OnPlayAgainRelease()
    {
        GameAudioManager.Instance.PlaySound("click");

        if (GameManager.isInCareerMode && CareerManager.Instance.Health <= 0 && !CareerManager.Instance.IsInfiniteMatchesActive())
        {
            UIRoot.Instance.ShowCareerRefillPanel(false);
            return;
        }

        GameAudioManager.Instance.PlaySound("click");
        careerRetryRequested = true;
        playAgainGo.SetActive(false);
        rematchGo.SetActive(false);
        shareGo.SetActive(false);

        // The screen turns black at once, and StartGamePlay runs as the stage load callback.
        UIFader.FadeToBlack(0f, 0f);
        GameManager.Instance.GameplayTypeForOffgame = GameManager.GameplayTypes.Practice;
        GameManager.Instance.CurrentTierId = 1;
        // Practice and tier 1 are set before loading. StartGamePlay then builds a mini-game tier
        // from the career stage once the stage loads.
        StageGraphicManager.Instance.LoadStage("Stage_02", true, true, true, new StageGraphicManager.CallBack(StartGamePlay));
    }

    private void LaunchGameplay()
    {
        startGameplayTimer = UIManager.Instance.UITimeSource.TotalTime + 0.1f;
    }

    /// <summary>
    /// Builds a fresh TierData for a mini-game from the current career stage and marks the client
    /// as playing, then starts gameplay and opens the ingame page.
    /// </summary>
    private void StartGamePlay()
    {
        GameManager.Instance.IsOffgame = false;
        TierData miniGameTier = new TierData();
        miniGameTier.gameplayType = GameManager.GameplayTypes.MiniGame;
        ServerConnection.Instance.CurrentState = ClientState.Playing;
        miniGameTier.miniGameType = GameManager.Instance.CurrentCareerStageData.minigameData.minigameType;
        miniGameTier.miniGameData = GameManager.Instance.CurrentCareerStageData.minigameData;
        GameManager.Instance.StartGameplay(miniGameTier, 1);
        Manager<UIManager>.Get().GoToPage("IngamePage");
    }

    public void Signal_OnBalloonChatRelease()
    {
    }

    public void OnRematchOpponentRequested()
    {
        rematchOpponentRequested = true;
        ShowOpponentWantRematchBalloon();
    }

    /// <summary>
    /// The refusal balloon appears only if the player had asked for a rematch. The flag makes a
    /// later player request show it too.
    /// </summary>
    public void OnRematchOpponentRefused()
    {
        if (rematchPlayerRequested)
        {
            showOpponentRefuseRematchBalloonCoroutine = StartCoroutine(ShowOpponentRefuseRematchBalloon(0f));
        }

        rematchOpponentRefused = true;
        rematchOpponentRequested = false;
        balloonOpponentRematchAnim.gameObject.SetActive(false);
    }

    /// <summary>
    /// Blocked during an unfinished level-up, and when the device is offline or no request can be
    /// sent.
    /// </summary>
    public void Signal_OnOpponentInfoRelease()
    {
        if (levelUp && !levelUpCompleted)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable || !ServerConnection.Instance.CanSendRequest())
        {
            GameManager.Instance.OnNetworkNotReachable();
            return;
        }

        GameAudioManager.Instance.PlaySound("click");
    }

    /// <summary>
    /// Career retry: records the lost match with CareerManager, then starts the current tier again
    /// directly from tiersData.
    /// </summary>
    public void Signal_OnCareerTryAgainRelease()
    {
        careerTriedAgain = true;
        careerRetryRequested = true;
        GameAudioManager.Instance.PlaySound("click");
        CareerManager.Instance.UpdateCareerDataAfterMatch(false);
        TierData currentTier = ConfigurationManager.Instance.tiersData[GameManager.Instance.CurrentTierId];
        GameManager.Instance.StartGameplay(currentTier, 1);
    }

    public void Signal_OnHomeRelease()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }

        if (levelUp && !levelUpPopupShown)
        {
            return;
        }

        GameAudioManager.Instance.PlaySound("click");
        GoToPageInternal("MainPage");
    }

    /// <summary>
    /// Like Signal_OnBackRelease, but it checks UIRoot input validity and has no gameplay-timer or
    /// event-animation gate, no career, tiers-page or prize routes, and opens the event progress
    /// page only while the event IsPlaying.
    /// </summary>
    public void Signal_OnBackReleaseNew()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }

        if (levelUp && !levelUpPopupShown)
        {
            return;
        }

        if (extraLifeInTournament && !extraLifeInTournamentPopupShown)
        {
            return;
        }

        GameAudioManager.Instance.PlaySound("click");

        if (GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            if (Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInOngoingState(true) ||
                (!Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInUIEndedState() && Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInLastChanceState()))
            {
                UISpecialEventProgressPage.AnimateEntrance = false;
                string eventTag = Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag;
                string progressPageName = null;
                if (Manager<SpecialEventsManager>.Get().GetActiveEvent().IsPlaying())
                {
                    progressPageName = Manager<CustomViewManager>.Get().GetSpecialEventProgressPageName(eventTag);
                }

                if (!string.IsNullOrEmpty(progressPageName))
                {
                    GoToPageInternal(progressPageName);
                }
                else
                {
                    GoToPageInternal("MainPage");
                }
            }
            else
            {
                string eventTag = Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag;
                string bufferPageName = Manager<CustomViewManager>.Get().GetSpecialEventBufferRewardPageName(eventTag);
                if (!string.IsNullOrEmpty(bufferPageName))
                {
                    GoToPageInternal(bufferPageName);
                }
                else
                {
                    GoToPageInternal("MainPage");
                }
            }
        }
        else
        {
            GoToPageInternal("MainPage");
        }
    }

    public void Signal_OnFriendRelease()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }

        // Presses within newsClickInputDisabledTime seconds of lastNewsClickTimer are ignored.
        if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
        {
            return;
        }

        bool loggedWithFacebook = PlayerData.Instance.loginData.realm == create_session.realm_enum.facebook;
        if (!loggedWithFacebook)
        {
            GameAudioManager.Instance.PlaySound("menu_click");
            UIRoot.Instance.ShowFacebookInviteLoginPanel();
        }
        else
        {
            GameAudioManager.Instance.PlaySound("click");
            GoToPageInternal("PlayWithFriendsPage");
        }
    }

    public void Signal_OnCustomizeRelease()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }

        GameAudioManager.Instance.PlaySound("click");
        UICustomizePage.prevPage = "RewardPage";
        GoToPageInternal("HubPage");
    }

    public void Signal_OnShopRelease()
    {
        GameAudioManager.Instance.StopSound("menu_money_out");
        UIShopScrollerPage.shopOpenedFromFooter = true;
        UIManager.Instance.PushPopup("ShopScrollerPage");
        UIManager.Instance.FrontPopup.GetComponent<UIShopScrollerPage>().OnShow();
    }

    public void Signal_OnOpponentProfileRelease()
    {
        if (!BotProfileCreator.enableOpponentProfile)
        {
            return;
        }

        if (levelUp && !levelUpCompleted)
        {
            return;
        }

        if (shouldShowSpecial && !specialShown)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable || !ServerConnection.Instance.CanSendRequest())
        {
            GameManager.Instance.OnNetworkNotReachable();
            return;
        }

        GameAudioManager.Instance.PlaySound("click");

        // For a bot, the panel is filled from local data: the name on screen, the opponent id and
        // level, the player's own country code, the bot's score and the AI skill level.
        bool isBot = Manager<Soccer.GameplayManager>.Get().GetStateData().aiEnabled;
        if (isBot)
        {
            BotRequiredInformations botInfo = new BotRequiredInformations();
            botInfo.botName = tfOpponentName.text;
            botInfo.botId = TurnManager.Instance.OpponentId;
            botInfo.botLevel = TurnManager.Instance.OpponentLevel;
            botInfo.botCountryCode = PlayerData.Instance.userData.country_code;
            botInfo.botLastMatchScore = GameManager.Instance.OpponentHits.Value;
            botInfo.botDifficulty = Manager<Soccer.GameplayManager>.Get().GetStateData().otherPlayerAI.skillLevel;

            Dictionary<int, PlayerCustomizationDataHolder.CustomizationDataFormats> opponentData = Manager<PlayerCustomizationDataHolder>.Get().GetAllOpponentDataBySlot();
            // The bot's ball comes from slot 1 of the opponent data. With a null list the panel is
            // not opened.
            if (opponentData.ContainsKey(1))
            {
                if (opponentData[1].list == null)
                {
                    return;
                }

                // Only the first ball id in slot 1's list is used. An id the ball manager does not
                // know logs an error and leaves botInfo.ballId unset.
                int ballId = opponentData[1].list[0];
                BallObj ball = Manager<BallsManager>.Get().GetBall(ballId);
                if (ball != null)
                {
                    botInfo.ballId = ball.ID;
                }
                else
                {
                    Debug.LogError("no ball");
                }
            }

            botUserData = UIRoot.Instance.ShowUserInfoPanelForBot(botInfo, tierData.gameplayType, ServerConnection.Instance.CurrentEndGameStatus.status, tierData, botUserData);
        }
        else
        {
            UIRoot.Instance.ShowUserInfoPanel(TurnManager.Instance.OpponentId);
        }
    }

    private void OnPlayerDataReceived()
    {
        tfPlayerName.text = PlayerData.Instance.userData.diplay_name;
        if (!levelUp)
        {
            tfPlayerLevel.text = PlayerData.Instance.userData.level.ToString();
        }
    }

    /// <summary>
    /// Both currency plus buttons push the same shop popup.
    /// </summary>
    private void OnSoftCurrencyPlusRelease()
    {
        UIManager.Instance.PushPopup("ShopScrollerPage");
    }

    private void OnHardCurrencyPlusRelease()
    {
        UIManager.Instance.PushPopup("ShopScrollerPage");
    }

    /// <summary>
    /// Skipping applies only to a multiplayer win after continue has been pressed, while the winner
    /// effect is playing.
    /// </summary>
    private bool TapToSkip()
    {
        if (!isCareerSinglePlayer && continuePressed && won && winnerFxTimer > 0f)
        {
            // Skipping works while the effect is still within its duration, or while the player
            // panel timer is running.
            if (TimeManager.time - winnerFxTimer <= winnerFx.main.duration || playerPanelsAnimTimer > 0f)
            {
                winnerFxTimer -= winnerFx.main.duration;
                if (GameManager.isInCareerMode && GameManager.Instance.CurrentCareerStageData.stageType == CareerManager.CareerStageTypes.multi)
                {
                    rematchGo.SetActive(true);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Caches the bar color before any blink can change it, and lets the exp flyer animate on
    /// activation.
    /// </summary>
    void Awake()
    {
        cachedExpColor = expBarImage.color;
        flyerExp.GetComponent<Animation>().playAutomatically = true;
    }

    void Start()
    {
        rewardElements = UIBackgroundController.Instance.rewardElementsGO.GetComponent<UIRewardElements>();
        if (multiplayerMedals == null)
        {
            multiplayerMedals = rewardElements.multiplayerGo.GetComponentInChildren<MedalAnimationHandler>();
        }

        if (singleplayerMedals == null)
        {
            singleplayerMedals = rewardElements.GetComponent<MedalAnimationHandler>();
        }
    }

    /// <summary>
    /// Stopping the fill here can leave a level-up bar half done. Update then restarts it from the
    /// beginning while the level-up flyer is still pending.
    /// </summary>
    void OnDisable()
    {
        if (expBarProgress != null)
        {
            StopCoroutine(expBarProgress);
            expBarProgress = null;
        }
                    
        if (expBarBlink != null)
        {
            StopCoroutine(expBarBlink);
            expBarBlink = null;
        }

        Manager<ChatManager>.Get().ChatActive = false;
    }

    void Update()
    {
        if (startGameplayTimer > 0f && UIManager.Instance.UITimeSource.TotalTime > startGameplayTimer)
        {
            startGameplayTimer = -1f;
            StartGamePlay();
        }

        UpdateOpeningTimer();

        // The event can end while the page is open. The panel then switches to "finished" once and
        // blocks further play.
        if (shouldShowSpecial && specialShown && specialEventIsPlayable && Manager<SpecialEventsManager>.Get().GetActiveEvent() != null
            && !Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInOngoingState(true)
            && Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInUIEndedState())
        {
            Animator anim = specialEventProgress.transform.parent.GetComponent<Animator>();
            specialEventLost.SetLocalizationId("world_cup_notice_ended", true, true);
            specialEventLost.color = specialEventProgress.currentProgressText.color;
            anim.Play("finished");
            specialEventIsPlayable = false;
        }

        // Tier or event logos may still be loading. Retry at most every 0.2s until SetupTierLogo
        // reports images ready.
        if (!imagesReady && TimeManager.time - imagesReadyTime > 0.2f)
        {
            SetupTierLogo();
            imagesReadyTime = TimeManager.time;
        }

        // Hides both winner banners once the player's clip length has passed in UI time.
        if (winnerAnimTimer > 0f &&
            UIManager.Instance.UITimeSource.TotalTime >= winnerAnimTimer)
        {
            winnerAnimTimer = -1f;
            if (winnerPlayerAnimation.gameObject.activeSelf)
                winnerPlayerAnimation.gameObject.SetActive(false);
            if (winnerOpponentAnimation.gameObject.activeSelf)
                winnerOpponentAnimation.gameObject.SetActive(false);
        }

        // The winner banner is shown 0.5s after entering.
        if (!winnerDone)
        {
            // Profile access is refreshed on every frame until the banner stage fires.
            opponentProfileButton.interactable = BotProfileCreator.enableOpponentProfile;
            if (TimeManager.time - enterTimer >= 0.5f)
            {
                winnerDone = true;

                if (won)
                {
                    GameAudioManager.Instance.PlaySound("menu_winner_player");
                    winnerPlayerAnimation.gameObject.SetActive(true);
                    winnerPlayerAnimation[winnerPlayerAnimation.clip.name].normalizedTime = 0f;
                    winnerPlayerAnimation.Sample();
                    winnerPlayerAnimation.Rewind();
                    winnerPlayerAnimation.Play();
                    winnerAnimTimer = UIManager.Instance.UITimeSource.TotalTime + 
                                       winnerPlayerAnimation[winnerPlayerAnimation.clip.name].length;
                    winnerRaysPlayerAnimation.gameObject.SetActive(true);
                    winnerRaysPlayerAnimation[winnerRaysPlayerAnimation.clip.name].normalizedTime = 0f;
                    winnerRaysPlayerAnimation.Sample();
                    winnerRaysPlayerAnimation.Rewind();
                    winnerRaysPlayerAnimation.Play();
                    // The rays play their intro, then cross-fade into the fx_rays_loop clip over
                    // 1.5s.
                    winnerRaysPlayerAnimation.CrossFade("fx_rays_loop", 1.5f);

                    if (winnerFx != null)
                    {
                        winnerFxTimer = TimeManager.time;
                    }
                }
                else
                {
                    GameAudioManager.Instance.PlaySound("menu_winner_opponent");
                    if (!winnerOpponentAnimation.gameObject.activeSelf)
                    {
                        winnerOpponentAnimation.gameObject.SetActive(true);
                    }
                    winnerOpponentAnimation[winnerOpponentAnimation.clip.name].normalizedTime = 0f;
                    winnerOpponentAnimation.Sample();
                    winnerOpponentAnimation.Rewind();
                    winnerOpponentAnimation.Play();
                    // The opponent banner's lifetime uses the player's clip length, so both
                    // banners disappear after the same time.
                    winnerAnimTimer = UIManager.Instance.UITimeSource.TotalTime + winnerPlayerAnimation[winnerPlayerAnimation.clip.name].length;
                    if (!winnerRaysOpponentAnimation.gameObject.activeSelf)
                        winnerRaysOpponentAnimation.gameObject.SetActive(true);
                    winnerRaysOpponentAnimation[winnerRaysOpponentAnimation.clip.name].normalizedTime = 0f;
                    winnerRaysOpponentAnimation.Sample();
                    winnerRaysOpponentAnimation.Rewind();
                    winnerRaysOpponentAnimation.Play();
                    winnerRaysOpponentAnimation.CrossFade("fx_rays_loop", 1.5f);
                }
            }
        }

        // Fee stage: it starts 1s after entering and runs for 1.5s. It moves coins toward the
        // winner's avatar and counts the jackpot down while the soft currency counts up. For
        // example, with cashPrize 1000 at t=0.4, the jackpot shows 600 and the bar shows
        // cashOnEnter+400.
        if (!feeDone)
        {
            // The stage starts once, 1s after entering. The looping coin sound stops when the
            // stage ends or when the page hides.
            if (feeTimer < 0f && TimeManager.time - enterTimer >= 1f)
            {
                feeTimer = TimeManager.time;
                coinsAnim.StartSpawn();
                GameAudioManager.Instance.PlaySound("menu_money_out", 1, true);
                if (won)
                {
                    Manager<CurrencyBarManager>.Get().CurrencyBar.StartSoftCurrencyAnim();
                }
            }
            else if (feeTimer > 0f)
            {
                if (!won || !isCareerWithSpecialPrize)
                {
                    coinsContainerLayout.childControlWidth = true;
                    coinsAnim.startPos = coinsIco.position;
                    coinsAnim.endPos = won ? avatarImage.transform.position : avatarImageOpponent.transform.position;

                    float t = Mathf.Clamp01((TimeManager.time - feeTimer) / 1.5f);
                    if (won)
                    {
                        tfJackpot.text = StringUtils.FormatGroupSeparator((int)(cashPrize * (1 - t)));
                        
                        Manager<CurrencyBarManager>.Get().CurrencyBar.SetSoftCurrencyValue(cashOnEnter.Value + (ulong)((float)cashPrize * (float)t));
                    }
                    else
                    {
                        // On a loss the jackpot counts down from the full win prize while the
                        // coins fly to the opponent's avatar; the balance itself was already set
                        // in Signal_OnShow.
                        tfJackpot.text = StringUtils.FormatGroupSeparator((int)((GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.winPrize : tierData.GetTierPrizeWithTaxes()) * (1 - t)));
                    }
                    coinsContainerLayout.childControlWidth = false;
                }

                // The final values are written explicitly so that frame-time rounding in the lerp
                // can't leave the bar short of the credited amount.
                if (TimeManager.time - feeTimer > 1.5f)
                {
                    feeDone = true;

                    coinsAnim.StopSpawn();

                    GameAudioManager.Instance.StopSound("menu_money_out");
                    // Setting showMatchPoints lets the animator enter the match-points state that
                    // the popup and button stages wait on.
                    anim.SetBool("showMatchPoints", true);

                    if (GameManager.isInCareerMode)
                    {
                        CareerManager.CareerStageTypes currentCareerStageType = GameManager.Instance.CurrentCareerStageData.stageType;

                        if (currentCareerStageType == CareerManager.CareerStageTypes.multi)
                        {
                            if (!rewardElements.matchPointsMultiGo.activeSelf)
                            {
                                rewardElements.matchPointsMultiGo.SetActive(true);
                            }
                        }
                        else
                        {
                            if (!rewardElements.matchPointsSingleGo.activeSelf)
                            {
                                rewardElements.matchPointsSingleGo.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        if (!rewardElements.matchPointsMultiGo.activeSelf)
                        {
                            rewardElements.matchPointsMultiGo.SetActive(true);
                        }
                    }

                    // The jackpot reads 0 after the transfer, whoever won.
                    tfJackpot.text = "0";

                    if (won)
                    {
                        Manager<CurrencyBarManager>.Get().CurrencyBar.SetSoftCurrencyValue(cashOnEnter.Value + (ulong)cashPrize);
                        Manager<CurrencyBarManager>.Get().CurrencyBar.StopSoftCurrencyAnim();
                    }
                    
                    // Live interface updates are turned back on only after the animated values are
                    // final.
                    Manager<CurrencyBarManager>.Get().SetUpdateInterfaceEnabled(true).SetLerpingActiveForBoth(true);

                    // Coming back from the shop must not replay the exp animation.
                    if (expPoints > 0 && !returningFromShop)
                    {
                        GameAudioManager.Instance.PlaySound("menu_xp");
                        ShowExpFeedbacks();
                        if (levelUp)
                        {
                            showLevelUpFlyerTime = TimeManager.time + 0.9f;
                            showLevelUpPopupTime = TimeManager.time + 2f;
                        }
                    }
                }
            }
        }
        else
        {
            // Level-up branch: the exp bar must be running for the flyer to make sense, so it is
            // restarted if it was stopped, for example by OnDisable.
            if (levelUp && showLevelUpFlyerTime > 0f)
            {
                if (expBarProgress == null)
                {
                    ShowExpFeedbacks();
                }

                // The flyer appears 0.9s after the fee stage ends. Its timer is then reset to -1,
                // so the following frames move on to the popup branch.
                if (TimeManager.time >= showLevelUpFlyerTime)
                {
                    GameAudioManager.Instance.PlaySound("menu_level_up");
                    showLevelUpFlyerTime = -1f;
                    flyerLevelUp.gameObject.SetActive(true);
                    flyerLevelUp.transform.Find("tfLevelUp").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("reward_level_up");
                    Animation anim = flyerLevelUp.GetComponent<Animation>();
                    anim[anim.clip.name].normalizedTime = 0f;
                    anim.Play();
                }
            }
            else if (levelUp && !levelUpPopupShown && TimeManager.time > showLevelUpPopupTime)
            {
                // The popup waits until the match-points animator state has fully played, so it
                // does not cover that animation.
                if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash.Equals(pageMatchPointsAnimId))
                {
                    if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                    {
                        levelUpPopupShown = true;
                        // Both values use the level being left. Gold is shown if there is any,
                        // else cash: gold 0 and cash 500 shows 500 with visibleCash true. This
                        // local cashPrize is the level-up cash, not the match prize field.
                        int goldPrize = ConfigurationManager.Instance.GetLevelUpGoldPrize(levelUpValue - 1);
                        int cashPrize = ConfigurationManager.Instance.GetLevelUpCashPrize(levelUpValue - 1);
                        bool visibleCash = cashPrize > 0;
                        UILevelUpPopup levelUpPopup = UIManager.Instance.GetPopup("LevelUpPopup").gameObject.GetComponent<UILevelUpPopup>();
                        levelUpPopup.Setup(levelUpValue, goldPrize > 0 ? goldPrize : cashPrize, visibleCash);
                        UIManager.Instance.PushPopup("LevelUpPopup");

                        TriggerLevelUpPromotionEvents();
                    }
                }
            }
            else if (!showBagDone && !showBagStarted && (!levelUp || levelUpCompleted))
            {
                // Waits for any level-up to complete. In A/B group A, a match with no bag earned
                // plays the one-more-victory notice and full slots play the slots-full notice.
                // Otherwise full slots play the notice and a won bag flies to the footer.
                showBagStarted = true;
                if (SoccerABTests.Instance.IsAbTestActive("timed_bags_setup") && SoccerABTests.Instance.GetGroupForAbTest("timed_bags_setup") == "A")
                {
                    if (!Manager<TimedBagManager>.Get().HaveWonTimedBag && !PlayWithFriendsManager.Instance.ChallengeActive && !Manager<TimedBagManager>.Get().WhouldWonTimedBag && Manager<TutorialManager>.Get().GetStateDone(typeof(OpenTimedBagsTutorial)))
                    {
                        noTimedBagAnimParent.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetLocaleString("one_more_victory");
                        StartCoroutine(ShowNoBagAnim());
                    }
                    else if(Manager<TimedBagManager>.Get().WhouldWonTimedBag)
                    {
                        noTimedBagAnimParent.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetLocaleString("bags_slots_full"); 
                        StartCoroutine(ShowNoBagAnim());
                    }
                    else
                    {
                        StartCoroutine(ShowBagAnim());
                    }

                }
                else
                {
                    if (Manager<TimedBagManager>.Get().WhouldWonTimedBag)
                    {
                        StartCoroutine(ShowNoBagAnim());
                    }
                    else
                    {
                        StartCoroutine(ShowBagAnim());
                    }
                }
            }
            else if (!showShareBtnsDone && (!levelUp || levelUpCompleted) && showBagDone)
            {
                // Career buttons are revealed as soon as this stage is reached, apart from the
                // share check below.
                if (GameManager.isInCareerMode || GameManager.wasInCareerModeBefore)
                {
                    ShowCareerContinue();
                }

                // Buttons can appear once the match-points state is three quarters through.
                // feeDone is always true on this branch, so in practice they appear at once.
                if ((anim.GetCurrentAnimatorStateInfo(0).fullPathHash.Equals(pageMatchPointsAnimId) && anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.75f) || feeDone)
                {
                    showShareBtnsDone = true;

                    // Lives remaining are read only in event mode and count as 0 otherwise.
                    uint isSpecialEventLifeToUse = isSpecialEvent ? (uint)Manager<SpecialEventsManager>.Get().GetActiveEvent().currentProgress.lifesRemaining : 0;

                    if (shouldShowSpecial && !specialShown)
                    {
                        // hasNoNext: the player won and the stage being left carries a prize. In
                        // that case the back button is held back for the prize flow, and
                        // specialShown stays false.
                        bool hasNoNext = won && Manager<SpecialEventsManager>.Get().GetActiveEvent().StageHasAnyPrize(Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.GetStageById(Manager<SpecialEventsManager>.Get().GetActiveEvent().previousProgress.currentStageId).stagePosition, false);
                        specialEventProgress.gameObject.SetActive(true);
                        specialEventProgress.Setup(true);
                        specialEventProgress.AnimateProgressToState(Manager<SpecialEventsManager>.Get().GetActiveEvent().currentProgress, 1f);
                        Animator anim = specialEventProgress.transform.parent.GetComponent<Animator>();
                        if (anim != null)
                        {
                            if(Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInUIEndedState())
                            {
                                specialEventLost.SetLocalizationId("world_cup_notice_ended", true, true);
                                specialEventLost.color = specialEventProgress.currentProgressText.color;
                                anim.Play("finished");
                                specialEventIsPlayable = false;
                            }
                            else if (hasNoNext || Manager<SpecialEventsManager>.Get().GetActiveEvent().IsCompleted())
                            {
                                anim.Play("no_next");
                                specialEventIsPlayable = true;
                            }
                            else if (Manager<SpecialEventsManager>.Get().GetActiveEvent().IsPlaying() || isSpecialEventLifeToUse > 0)
                            {
                                anim.Play("normal");
                                specialEventIsPlayable = true;
                            }
                            else
                            {
                                specialEventLost.SetLocalizationId("special_event_lost_all_lifes", "$", Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.numberOfLifes.ToString());
                                specialEventLost.color = specialEventProgress.currentProgressText.color;
                                anim.Play("finished");
                                specialEventIsPlayable = false;
                                // When all lives are lost and a refill by video is allowed outside
                                // the last-chance state, the extra-life popup is pushed, and back
                                // stays blocked until it reports being shown.
                                if (Manager<SpecialEventsManager>.Get().GetActiveEvent().CanRefillLife && SoccerVideoAds.Instance.ShouldShowVideoButtonForCupEvent && !Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInLastChanceState())
                                {
                                    extraLifeInTournament = true;
                                    extraLifeInTournamentPopupShown = false;
                                    UIManager.Instance.PushPopup("ExtraLifePopup");
                                }
                            }
                        }

                        // specialShown unlocks back, footer and profile actions. It is left false
                        // when a prize stage is pending.
                        if (!hasNoNext)
                        {
                            specialShown = true;
                            ShowBackBtn();
                        }
                        canSkipSpecialEventAnimation = true;
                    }
                    else
                    {
                        if (!isCareerSinglePlayer)
                        {
                            ShowRematch();
                        }
                        else if (isCareerSinglePlayer && won == false) //Try again is only available for player lose
                        {
                            ShowPlayAgain();
                        }
                        ShowBackBtn();
                    }

                    if (promoRewardTrigger && SoccerPromotions.Instance != null && GameManager.PromoPackName != string.Empty)
                    {
                        promoRewardTrigger = false;
                    }
                }
            }
            else if (showSkillsInviteTime > 0f && TimeManager.time > showSkillsInviteTime)
            {
                showSkillsInviteTime = -1f;
            }
        }

        // After the shop popup closes, the rematch press is retried automatically. A second
        // shortfall clears the flag inside Signal_OnRematchRelease, which ends the retry loop.
        if (rematchInsufficientFounds)
        {
            // The multiplayer reward scene is requested again on each frame while the flag stays
            // set.
            UI3DManager.Get().ShowScene("RewardPage_multiPlayer", true, true);

            if (UIManager.Instance.FrontPopup == null)
            {
                Signal_OnRematchRelease();
            }
        }

        // TapToSkip shortens winnerFxTimer by the effect's duration, which makes the check below
        // expire on this frame or the next.
        if (winnerFxTimer > 0f && !TapToSkip())
        {
            if (TimeManager.time - winnerFxTimer > winnerFx.main.duration)
            {
                winnerFx.Stop();
                winnerFxTimer = -1f;
                // In career mode the panel timer starts when the effect ends, and single-player
                // stages replay the panel clip from its start.
                if (GameManager.isInCareerMode)
                {
                    playerPanelsAnimTimer = TimeManager.time;
                    Animation anim = playerPanelGO.GetComponent<Animation>();

                    if (isCareerSinglePlayer)
                    {
                        anim.Rewind();
                        anim.Play("RewardPlayerPanelAnim");
                        anim.Stop();
                    }
                }
            }
        }
    }

    void FooterHandlerInterface.Initialize()
    {
    }

    /// <summary>
    /// The bag fly-to animation targets the footer Home icon and glow, so these references are
    /// taken fresh from the footer each time it is set up.
    /// </summary>
    void FooterHandlerInterface.Setup()
    {
        FooterManager.Instance.Setup(base.gameObject, FooterBar.FooterStatus.otherPage);
        timedBagFinalGlow = FooterManager.Instance.Footer.HomeGlow.GetComponent<CanvasGroup>();
        timedBagFinalIcon = FooterManager.Instance.Footer.HomeIcon;
        timedBagFinalPositionPlaceholder = FooterManager.Instance.Footer.HomeIcon.transform;


        // FooterBarStandard now points at the shared footer, so the toggles in OnEnable and
        // Signal_OnShow act on it.
        FooterBarStandard = FooterManager.Instance.Footer.gameObject;
    }

    void FooterHandlerInterface.OnHide()
    {
        FooterManager.Instance.HideBar();
    }

    /// <summary>
    /// Each footer click ends a friend challenge first, even when the click is then ignored. It
    /// acts only once any level-up popup and the event panel have been shown.
    /// </summary>
    void FooterHandlerInterface.OnHomeClick(object sender, EventArgs e)
    {
        if (PlayWithFriendsManager.Instance.ChallengeActive)
        {
            PlayWithFriendsManager.Instance.ChallengeActive = false;
        }
        if (!levelUp || levelUpPopupShown)
        {
            if (!shouldShowSpecial || specialShown)
            {
                Signal_OnHomeRelease();
            }
        }
    }

    void FooterHandlerInterface.OnFriendClick(object sender, EventArgs e)
    {
        if (PlayWithFriendsManager.Instance.ChallengeActive)
        {
            PlayWithFriendsManager.Instance.ChallengeActive = false;
        }
        if (!levelUp || levelUpPopupShown)
        {
            if (!shouldShowSpecial || specialShown)
            {
                Signal_OnFriendRelease();
            }
        }
    }

    void FooterHandlerInterface.OnCustomizeClick(object sender, EventArgs e)
    {
        if (PlayWithFriendsManager.Instance.ChallengeActive)
        {
            PlayWithFriendsManager.Instance.ChallengeActive = false;
        }
        if (!levelUp || levelUpPopupShown)
        {
            if (!shouldShowSpecial || specialShown)
            {
                Signal_OnCustomizeRelease();
            }
        }
    }

    void FooterHandlerInterface.OnShopClick(object sender, EventArgs e)
    {
        if (PlayWithFriendsManager.Instance.ChallengeActive)
        {
            PlayWithFriendsManager.Instance.ChallengeActive = false;
        }
        if (!levelUp || levelUpPopupShown)
        {
            if (!shouldShowSpecial || specialShown)
            {
                bool isPlaying = ServerConnection.Instance.CurrentState == ClientState.Playing;
                bool playerOrOpponentRematchRequest = rematchPlayerRequested || rematchOpponentRequested;
                // Same decline rule as Signal_OnHide, since the shop leaves the page.
                bool opponentDisconnecting = rematchOpponentRequested == false ? true : false;

                if (!careerTriedAgain && !isOpeningBagPage && !ServerConnection.Instance.OpponentDisconnect && !isPlaying)
                {
                    if (playerOrOpponentRematchRequest || opponentDisconnecting)
                    {
                        ServerConnection.Instance.DeclineRematchRequest();
                    }
                } 

                Signal_OnShopRelease();
            }
        }
    }
}
