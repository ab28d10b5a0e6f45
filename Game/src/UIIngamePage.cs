/*
 * Runs the in-match HUD for the soccer shooting modes. It keeps the player's and opponent's
 * scores, the five penalty shot slots, lives, medals, countdowns and turn timers, and mirrors them
 * into Unity UI objects. OnShow resets this state and, on first use, subscribes to UIRoot score
 * events through PageInitialize. It then picks which groups are visible for the current gameplay
 * type. Each frame, Update drives the 3-2-1 countdowns, the eased opponent score and the turn
 * timer bar. Score changes pass from the hit and penalty handlers into the counters, then into
 * UpdateTexts or the penalty redraws, which in career mode move the medal goal through
 * UpdateCareerExtra.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Soccer;
using Soccer.Targets;
using Soccer.Ball;

/// <summary>
/// Sits on the ingame page object. Most public references here are used without first being tested
/// for null, so they must be assigned in the scene before OnShow runs.
/// </summary>
public class UIIngamePage : MonoBehaviour
{
  //General
    public GameObject miniGamesUiContainer;
    public GameObject miniGamesLifesGroup;
    public GameObject miniGamesTimeGroup;
    public GameObject miniGamesShotCountGroup;
    public GameObject miniGamesScoreGroup;
    public GameObject miniGamesMedalsGroup;
    public GameObject penaltyMedalsGroup;
    public Sprite[] medalSprites;
    
    /// <summary>
    /// The wind widget first appears at windPlaceHolder and is then moved back to windInitialPos by
    /// AnimateWindUi.
    /// </summary>
    public RectTransform windPlaceHolder;
    public RectTransform windDirection;
    public Text windSpeed;
    public Text windLabel;
    /// <summary>
    /// Captured once in OnShow while it is still Vector3.zero, so later shows keep the first
    /// resting position and never record a spot taken mid-animation.
    /// </summary>
    private Vector3 windInitialPos;

    public ScorePlusContainer scorePlusContainer;
    public Image avatarImage;
    public Image avatarImageOpponent;
    public Text tfPlayerName;
    public Text tfScoreValue;
    public GameObject practiceGo;
    public Toggle barrierToggle;
    public Toggle targetsToggle;
	public Color TimeFillColor;
	
    public GameObject PlayerGroup;
    public GameObject OpponentGroup;
    public Text tfOppName;
    public Text tfOppScoreValue;
	  public Text tfRttDataLabel;
    public Transform matchResult;
    public Image thunderProgressFill;
    public static Color activeThunderModeBarColor = new Color32(0, 161, 214, 255);
    public static Color ghostThunderModeBarColor = new Color32(232, 233, 49, 255);
    public GameObject SuperChargedPlayer;
    public GameObject SuperChargedOpponent;

    [Header("ShotSpeed")]
    public GameObject PlayerSwipeSpeedGo;
    public Text swipeSpeed;
    public Text swipeSpeedOpp;
    public Slider swipeForce;
    public Image swipeForceArrow;
    public Image SwipeForceIcon;
    public Color SlowColor, MediumColor, FastColor, SlowColorLigt, MediumColorLight, FastColorLight;
    public Transform playerScoreContainer;
    public Transform opponentScoreContainer;
    
    public Slider thunderProgress;
    public Slider thunderProgressBack;
    public GameObject thunderEffect;
    public ParticleSystem thunderIconParticle;
    public Image thunderIcon;
    public ToggleGroup feintsToggle;
    public GameObject FeintsToggleEffect;
    public Image PlayerTimeFill;
    public Animation PlayerTimeAlertAnim;
    public ImageColor PlayerTimeAlertAnimImage;
    public Image OpponentTimeFill;
    public Animation OpponentTimeAlertAnim;
    public ImageColor OpponentTimeAlertAnimImage;
    public GameObject PauseButton;

    /// <summary>
    /// Each non-null entry is hidden by DisableStuffForReward; null slots are skipped.
    /// </summary>
    [SerializeField]
    private GameObject[] StuffToDisableInReward;


    /// <summary>
    /// The setter writes hitShot only. It neither refreshes the texts nor touches hitShotForBest,
    /// so callers must call UpdateTexts themselves.
    /// </summary>
    public int PlayerHits
    {
        get
        {
            return hitShot.Value;
        }
        set
        {
            hitShot.Set(value);
        }
    }
    /// <summary>
    /// hitShotForBest is copied from hitShot only while FakeServer is not in extra time, so points
    /// scored in extra time are not counted here.
    /// </summary>
    public int PlayerHitsForBest
    {
        get
        {
            return hitShotForBest.Value;
        }
    }

    /// <summary>
    /// Setting this writes both the real and the shown counter, so the displayed opponent score
    /// jumps straight to the new value instead of easing toward it.
    /// </summary>
    public int OpponentHits
    {
        get
        {
            return hitShotOpp.Value;
        }
        set
        {
            hitShotOpp.Set(value);
            visibleHitShotOpp.Set(value);
        }
    }
    /// <summary>
    /// hitShotOppForBest only grows through AddOpponentPoints and is cleared in SetupIngamePage.
    /// </summary>
    public int OpponentHitsForBest
    {
        get
        {
            return hitShotOppForBest.Value;
        }
    }

    /// <summary>
    /// Adds to the real opponent score, snaps the shown score to it and grows the best-tracking
    /// total. For example, 4 + 3 makes hitShotOpp 7, the shown value 7, and raises
    /// hitShotOppForBest by 3. The texts are then redrawn.
    /// </summary>
    public void AddOpponentPoints(int pointsToAdd)
    {
        hitShotOpp += pointsToAdd;
        visibleHitShotOpp = hitShotOpp;
        hitShotOppForBest += pointsToAdd;
        UpdateTexts();
    }

    protected bool wasQuickShot = true;
    protected bool wasFlawless = true;
    protected OInt totalShot = 0;
    protected OInt hitShot = 0;
    /// <summary>
    /// Holds the opponent's score as counted. visibleHitShotOpp is what the text shows; it can
    /// trail behind while Update eases it toward visibleHitShotOppDest.
    /// </summary>
    protected OInt hitShotOpp = 0;
    protected OInt visibleHitShotOpp = 0;
    protected OInt hitShotForBest = 0;
    protected OInt hitShotOppForBest = 0;
    protected OInt totalShotOpp = 0;
    /// <summary>
    /// Five slots for the current block of penalty shots: 1 means goal and 0 means miss or not yet
    /// taken. Each slot is indexed by shotIndex % 5, and the array is cleared when a new block of
    /// five starts.
    /// </summary>
    protected int[] shotResults = new int[5];
    protected int[] shotResultsOpp = new int[5];
    /// <summary>
    /// The highest per-round goal count seen in the server lists since the last reset.
    /// UpdateTextsPKNew folds it into overTimeScore when a new round begins.
    /// </summary>
    private OInt lastMaxPlScore = 0;
    private OInt lastMaxOppScore = 0;
    /// <summary>
    /// Goals carried over from finished penalty rounds. They are added to the current round's count
    /// for display.
    /// </summary>
    private OInt overTimeScore = 0;
    private OInt overTimeScoreOpp = 0;
    /// <summary>
    /// Index into recivedTrick of the trick now offered; it stays -1 until PrepareFeints runs.
    /// </summary>
    protected int currentFeint = -1;

    
    /// <summary>
    /// The trick picked on the feint toggles, where 0 means none. It is static, so it holds one
    /// value shared by every instance.
    /// </summary>
    public static int feintIndex = 0;

    /// <summary>
    /// While this has a value, Update eases visibleHitShotOpp from hitShotOpp toward it. The easing
    /// is measured from visibleHitShotOppDestUpdateAt on the master clock.
    /// </summary>
    protected Nullable<OInt> visibleHitShotOppDest = null;
    protected float visibleHitShotOppDestUpdateAt = 0f;

    /// <summary>
    /// totalLifes sets how many life icons are shown; remainingLifes sets how many of them stay
    /// opaque. Both are set together when a lives-limited mini game is set up.
    /// </summary>
    protected OInt totalLifes;
    protected OInt remainingLifes;

    /// <summary>
    /// Counts of penalty shots taken by each side. A value modulo 5 gives the next slot, and a
    /// multiple of 5 marks the start of a new block.
    /// </summary>
    protected int shotIndex;
    protected int shotIndexOpp;
    /// <summary>
    /// Per-shot results taken from the server, 1 for a goal, one list entry per slot of the current
    /// round.
    /// </summary>
    protected List<int> playerCurrScore;
    protected List<int> oppCurrScore;
    /// <summary>
    /// Raised once for each target hit by the player and cleared in OnShow.
    /// </summary>
    protected int targetHitIndex;


    protected float updateEvery;

    /// <summary>
    /// Records that the "hurry_up" sound was started, so that it is stopped once and not restarted
    /// on every frame of the alert.
    /// </summary>
    private bool hurryUpLoopSndPlaying;

    /// <summary>
    /// When true, Update feeds the remaining-turn fraction into UpdateTime_Shoots each frame.
    /// </summary>
    protected bool useShootsTime;

    /* Shooting Race Specific */
    protected bool shootingRaceTimeOutSndPlayed;

    //notices flyers
    [Header("Notices Flyers")]
    [SerializeField]
    private Color DefaultColorOutline = Color.black;
    [SerializeField]
    private Color NegativeColorOutline = Color.red;
    [SerializeField]
    private Color PositiveColorOutline = Color.green;
    protected string flyerPointsPlayer;
    protected string flyerPointsOpponent;

    /// <summary>
    /// Trick ids handed out for the match. They are 1-based, so id n shows feintsToggle child n -
    /// 1.
    /// </summary>
    protected List<int> recivedTrick;


    [SerializeField]
    private UnityEngine.UI.Outline GeneralNoticeOutline = null;
    [SerializeField]
    private GameObject GeneralNotice = null;
    /// <summary>
    /// Selects the outline colour of the general notice in ShowGeneralNotice.
    /// </summary>
    public enum GeneralNoticeTypes
    {
      Default = 0,
      Positive = 1,
      Negative = 2
    }
    public RectTransform GeneralNoticeParent;
    [SerializeField]
    private GameObject btPause = null;

    //Goal Notice
    [SerializeField]
    private GameObject GoalPositive = null;
    [SerializeField]
    private GameObject GoalNegative = null;
    public GameObject SuperCharged = null;
    public GameObject GoldBonus = null;
    public Button SwitchRoleButton = null;

    //Opponent Points
    public GameObject PointsNoticeOpponent = null;
    public Text PointsNoticeOpponentTextPoints = null;

    //Countdown
    public GameObject TimeNotice_3 = null;
    public GameObject TimeNotice_2 = null;
    public GameObject TimeNotice_1 = null;
    [NonSerialized]
    public float SecondsToWait = 0;
    /// <summary>
    /// Raised by ShowExtraTimeNotice each time a draw leads to extra time, and cleared in OnShow.
    /// </summary>
    [NonSerialized]
    public int drawCount = 0;
    /// <summary>
    /// Root of the live HUD. It is hidden while a countdown runs and shown when the countdown ends,
    /// except in Practice and Tutorial, where OnShow shows it at once.
    /// </summary>
    public GameObject Page = null;

    public SimpleNotificationArea opponentNotificationArea = null;

    //Debug
    public Text tfUserIdEditor;

    public GameObject playerPenaltyGroup;
    public GameObject opponentPenaltyGroup;
    public GameObject playerScoreGroup;
    public GameObject opponentScoreGroup;
    public GameObject shotPlayerScoreBackground;
    public GameObject shotOppScoreBackground;
    public GameObject thunderModeGO;
    //Trick Titles
    public Text tfTrick1;
    public Text tfTrick2;
    public Text tfTrick3;
    public Text tfTrick4;
    public Text tfTrick5;

    public Text superChargedPlayerText;
    public Text superChargedOpponentText;
    public Text superChargedText;
    public Text goldBonusText;

    /// <summary>
    /// Hides every assigned object in StuffToDisableInReward and leaves null entries alone.
    /// </summary>
    public void DisableStuffForReward()
    {
      for(int i = 0; i < StuffToDisableInReward.Length; i++)
      {
        if(StuffToDisableInReward[i] != null)
        {
          StuffToDisableInReward[i].SetActive(false);
        }
      }
    }

    /// <summary>
    /// Clears all score counters, lists and shot slots for a new match, and stops both timer
    /// alerts. Lives are not touched; they are set by the mini game setup.
    /// </summary>
    public void SetupIngamePage()
    {
        totalShot = 0;
        hitShot = 0;
        hitShotOpp = 0;
        visibleHitShotOpp = 0;
        // Dropping the target stops Update from easing the opponent score toward a value left over
        // from the last match.
        visibleHitShotOppDest = null;
        hitShotForBest = 0;
        hitShotOppForBest = 0;
        totalShotOpp = 0;
        overTimeScore = 0;
        overTimeScoreOpp = 0;

        playerCurrScore = new List<int>();
        oppCurrScore = new List<int>();
        shotIndex = shotIndexOpp = 0;
        for (int i = 0; i < 5; i++)
        {
            shotResults[i] = 0;
        }
        for (int i = 0; i < 5; i++)
        {
            shotResultsOpp[i] = 0;
        }

        // Stopping an Animation does not put back the colour its last frame set, so the fill
        // colour is applied again by hand after each Stop.
        PlayerTimeAlertAnim.Stop();
        PlayerTimeAlertAnimImage.ImgColor = TimeFillColor;
        OpponentTimeAlertAnim.Stop();
        OpponentTimeAlertAnimImage.ImgColor = TimeFillColor;
    }

    List<Coroutine> fadeOutLifeCoroutines = null;
    /// <summary>
    /// number is a change to remainingLifes, not a total. Icons below index totalLifes -
    /// remainingLifes count as lost; the rest are opaque, and children beyond totalLifes are
    /// hidden. For example, with totalLifes 3, UpdateLifes(-1) from 3 leaves 2: icon 0 is lost,
    /// icons 1 and 2 stay opaque.
    /// </summary>
    public void UpdateLifes(int number)
    {
        if (fadeOutLifeCoroutines == null)
        {
            fadeOutLifeCoroutines = new List<Coroutine>();
        }

        // Fades still running are stopped first, so no icon is driven by two coroutines at once.
        // An icon stopped mid-fade has alpha below 1, so below it is simply snapped to 0.3.
        for (int i = 0; i < fadeOutLifeCoroutines.Count; ++i)
        {
            if (fadeOutLifeCoroutines[i] != null)
            {
                StopCoroutine(fadeOutLifeCoroutines[i]);
            }
        }
        fadeOutLifeCoroutines.Clear();

        remainingLifes += number;

        for (int i = 0; i < miniGamesLifesGroup.transform.childCount; i++)
        {
            Image image = miniGamesLifesGroup.transform.GetChild(i).GetComponent<Image>();
            // Restores FadeOutLife's start scale of 0.95, so an icon whose fade was stopped
            // mid-way does not stay enlarged.
            image.transform.localScale = Vector3.one * .95f;

            if (i < totalLifes)
            {
                image.gameObject.SetActive(true);
                if (i >= totalLifes - remainingLifes)
                {
                    image.color = new Color(1, 1, 1, 1);
                }
                else
                {
                    // Alpha exactly 1 means the icon was still full before this call, so only a
                    // newly lost life gets the fade animation.
                    bool fadeOut = image.color.a == 1f;
                    if (fadeOut)
                    {
                        fadeOutLifeCoroutines.Add(StartCoroutine(FadeOutLife(image)));
                    }
                    else
                    {
                        image.color = new Color(1, 1, 1, .3f);
                    }
                }
            }
            else
            {
                miniGamesLifesGroup.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        // Stores the new count on the mini game data, where UpdateCareerExtra reads lifesRemaining
        // for the BoxTakedown medals.
        GameplayManager.Get().GetStateData().miniGameData.lifesRemaining = remainingLifes.Value;
    }

    /// <summary>
    /// Changes only the stored shot count; the on-screen counter is driven separately by
    /// UpdateShotCountGfx.
    /// </summary>
    public void UpdateShotCount(int number)
    {
        GameplayManager.Get().GetStateData().miniGameData.redBlueConfig.shotCount += number;
    }

    /// <summary>
    /// With 0, the counter is reset and set at once to the stored count. Otherwise it animates to
    /// the stored count plus number, which is the new value only if UpdateShotCount has not yet
    /// applied the same change. For example, stored 5 and UpdateShotCountGfx(-1) animate to 4, and
    /// UpdateShotCount(-1) then stores 4.
    /// </summary>
    public void UpdateShotCountGfx(int number)
    {
        if (number == 0)
        {
            GetComponent<AnimatedTextUpdater>().Initialize();
            GetComponent<AnimatedTextUpdater>().SetIntegerCounter(GameplayManager.Get().GetStateData().miniGameData.redBlueConfig.shotCount);
        }
        else
        {
            GetComponent<AnimatedTextUpdater>().AnimateIntegerCounter(GameplayManager.Get().GetStateData().miniGameData.redBlueConfig.shotCount + number, 0f);
        }
    }

    /// <summary>
    /// LuckyShot returns at once and leaves the HUD as it was. A time limit shows the timer group
    /// and a lives limit shows the life icons; if neither is set, only the medals and score goal
    /// are set up.
    /// </summary>
    public void SetupUiForTargetShootingMiniGame(GameplayManager.StateData state)
    {
        if (state.miniGameType == GameplayManager.MiniGameType.LuckyShot)
        {
            return;
        }

        if (state.miniGameData.useTimeLimit)
        {
            miniGamesUiContainer.SetActive(true);
            miniGamesTimeGroup.SetActive(true);
            miniGamesLifesGroup.SetActive(false);
            miniGamesScoreGroup.SetActive(true);
        }
        else if (state.miniGameData.useLifesLimit)
        {
            // totalLifes must be set before UpdateLifes(0), because its icon loop compares each
            // index against it.
            totalLifes = remainingLifes = state.miniGameData.lifesLimit;
            miniGamesUiContainer.SetActive(true);
            miniGamesLifesGroup.SetActive(true);
            miniGamesScoreGroup.SetActive(true);
            miniGamesTimeGroup.SetActive(false);
            UpdateLifes(0);
        }
        //Activate MedalProgress code
        miniGamesMedalsGroup.SetActive(true);

        //Setup Score
        state.miniGameData.completeScore = GameManager.Instance.CurrentCareerStageData.StarsDataList[Mathf.Clamp(GameManager.Instance.CurrentCareerStageData.stars, 0, 2)].value;
        miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreProgress").GetComponent<Text>().text = "0";
        miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreGoal").GetComponent<Text>().text = "/" + state.miniGameData.completeScore.ToString();

        miniGamesShotCountGroup.SetActive(false);
        // Hides the grandparent of tfScoreValue, the player's plain score box, since mini games
        // show progress against the goal instead.
        tfScoreValue.transform.parent.parent.gameObject.SetActive(false);
        OpponentGroup.SetActive(false);

        // Medals shown are clamped to 0..3, while the goal colour below uses the 0..2 index, which
        // matches the three entries of medalColors.
        UpdateMedals(Mathf.Clamp(GameManager.Instance.CurrentCareerStageData.stars, 0, 3));
        miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreGoal").GetComponent<Text>().color = medalColors[Mathf.Clamp(GameManager.Instance.CurrentCareerStageData.stars, 0, 2)];
    }

    /// <summary>
    /// Sets up the shot-count mini game HUD: shot counter, score goal and medals, with no timer or
    /// lives and no opponent.
    /// </summary>
    public void SetupUiForRedBlueMiniGame(GameplayManager.StateData state)
    {
        miniGamesUiContainer.SetActive(true);
        miniGamesTimeGroup.SetActive(false);
        miniGamesLifesGroup.SetActive(false);
        miniGamesShotCountGroup.SetActive(true);
        miniGamesScoreGroup.SetActive(true);

        //Activate MedalProgress code
        miniGamesMedalsGroup.SetActive(true);

        //Setup Score
        state.miniGameData.completeScore = GameManager.Instance.CurrentCareerStageData.StarsDataList[Mathf.Clamp(GameManager.Instance.CurrentCareerStageData.stars, 0, 2)].value;
        miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreProgress").GetComponent<Text>().text = "0";
        miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreGoal").GetComponent<Text>().text = "/" + state.miniGameData.completeScore.ToString();

        tfScoreValue.transform.parent.parent.gameObject.SetActive(false);
        OpponentGroup.SetActive(false);

        UpdateMedals(Mathf.Clamp(GameManager.Instance.CurrentCareerStageData.stars, 0, 3));

        // The counter is first reset to the stored shot count. UpdateShotCount(0) then leaves the
        // stored value as it is.
        UpdateShotCountGfx(0);
        UpdateShotCount(0);
        miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreGoal").GetComponent<Text>().color = medalColors[Mathf.Clamp(GameManager.Instance.CurrentCareerStageData.stars, 0, 2)];
    }

    /// <summary>
    /// Only in penalty kicks, and only when the coming shot can settle the match, does this show
    /// the decisive-shot notice; SuddenDeathCheck runs in every case.
    /// </summary>
    public void OnNextTurn()
    {
        bool isPenaltyKick = GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick;
        int matchPoints = IsMatchPoint();
        if(isPenaltyKick && matchPoints != 0)
        {
          // An active otherBallPhysics is taken as the opponent's shot. If only a miss would end
          // the match (-1), the side that would gain from the ending is the other one, so the flag
          // is inverted and the colour comes out as seen from the player.
          bool decisiveStriker = GameplayManager.Get().GetStateData().otherBallPhysics.gameObject.activeInHierarchy;
          if(matchPoints == -1)
          {
            decisiveStriker = !decisiveStriker;
          }
          if(decisiveStriker)
          {
            ShowGeneralNotice("ingame_decisive_shot", GeneralNoticeTypes.Negative, 1f); //Decisive Opponent
          }
          else
          {
            ShowGeneralNotice("ingame_decisive_shot", GeneralNoticeTypes.Positive, 1f);
          }
        }
        SuddenDeathCheck();
    }

    public void SetupForTutorial()
    {
        // The tutorial hides both score frames, pause and role switch, whatever OnShow turned on
        // before.
        PlayerGroup.SetActive(false);
        OpponentGroup.SetActive(false);
        PauseButton.gameObject.SetActive(false);
        SwitchRoleButton.gameObject.SetActive(false);
    }

    public void SetupFramesForPracticeShots()
    {
        PlayerTimeFill.gameObject.SetActive(false);

        PlayerGroup.SetActive(true);
        OpponentGroup.SetActive(false);

        // The pause button shows in practice only during the hard tutorial.
        PauseButton.gameObject.SetActive(TutorialManager.Get().IsInHardTutorial());
        SwitchRoleButton.gameObject.SetActive(false);

        miniGamesUiContainer.SetActive(false);
        miniGamesScoreGroup.SetActive(false);
    }

    public void SetupFramesForShots()
    {
        // Neither side is active, so time bars show only in TargetRace, which SetupPlayerFrames
        // always keeps visible.
        SetupPlayerFrames(false, false);
    }

    public void SetupFramesForAttackerDefender()
    {
        // The attacker's frame gets the time bar. The bar is then drawn empty and both alert
        // animations are stopped, so no alert is left from a previous turn.
        bool bPlayerIsAttacker = GameManager.Instance.PlayerAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Attacker;
        bool bOpponentIsAttacker = GameManager.Instance.OpponentAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Attacker;

        SetupPlayerFrames(bPlayerIsAttacker, bOpponentIsAttacker);

        UpdateTime_AttackerDefender(0f);
        PlayerTimeAlertAnim.Stop();
        PlayerTimeAlertAnimImage.ImgColor = TimeFillColor;

        OpponentTimeAlertAnim.Stop();
        OpponentTimeAlertAnimImage.ImgColor = TimeFillColor;
    }

    /// <summary>
    /// Does nothing until GameManager exists. Hides all mini game groups and shows each time bar
    /// only for the active side or in TargetRace.
    /// </summary>
    public void SetupPlayerFrames(bool bPlayerIsActive, bool bOpponentIsActive)
    {
        if (GameManager.Instance == null)
        {
            return;
        }

        PauseButton.gameObject.SetActive(true);

        miniGamesMedalsGroup.SetActive(false);
        miniGamesUiContainer.SetActive(false);
        miniGamesScoreGroup.SetActive(false);

        PlayerTimeFill.gameObject.SetActive(bPlayerIsActive || GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.TargetRace);
        // Once the player's bar is hidden, the attacker timer path returns early, so the hurry-up
        // sound it started is stopped here and its flag cleared.
        if (!PlayerTimeFill.gameObject.activeSelf)
        {
            hurryUpLoopSndPlaying = false;
            GameAudioManager.Instance.StopSound("hurry_up");
        }
        PlayerTimeAlertAnim.Stop();
        PlayerTimeAlertAnimImage.ImgColor = TimeFillColor;

        OpponentTimeFill.gameObject.SetActive(bOpponentIsActive || GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.TargetRace);
        OpponentTimeAlertAnim.Stop();
        OpponentTimeAlertAnimImage.ImgColor = TimeFillColor;
    }

    /// <summary>
    /// fAmount is the fraction of turn time left, from 0 to 1, and only the attacker's bar is
    /// drawn. The player alert runs for values in (0, 0.25]; the opponent alert runs at or below
    /// 0.3, including 0. If both are attackers, only the player's bar is updated. A hidden bar is
    /// left untouched.
    /// </summary>
    public void UpdateTime_AttackerDefender(float fAmount)
    {
        bool bPlayerIsAttacker = GameManager.Instance.PlayerAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Attacker;
        bool bOpponentIsAttacker = GameManager.Instance.OpponentAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Attacker;

        if (bPlayerIsAttacker)
        {
            if (!PlayerTimeFill.gameObject.activeInHierarchy)
            {
                return;
            }
            
            PlayerTimeFill.fillAmount = fAmount;

            if (fAmount > 0f && fAmount <= 0.25f)
            {
                if (!PlayerTimeAlertAnim.isPlaying)
                {
                    // The hurry-up sound starts only if the alert object is active and the sound
                    // has not already been started, so a replayed alert does not stack copies of
                    // it.
                    if(PlayerTimeAlertAnim.gameObject.activeSelf && !hurryUpLoopSndPlaying)
                    {
                        GameAudioManager.Instance.PlaySound("hurry_up");
                        hurryUpLoopSndPlaying = true;
                    }
                    PlayerTimeAlertAnim.Play();
                }
            }
            else
            {
                PlayerTimeAlertAnim.Stop();
                PlayerTimeAlertAnimImage.ImgColor = TimeFillColor;
            }
        }
        else if (bOpponentIsAttacker)
        {
            if (!OpponentTimeFill.gameObject.activeInHierarchy)
            {
                return;
            }

            OpponentTimeFill.fillAmount = fAmount;
            if (fAmount <= 0.3f)
            {
                if (!OpponentTimeAlertAnim.isPlaying)
                {
                    OpponentTimeAlertAnim.Play();
                }
            }
            else
            {
                OpponentTimeAlertAnim.Stop();
                OpponentTimeAlertAnimImage.ImgColor = TimeFillColor;
            }
        }
    }

    /// <summary>
    /// Each extra-time round adds to drawCount, shows the draw notice at 0.8 speed and cheers as if
    /// after a goal.
    /// </summary>
    public void ShowExtraTimeNotice()
    {
        drawCount++;
        ShowGeneralNotice("ingame_draw", GeneralNoticeTypes.Default, 0.8f);
        GameAudioManager.Instance.PlayGoalPostExultSoundSR(Vector3.zero, true);
        CrowdManager.Get().OnPlayerScored();
    }

    public void ShowToLateNotice()
    {
        ShowGeneralNotice("ingame_late", GeneralNoticeTypes.Negative, 1f);
    }

    public void ShowToEarlyNotice()
    {
        ShowGeneralNotice("ingame_early", GeneralNoticeTypes.Negative, 1f);
    }

    /// <summary>
    /// Checks EARLY, then LATE, then WRONG as case-sensitive substrings and shows the first match;
    /// any other text shows nothing. A null feedbackText throws from Contains.
    /// </summary>
    public void ShowGKMistakeNotice(string feedbackText)
    {
        if (feedbackText.Contains("EARLY"))
        {
            ShowGeneralNotice("ingame_early", GeneralNoticeTypes.Negative, 1f);
        }
        else if (feedbackText.Contains("LATE"))
        {
            ShowGeneralNotice("ingame_late", GeneralNoticeTypes.Negative, 1f);
        }
        else if (feedbackText.Contains("WRONG"))
        {
            ShowGeneralNotice("ingame_wrong_ball", GeneralNoticeTypes.Negative, 1f);
        }
    }

    /// <summary>
    /// Hides the swipe speed, the thunder effect and both goal banners, then shows only the one
    /// asked for, so two banners never show together.
    /// </summary>
    public void ShowGoalNotice(bool isBad)
    {
        PlayerSwipeSpeedGo.SetActive(false);
        thunderEffect.SetActive(false);
        GoalPositive.SetActive(false);
        GoalNegative.SetActive(false);
        if (isBad)
        {
            GoalNegative.SetActive(true);
        }
        else
        {
            GoalPositive.SetActive(true);
        }
    }

    /// <summary>
    /// Turning the object off and on again re-enables it, which restarts any animation that starts
    /// on enable, even if the banner is already visible.
    /// </summary>
    public void ShowSuperCharged()
    {
            SuperCharged.SetActive(false);
            SuperCharged.SetActive(true);
    }

    /// <summary>
    /// Restarts the gold bonus banner the same way and hides the swipe speed readout beneath it.
    /// </summary>
    public void ShowGoldBonus()
    {
      GoldBonus.SetActive(false);
      GoldBonus.SetActive(true);
      PlayerSwipeSpeedGo.SetActive(false);
    }

    public void HideExtraTimeNotice()
    {
        GeneralNotice.SetActive(false);
    }

    /// <summary>
    /// Turns the tag into local text, colours the outline by type and restarts the "Enter" state
    /// from time 0 at fCustomSpeed. Because it always restarts, a notice already showing is
    /// replaced at once, not queued.
    /// </summary>
    public void ShowGeneralNotice(string strLocalizedTag, GeneralNoticeTypes eType = GeneralNoticeTypes.Default, float fCustomSpeed = 1f)
    {
      if (eType == GeneralNoticeTypes.Default)
      {
        GeneralNoticeOutline.effectColor = DefaultColorOutline;
      }
      else if(eType == GeneralNoticeTypes.Positive)
      {
        GeneralNoticeOutline.effectColor = PositiveColorOutline;
      }
      else if (eType == GeneralNoticeTypes.Negative)
      {
        GeneralNoticeOutline.effectColor = NegativeColorOutline;
      }

      string textToDisplay = LocalizationManager.Instance.GetLocaleString(strLocalizedTag);
      PlayerSwipeSpeedGo.SetActive(false);
      thunderEffect.SetActive(false);

      GeneralNotice.SetActive(true);
      Animator GeneralNoticeAnimator = GeneralNotice.GetComponent<Animator>();
      GeneralNoticeAnimator.speed = fCustomSpeed;
      GeneralNoticeAnimator.Play("Enter", 0, 0f);
      GeneralNotice.GetComponentInChildren<Text>().text = textToDisplay;
    }

    /// <summary>
    /// Player point flyers are held back until the ShootingRaceTutorial step is done.
    /// </summary>
    public void ShowPlayerPointsNotice(int points, int extraScore, TargetHit hit)
    {
        if (!TutorialManager.Get().GetStateDone(typeof(ShootingRaceTutorial)))
        {
            return;
        }

        scorePlusContainer.ShowPlayerPointsNotice(points, extraScore, hit);
    }

    public void ShowMultiplePlayerPointsNotice(int points, int extraScore, TargetHit hit, float life)
    {
        if (!TutorialManager.Get().GetStateDone(typeof(ShootingRaceTutorial)))
        {
            return;
        }

        scorePlusContainer.ShowMultiplePlayerPointsNotice(points, extraScore, hit, life);
    }

    public void HidePlayerPointsNotice()
    {
        scorePlusContainer.HidePlayerPointsNotice();
    }

    /// <summary>
    /// The flyer turns gold when points are above the outer-ring value of this target type,
    /// otherwise cyan. For example, an outer ring worth 1 and points 3 give gold. Stop, Reset and
    /// Play restart the flyer from its first frame on every hit.
    /// </summary>
    public void ShowPointsNoticeOpponent(TargetBase target, int points)
    {
        PointsNoticeOpponent.SetActive(true);
        PointsNoticeOpponent.GetComponent<Animation>().Stop();
        GameUtils.Reset(PointsNoticeOpponent.GetComponent<Animation>());
        PointsNoticeOpponent.GetComponent<Animation>().Play();
        PointsNoticeOpponentTextPoints.color = points > ConfigurationManager.Instance.GetTargetPoints(target.targetType, TargetPart.Outer) ? new Color32(255, 200, 15, 255) : new Color32(0, 223, 250, 255);
        PointsNoticeOpponentTextPoints.text = "+" + points.ToString();
        PointsNoticeOpponentTextPoints.transform.Find("fireball").gameObject.SetActive(false);

    }
    /// <summary>
    /// Same flyer as above, keyed by target type instead of a target object; the server-driven
    /// OnOpponentScoreChanged uses this one.
    /// </summary>
    public void ShowPointsNoticeOpponent(  TargetType type, int points)
    {
      PointsNoticeOpponent.SetActive(true);
      PointsNoticeOpponent.GetComponent<Animation>().Stop();
      GameUtils.Reset(PointsNoticeOpponent.GetComponent<Animation>());
      PointsNoticeOpponent.GetComponent<Animation>().Play();
      PointsNoticeOpponentTextPoints.color = points > ConfigurationManager.Instance.GetTargetPoints(type, TargetPart.Outer) ? new Color32(255, 200, 15, 255) : new Color32(0, 223, 250, 255);
      PointsNoticeOpponentTextPoints.text = "+" + points.ToString();
      PointsNoticeOpponentTextPoints.transform.Find("fireball").gameObject.SetActive(false);

    }

    /// <summary>
    /// Start time of the normal countdown in UTC wall-clock time; UpdateCountdown measures elapsed
    /// seconds from it.
    /// </summary>
    DateTime beginCountdownDate;
    bool countdownStarted = false;
    /// <summary>
    /// Starts the 3-2-1 countdown on the device clock and hides the HUD until it ends. Clearing
    /// isInExtraTime keeps the extra-time countdown from running alongside it.
    /// </summary>
    public void ShowTimeCountdown()
    {
        countdownStarted = true;
        isInExtraTime = false;
        beginCountdownDate = DateTime.UtcNow;
        Page.SetActive(false);
        TimeNotice_1.SetActive(false);
        TimeNotice_2.SetActive(false);
        TimeNotice_3.SetActive(false);
        SuperCharged.SetActive(false);
        GoldBonus.SetActive(false);
    }

    double beginExtraCountdownMatchTime;
    float deltaForExtraTimeCountdown = 0.0f;
    bool isInExtraTime = false;
    /// <summary>
    /// matchTime is a server timestamp in milliseconds. The countdown span runs from it to 3000 ms
    /// later and is split into three digit spans. For example, matchTime 10000 with server time now
    /// 10600 gives 13000 - 10600 = 2400, so deltaForExtraTimeCountdown is 800. The Page object is
    /// not hidden here.
    /// </summary>
    public void ShowTimeCountdownForExtraTime(double matchTime)
    {
        beginExtraCountdownMatchTime = matchTime;
        double extraMatchTime = matchTime + 3.0f * 1000.0f;
        float extraMatchTimeDelta = (float)(extraMatchTime - PlayerData.Instance.currentServerUnixTimestamp);
        deltaForExtraTimeCountdown = extraMatchTimeDelta / 3.0f;
        isInExtraTime = true;
        TimeNotice_1.SetActive(false);
        TimeNotice_2.SetActive(false);
        TimeNotice_3.SetActive(false);
        SuperCharged.SetActive(false);
        GoldBonus.SetActive(false);
    }

    /// <summary>
    /// Reports only the normal countdown; the extra-time countdown does not count here.
    /// </summary>
    public bool IsCountdownActive()
    {
        return countdownStarted;
    }

    public void OnReleasePracticeDistance()
    {
        GameAudioManager.Instance.PlaySound("click");
        GameplayManager.Get().OnPracticeChangeDistance();
    }

    public void OnReleasePracticePosition()
    {
        GameAudioManager.Instance.PlaySound("click");
        GameplayManager.Get().OnPracticeChangePosition();
    }

    /// <summary>
    /// Outside practice the toggle has no effect. isOn is read after the toggle changed, so it
    /// already holds the new state.
    /// </summary>
    public void OnTogglePracticeWall()
    {
        bool isPractice = GameplayManager.Get().GetStateData().isPractice;
        if (isPractice)
        {
            GameAudioManager.Instance.PlaySound("click");
            WallManager wallManager = WallManager.Get();
            if (barrierToggle.isOn)
            {
                wallManager.ShowWall();
            }
            else
            {
                wallManager.HideWall();
            }
        }
    }

    /// <summary>
    /// Plays only the click sound; nothing else reads the targets toggle here.
    /// </summary>
    public void OnTogglePracticeTargets()
    {
        GameAudioManager.Instance.PlaySound("click");
    }

    /// <summary>
    /// Elapsed seconds since ShowTimeCountdown pick the digit: 3 in (0, 0.5), 2 in (1, 1.2) and 1
    /// in (2, 2.5), each shown once through its shown flag. At 3 seconds or more it hides the
    /// digits, shows the HUD, notifies the server and starts the match.
    /// </summary>
    void UpdateCountdown()
    {
        if (!countdownStarted)
        {
            return;
        }

        double delta = (double)(DateTime.UtcNow - beginCountdownDate).TotalMilliseconds;
        delta /= 1000;
        if (delta < 3)
        {
            if (delta > 0f && delta < .5f && !shown3)
            {
                GameAudioManager.Instance.PlaySound("321");
                shown3 = true;

                TimeNotice_1.SetActive(false);
                TimeNotice_2.SetActive(false);
                TimeNotice_3.SetActive(true);
            }
            if (delta > 1f && delta < 1.2f && !shown2)
            {
                GameAudioManager.Instance.PlaySound("321");
                shown2 = true;

                TimeNotice_1.SetActive(false);
                TimeNotice_3.SetActive(false);
                TimeNotice_2.SetActive(true);
            }
            if (delta > 2f && delta < 2.5f && !shown1)
            {
                GameAudioManager.Instance.PlaySound("321");
                shown1 = true;

                TimeNotice_2.SetActive(false);
                TimeNotice_3.SetActive(false);
                TimeNotice_1.SetActive(true);
            }
        }
        else
        {
            TimeNotice_3.SetActive(false);
            TimeNotice_2.SetActive(false);
            TimeNotice_1.SetActive(false);

            Page.SetActive(true);

            if (GameManager.BotEnabled)
            {
                // The bot is switched on only once the countdown ends, so it cannot act during the
                // 3-2-1.
                FakeServer.Instance.ActivateBot(true);
            }

            ServerConnection.Instance.OnCountdownFinish();

            countdownStarted = false;
            // These flags are shared with the extra-time countdown, so they are cleared here for
            // the next countdown to show every digit again.
            shown1 = shown2 = shown3 = false;

            bool isPractice = GameplayManager.Get().GetStateData().isPractice;
            practiceGo.gameObject.SetActive(isPractice);
            if (isPractice)
            {
                WallManager wallManager = WallManager.Get();
                // The wall is shown again if WallManager still has it enabled, and the toggle
                // follows it; targets are always back on.
                if (wallManager.showWall)
                {
                    wallManager.ShowWall();
                    barrierToggle.isOn = true;
                }
                targetsToggle.isOn = true;
            }


            {
                GameplayManager.StateData data = GameplayManager.Get().GetStateData();

                GameplayManager.Get().GetComponent<GameplaySounds>().PlayWistle();

                CrowdManager.Get().OnGameStarted();

                if (data.gameType == GameplayManager.GameType.MiniGame)
                {
                    GameplayManager.Get().UnPauseMatchTime();
                    // Inputs are enabled here only for these three mini game types; any other type
                    // must enable its inputs elsewhere.
                    if (data.miniGameType == GameplayManager.MiniGameType.LuckyShot ||
                            data.miniGameType == GameplayManager.MiniGameType.Crossbar ||
                            data.miniGameType == GameplayManager.MiniGameType.BoxTakedown)
                    {
                        data.playerInputs.EnableInputs();
                    }
                }
                else
                {
                    // ballFire is 1-based, so config entry ballFire - 1 sets each side's starting
                    // thunder progress, and ballFire must be at least 1.
                    data.ballBonus.SetThunderProgress(Soccer.Soccer.fireModeConfigs[data.playerShots.ballFire - 1].startProgress);
                    data.otherBallBonus.SetThunderProgress(Soccer.Soccer.fireModeConfigs[data.otherPlayerShots.ballFire - 1].startProgress);

                }
            }
        }
    }

    IEnumerator ShowPageCO()
    {
    yield break;
  }

  /// <summary>
  /// Once-only flags for digits 1, 2 and 3, shared by both countdown methods.
  /// </summary>
  bool shown1 = false, shown2 = false, shown3 = false;
  /// <summary>
  /// Elapsed seconds on the server clock since beginExtraCountdownMatchTime pick the digit. Each
  /// digit starts at 0, 1 or 2 seconds and lasts deltaForExtraTimeCountdown / 2. The ending matches
  /// UpdateCountdown except that it neither calls OnCountdownFinish nor sets thunder progress.
  /// </summary>
  void UpdateCountdownForExtraTime()
  {
    if(!isInExtraTime)
    {
      return;
    }
    double deltaTime = PlayerData.Instance.currentServerUnixTimestamp - beginExtraCountdownMatchTime;
    deltaTime /= 1000;
    if (deltaTime < 3)
    {
      if (deltaTime > 0.0f && deltaTime < deltaForExtraTimeCountdown/2.0f && !shown3)
      {
                GameAudioManager.Instance.PlaySound("321");
        shown3 = true;

        TimeNotice_1.SetActive(false);
        TimeNotice_2.SetActive(false);
        TimeNotice_3.SetActive(false);
        TimeNotice_3.SetActive(true);
      }
      if (deltaTime > 1.0f && deltaTime < 1.0f + deltaForExtraTimeCountdown / 2.0f && !shown2)
      {
                GameAudioManager.Instance.PlaySound("321");
        shown2 = true;

        TimeNotice_1.SetActive(false);
        TimeNotice_2.SetActive(false);
        TimeNotice_3.SetActive(false);
        TimeNotice_2.SetActive(true);
      }
      if (deltaTime > 2.0f && deltaTime < 2.0f + deltaForExtraTimeCountdown / 2.0f && !shown1)
      {
                GameAudioManager.Instance.PlaySound("321");
        shown1 = true;

        TimeNotice_1.SetActive(false);
        TimeNotice_2.SetActive(false);
        TimeNotice_3.SetActive(false);
        TimeNotice_1.SetActive(true);
      }
    }
    else
    {
      TimeNotice_3.SetActive(false);
      TimeNotice_2.SetActive(false);
      TimeNotice_1.SetActive(false);

      Page.SetActive(true);

      if (GameManager.BotEnabled)
      {
        FakeServer.Instance.ActivateBot(true);
      }

      isInExtraTime = false;
      shown1 = shown2 = shown3 = false;

      bool isPractice = GameplayManager.Get().GetStateData().isPractice;
      practiceGo.gameObject.SetActive(isPractice);
      if (isPractice)
      {
        WallManager wallManager = WallManager.Get();
        if (wallManager.showWall)
        {
          wallManager.ShowWall();
          barrierToggle.isOn = true;
        }
        targetsToggle.isOn = true;
      }

      {
        GameplayManager.StateData data = GameplayManager.Get().GetStateData();

        GameplayManager.Get().GetComponent<GameplaySounds>().PlayWistle();

        CrowdManager.Get().OnGameStarted();

        if (data.gameType == GameplayManager.GameType.MiniGame)
        {
                    GameplayManager.Get().UnPauseMatchTime();
                    if (data.miniGameType == GameplayManager.MiniGameType.LuckyShot ||
              data.miniGameType == GameplayManager.MiniGameType.Crossbar ||
              data.miniGameType == GameplayManager.MiniGameType.BoxTakedown)
          {
                        data.playerInputs.EnableInputs();
                    }
        }
      }
    }
  }

  /// <summary>
  /// Turns each shot count into its place in the block of five, with a finished block counted as 5
  /// rather than 0. For example, 10 becomes 5 and 6 becomes 1. When the player has finished a block
  /// and the opponent has taken 4 or 5, the player gets the next trick. When both have taken 5, the
  /// bot's trick is also reset and all ten slots are cleared.
  /// </summary>
  void SuddenDeathCheck()
    {
        int currIndex = shotIndex % 5;
        if (currIndex == 0 && shotIndex > 0)
        {
            // Only a non-zero multiple of 5 becomes 5; a count of 0 stays 0, so the check below
            // cannot fire before any shot.
            currIndex = 5;
        }
        int currIndexOpp = shotIndexOpp % 5;
        if (currIndexOpp == 0 && shotIndexOpp > 0)
        {
            currIndexOpp = 5;
        }
        bool hasOtherAI = GameplayManager.Get().GetStateData().aiEnabled;
        if ((currIndex == 5 && currIndexOpp == 4) || (currIndex == 5 && currIndexOpp == 5))
        {
            GiveExtraFeints();
        }
        if (currIndex == 5 && currIndexOpp == 5)
        {
            GiveExtraFeintsBot();
        }
        if (currIndex == 5 && currIndexOpp == 5)
        {
            for (int i = 0; i < 5; i++)
            {
                playerScoreContainer.GetChild(i).GetChild(0).GetComponent<Image>().color = Color.clear;
            }
            for (int i = 0; i < 5; i++)
            {
                opponentScoreContainer.GetChild(i).GetChild(0).GetComponent<Image>().color = Color.clear;
            }
        }
    }

    /// <summary>
    /// Redraws both penalty rows from the server lists and shows each total as carried-over goals
    /// plus this round's goals. It expects at most five entries per list, one per slot child.
    /// </summary>
    private void UpdateTextsPKNew()
    {
        int playerScoreCount = playerCurrScore.Count;
        int oppScoreCount = oppCurrScore.Count;


        // Two empty lists mean a new round has begun. The larger of the last round's best counts
        // goes onto both totals, so both sides start level. For example, a round ended at 3 and 3
        // adds 3 to each. lastMax is then cleared, so a second empty call adds nothing.
        if (playerScoreCount == 0 && oppScoreCount == 0)
        {
            overTimeScore += Mathf.Max(lastMaxPlScore.Value, lastMaxOppScore.Value);
            overTimeScoreOpp += Mathf.Max(lastMaxPlScore.Value, lastMaxOppScore.Value);
            lastMaxPlScore = 0;
            lastMaxOppScore = 0;
        }

        OInt plScore = 0;
        for (int i = 0; i < playerScoreCount; i++)
        {
            // 1 paints the slot green; any other value paints it red. Slots past the list length
            // are cleared below.
            playerScoreContainer.GetChild(i).GetChild(0).GetComponent<Image>().color = playerCurrScore[i] == 1 ? Color.green : Color.red;
            plScore += playerCurrScore[i] == 1 ? 1 : 0;
        }

        for (int i = playerScoreCount; i < 5; i++)
        {
            playerScoreContainer.GetChild(i).GetChild(0).GetComponent<Image>().color = Color.clear;
        }

        OInt oppScore = 0;
        for (int i = 0; i < oppScoreCount; i++)
        {
            opponentScoreContainer.GetChild(i).GetChild(0).GetComponent<Image>().color = oppCurrScore[i] == 1 ? Color.green : Color.red;
            oppScore += oppCurrScore[i] == 1 ? 1 : 0;
        }

        for (int i = oppScoreCount; i < 5; i++)
        {
            opponentScoreContainer.GetChild(i).GetChild(0).GetComponent<Image>().color = Color.clear;
        }

        if (GameManager.isInCareerMode)
        {
            UpdateCareerExtra();
        }

        // Each side keeps its best count seen in this round, so the carry-over above uses the
        // final state of the round even after the lists are cleared.
        lastMaxPlScore = Mathf.Max(lastMaxPlScore.Value, plScore.Value);
        lastMaxOppScore = Mathf.Max(oppScore.Value, lastMaxOppScore.Value);
        tfScoreValue.text = (plScore + overTimeScore).ToString();

        tfOppScoreValue.text = (oppScore + overTimeScoreOpp).ToString();

        if (!FakeServer.Instance.isExtraTime)
        {
            hitShotForBest = hitShot;
        }

    }

    /// <summary>
    /// Draws both score texts from the counters but redraws only the slots of the side that just
    /// shot, using the local result arrays. For example, shotIndex 7 gives 2, so slots 0 and 1 are
    /// painted from shotResults and slots 2 to 4 are cleared.
    /// </summary>
    private void UpdateTextsPK(bool isPlayer)
    {
        tfScoreValue.text = hitShot.ToString();
        tfOppScoreValue.text = visibleHitShotOpp.ToString();

        if (!FakeServer.Instance.isExtraTime)
        {
            hitShotForBest = hitShot;
        }

        if (isPlayer)
        {
            int currIndex = (shotIndex % 5);
            if (currIndex == 0 && shotIndex > 0)
            {
                currIndex = 5;
            }
            for (int i = 0; i < currIndex; i++)
            {
                playerScoreContainer.GetChild(i).GetChild(0).GetComponent<Image>().color = shotResults[i] == 1 ? Color.green : Color.red;
            }
            for (int i = currIndex; i < 5; i++)
            {
                playerScoreContainer.GetChild(i).GetChild(0).GetComponent<Image>().color = Color.clear;
            }
        }
        else
        {
            int currIndex = (shotIndexOpp % 5);
            if (currIndex == 0 && shotIndexOpp > 0)
            {
                currIndex = 5;
            }
            for (int i = 0; i < currIndex; i++)
            {
                opponentScoreContainer.GetChild(i).GetChild(0).GetComponent<Image>().color = shotResultsOpp[i] == 1 ? Color.green : Color.red;
            }
            for (int i = currIndex; i < 5; i++)
            {
                opponentScoreContainer.GetChild(i).GetChild(0).GetComponent<Image>().color = Color.clear;
            }
        }

        if (GameManager.isInCareerMode)
        {
            UpdateCareerExtra();
        }

    }

    /// <summary>
    /// In career penalty kicks the medals depend on goals conceded. 0 conceded gives 3 medals; more
    /// than StarsDataList[1] gives 1; more than StarsDataList[2], or -1 when there are only two
    /// entries, gives 2; anything else leaves the medals as they are. For example, with [1] = 2 and
    /// [2] = 0, conceding 3 gives 1 medal and conceding 1 gives 2.
    /// </summary>
    private void UpdateCareerExtraFK(GameplayManager.StateData data)
    {

        if (OpponentHits <= 0)
        {
            UpdateMedals(3);
            return;
        }
        int scoreWinsTwoStars = GameManager.Instance.CurrentCareerStageData.StarsDataList.Count > 2 ? GameManager.Instance.CurrentCareerStageData.StarsDataList[2].value : -1;
        int scoreWinsOneStar = GameManager.Instance.CurrentCareerStageData.StarsDataList[1].value;
        if (OpponentHits > scoreWinsOneStar)
        {
            UpdateMedals(1);
        }
        else if (OpponentHits > scoreWinsTwoStars)
        {
            UpdateMedals(2);
        }
    }

    /// <summary>
    /// Moves the career medal goal. Penalty kicks go to the conceded-goals rule. BoxTakedown first
    /// grades lives left, and the goal is then raised or lowered against hitShot using the stage's
    /// star values.
    /// </summary>
    private void UpdateCareerExtra()
    {

        GameplayManager.StateData data = GameplayManager.Get().GetStateData();
        if (data.gameType == GameplayManager.GameType.PenaltyKicks)
        {
            UpdateCareerExtraFK(data);
            return;
        }
        if(data.gameType == GameplayManager.GameType.MiniGame && data.miniGameData.minigameType == GameplayManager.MiniGameType.BoxTakedown)
        {
          // Keeping every life gives 3 medals. Otherwise lives left are checked against
          // StarsDataList[1] for 2 medals and [0] for 1. After 1 medal the code goes on to the
          // score check below, which can set the medals again.
          if(data.miniGameData.useLifesLimit && (data.miniGameData.lifesRemaining >= data.miniGameData.lifesLimit))
          {
            UpdateMedals(3);
            return;
          }
          else
          {
            int scoreWinsTwoStars = GameManager.Instance.CurrentCareerStageData.StarsDataList[1].value;
            int scoreWinsOneStar = GameManager.Instance.CurrentCareerStageData.StarsDataList[0].value;
            if (data.miniGameData.lifesRemaining >= scoreWinsTwoStars)
            {
                UpdateMedals(2);
                return;
            }
            else if(data.miniGameData.lifesRemaining >= scoreWinsOneStar)
            {
                UpdateMedals(1);
            }
          }
        }
        // Once the goal is reached, the first star value above it becomes the new goal and its
        // index the medal count. For example, with values [10, 20, 30], goal 10 and score 12, the
        // goal becomes 20 and medals become 1. It moves one step per call, so score 25 needs a
        // second call to reach 30. With no higher value, 3 medals are shown.
        if (hitShot >= data.miniGameData.completeScore)
        {
            int currScore = 0;
            foreach (CareerManager.CareerStarsData cd in GameManager.Instance.CurrentCareerStageData.StarsDataList)
            {
                if (data.miniGameData.completeScore < cd.value)
                {
                    data.miniGameData.previousCompleteScore = data.miniGameData.completeScore;
                    data.miniGameData.completeScore = GameManager.Instance.CurrentCareerStageData.StarsDataList[currScore].value;
                    miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreGoal").GetComponent<Text>().text = "/" + data.miniGameData.completeScore.ToString();
                    miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreGoal").GetComponent<Text>().color = medalColors[currScore];
                    UpdateMedals(currScore);
                    return;
                }
                currScore++;
            }
            UpdateMedals(3);
        }
        else if (hitShot < data.miniGameData.previousCompleteScore)
        {
            int currScore = 0;
            foreach (CareerManager.CareerStarsData cd in GameManager.Instance.CurrentCareerStageData.StarsDataList)
            {

                if (hitShot < cd.value)
                {
                    data.miniGameData.completeScore = cd.value; ;
                    data.miniGameData.previousCompleteScore = currScore == 0 ? 0 : GameManager.Instance.CurrentCareerStageData.StarsDataList[currScore - 1].value;
                    miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreGoal").GetComponent<Text>().text = "/" + data.miniGameData.completeScore.ToString();
                    miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreGoal").GetComponent<Text>().color = medalColors[currScore];
                    UpdateMedals(currScore);
                    break;
                }
                currScore++;
            }
        }
    }
    /// <summary>
    /// Goal-text colours, indexed by the medal count 0..2; any index must stay below 3.
    /// </summary>
    public static Color[] medalColors = { new Color32(255, 118, 56, 255),
      new Color32(164, 218, 255, 255),
      new Color32(235, 236, 33, 255)};

    /// <summary>
    /// Re-enables this page, picks the penalty or mini game medal group and, for up to three star
    /// entries, writes each threshold. The first medal reads "win_label" when its value is 0.
    /// Medals below currentMedalCount are shown, and only ones newly shown get the fade-in.
    /// </summary>
    private void UpdateMedals(int currentMedalCount)
    {
        gameObject.SetActive(true);
        Transform medalsTransform = GameplayManager.Get().GetStateData().gameType == GameplayManager.GameType.PenaltyKicks ? penaltyMedalsGroup.transform : miniGamesMedalsGroup.transform;

        for (int i = 0; i < 3 && i < GameManager.Instance.CurrentCareerStageData.StarsDataList.Count; i++)
        {
            GameObject medal = medalsTransform.transform.Find("Active").GetChild(i).gameObject;
            GameObject medalText = medalsTransform.transform.Find("Scores").GetChild(i).gameObject;
            int score = GameManager.Instance.CurrentCareerStageData.StarsDataList[i].value;
            medalText.GetComponent<Text>().text = score.ToString();
            if (i == 0 && score == 0)
            {
                medalText.GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("win_label");
            }
            bool isActive = medal.activeInHierarchy;
            medal.SetActive(i < currentMedalCount);
            if (i < currentMedalCount && !isActive)
            {
                StartCoroutine(FadeInMedal(medal.GetComponent<Image>()));
            }
        }
    }

    /// <summary>
    /// t is remaining turn time over match duration. Both alerts play when 0 &lt; t &lt; 0.16 with
    /// under 10 seconds left; for example, 9 of 60 seconds gives 0.15. Outside that range a running
    /// hurry-up sound is stopped. At t ≤ 0 during a turn the buzz plays once until time goes above
    /// zero again.
    /// </summary>
    private void UpdateTime_Shoots(float t)
    {
        PlayerTimeFill.fillAmount = t;
       OpponentTimeFill.fillAmount = t;

        if (t > 0.0f && t < .16f && TurnManager.Instance.RemainingTime < 10.0f)
        {
            if (!PlayerTimeAlertAnim.isPlaying)
            {
                PlayerTimeAlertAnim.Play();
            }
            if (!OpponentTimeAlertAnim.isPlaying)
            {
                OpponentTimeAlertAnim.Play();
            }
        }
        else
        {
            if (hurryUpLoopSndPlaying)
            {
                hurryUpLoopSndPlaying = false;
                GameAudioManager.Instance.StopSound("hurry_up");
            }
        }
        if (t <= 0.0f && TurnManager.Instance.IsTurnStarted())
        {
            if (!shootingRaceTimeOutSndPlayed)
            {
                shootingRaceTimeOutSndPlayed = true;
                GameAudioManager.Instance.PlaySound("buzz_time_out");
            }
            if (hurryUpLoopSndPlaying)
            {
                GameAudioManager.Instance.StopSound("hurry_up");
                hurryUpLoopSndPlaying = false;
            }
        }
        else
        {
            shootingRaceTimeOutSndPlayed = false;
        }
    }

    /// <summary>
    /// Base points come from the target part, plus extras: the fire config's extraPoints with
    /// thunder, 2 for gold and 1 for a moving target. For example, inner 3 with thunder extra 2,
    /// gold and movement shows 3 and +5 separately and adds 8 to hitShot.
    /// </summary>
    private void OnPlayerScoreChanged(TargetHit hitTarget)
    {
        bool isPenaltyKick = GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick;

        int score = ConfigurationManager.Instance.GetTargetPoints(hitTarget.target.targetType, hitTarget.part);
        int extraScore = GameplayManager.Get().GetStateData().ballBonus.thunderBonus ?
                    Soccer.Soccer.fireModeConfigs[GameplayManager.Get().GetStateData().playerShots.ballFire - 1].extraPoints : 0;
        extraScore += GameplayManager.Get().GetStateData().ballBonus.goldBonus ? 2 : 0;

        if(hitTarget.target is MovableTargetBase)
        {
          extraScore += ((MovableTargetBase)hitTarget.target).speed > 0f ? 1 : 0;
        }

        GameplayManager.Get().GetStateData().ballBonus.AddThunderProgress(hitTarget.part == TargetPart.Inner ? Soccer.Soccer.innerTargetThunderAmount : Soccer.Soccer.outerTargetThunderAmount);
        ShowPlayerPointsNotice(score, extraScore, hitTarget);
        score += extraScore;
        hitShot += score;
        if (isPenaltyKick)
        {
            // Marks the current slot as a goal without moving shotIndex on; the penalty goal and
            // miss calls move the index.
            shotResults[shotIndex % 5] = 1;
        }

        targetHitIndex++;
        UpdateTexts();
    }

    /// <summary>
    /// Same scoring as the player's hits, but the opponent flyer shows the full total, and the
    /// shown score snaps to the real one.
    /// </summary>
    private void OnOpponentScoreChanged(TargetBase target, TargetPart part)
    {
        bool isPenaltyKick = GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick;

        int score = ConfigurationManager.Instance.GetTargetPoints(target.targetType, part);
        score += GameplayManager.Get().GetStateData().otherBallBonus.thunderBonus ?
                    Soccer.Soccer.fireModeConfigs[GameplayManager.Get().GetStateData().otherPlayerShots.ballFire - 1].extraPoints : 0;
        score += GameplayManager.Get().GetStateData().otherBallBonus.goldBonus ? 2 : 0;

        if(target is MovableTargetBase)
        {
          score += ((MovableTargetBase)target).speed > 0f ? 1 : 0;
        }

        GameplayManager.Get().GetStateData().otherBallBonus.AddThunderProgress(part == TargetPart.Inner ? Soccer.Soccer.innerTargetThunderAmount : Soccer.Soccer.outerTargetThunderAmount);
        hitShotOpp += score;
        visibleHitShotOpp = hitShotOpp;
        ShowPointsNoticeOpponent(target, score);
        if (isPenaltyKick)
        {
            shotResultsOpp[shotIndexOpp % 5] = 1;
        }

        UpdateTexts();
    }

    /// <summary>
    /// Copies the server lists into the five-slot arrays, so each list must have at most five
    /// entries. The lists themselves are kept, not copied, for UpdateTextsPKNew to read. Sudden
    /// death is checked afterwards.
    /// </summary>
    public void UpdateGKUiFromServer(List<int> player, List<int> otherPlayer)
    {
        for (int i = 0; i < player.Count; i++)
        {
            shotResults[i] = player[i];
        }
        for (int i = 0; i < otherPlayer.Count; i++)
        {
            shotResultsOpp[i] = otherPlayer[i];
        }
        playerCurrScore = player;
        oppCurrScore = otherPlayer;
        UpdateTextsPKNew();
        SuddenDeathCheck();
    }

    /// <summary>
    /// Career mini games write only the progress text. Other modes write both scores and take the
    /// best-score snapshot outside extra time. Career mode always ends by moving the medal goal.
    /// </summary>
    public void UpdateTexts()
    {
            if (GameManager.isInCareerMode)
            {
                if (GameplayManager.Get().GetStateData().gameType == GameplayManager.GameType.MiniGame)
                {
                    miniGamesScoreGroup.transform.Find("ScoreContainer").transform.Find("tfScoreProgress").GetComponent<Text>().text = hitShot.ToString();
                }
                else
                {
                    tfScoreValue.text = hitShot.ToString();
                    tfOppScoreValue.text = visibleHitShotOpp.ToString();

                    if (!FakeServer.Instance.isExtraTime)
                    {
                        hitShotForBest = hitShot;
                    }
                }
                UpdateCareerExtra();
            }
            else
            {
                tfScoreValue.text = hitShot.ToString();
                tfOppScoreValue.text = visibleHitShotOpp.ToString();

                if (!FakeServer.Instance.isExtraTime)
                {
                    hitShotForBest = hitShot;
                }
            }
    }

    /// <summary>
    /// Returns 1 for a player lead, 2 for a draw and 0 otherwise. It compares the real opponent
    /// score, not the eased one shown on screen.
    /// </summary>
    public int CheckIWon()
    {

        if (hitShot > hitShotOpp)
        {
            return 1;
        }
        else if (hitShot == hitShotOpp)
        {
            return 2;
        }
        return 0;
    }

    public void ShowOpponentNotificationArea(string textTag)
    {
        // The area is switched on before Show, so a message arriving while it is inactive is still
        // shown.
        if(!opponentNotificationArea.gameObject.activeSelf)
        {
            opponentNotificationArea.gameObject.SetActive(true);
        }
        opponentNotificationArea.Show(LocalizationManager.Instance.GetLocaleString(textTag));
    }

    public void HideOpponentNotificationArea()
    {
        opponentNotificationArea.Hide();
    }

    /// <summary>
    /// Hides the wind widget until neither the normal countdown nor a ball in flight is running. It
    /// then shows the widget at the placeholder at 1.4 scale, waits 0.8 seconds and moves it back
    /// 0.1 units per frame while shrinking it toward 1.
    /// </summary>
    IEnumerator AnimateWindUi(float wind, float angle, bool animate)
    {
        Soccer.Ball.BallPhysics ball = GameplayManager.Get().GetStateData().ballPhysics;
        Transform windUIParent = windDirection.parent;
        windUIParent.gameObject.SetActive(false);

        while (IsCountdownActive() || ball.physicsEnabled)
        {
            yield return null;
        }

        windUIParent.gameObject.SetActive(true);
        Vector3 endPos = windPlaceHolder.position;
        windDirection.eulerAngles = new Vector3(0f, 0f, angle);
        windSpeed.text = wind.ToString("F1");
        windUIParent.position = endPos;
        windUIParent.localScale = Vector3.one * 1.4f;
        windUIParent.GetComponent<Animation>().Play();

        yield return new WaitForSeconds(.8f);

        // MoveTowards lands exactly on the target, so this exact comparison ends the loop once the
        // widget is back in place.
        while (windUIParent.position != windInitialPos)
        {
            windUIParent.position = Vector3.MoveTowards(windUIParent.position, windInitialPos, .1f);
            windUIParent.localScale = Vector3.Lerp(windUIParent.localScale, Vector3.one, .2f);
            yield return null;
        }
    }

    /// <summary>
    /// Starts transparent at scale 1 and grows toward 2 at 6 units per second while alpha eases
    /// toward 1, then pauses 0.4 seconds. The shrink aims at 1.24 but stops at 1.25, because Lerp
    /// only approaches its target and would never reach 1.24 itself.
    /// </summary>
    IEnumerator FadeInMedal(Image image)
    {
        Color startColor = image.color;
        startColor.a = 0;
        Color endColor = image.color;
        endColor.a = 1;
        image.color = startColor;
        image.rectTransform.localScale = Vector3.one * 1f;
        while (image.transform.localScale.x < 1.95)
        {
            image.rectTransform.localScale = Vector3.MoveTowards(image.transform.localScale, Vector3.one * 2f, TimeManager.deltaTime * 6f);
            image.color = Color.Lerp(image.color, endColor, TimeManager.deltaTime * 8);
            yield return null;
        }
        yield return new WaitForSeconds(.4f);
        while (image.transform.localScale.x > 1.25f)
        {
            image.rectTransform.localScale = Vector3.Lerp(image.transform.localScale, Vector3.one * 1.24f, TimeManager.deltaTime * 12f);
            yield return null;
        }
    }
    /// <summary>
    /// Grows toward 0.95 × 1.4 = 1.33 but stops at 0.95 × 1.3 ≈ 1.24, then fades alpha toward 0.25
    /// and stops just below 0.3. Both targets lie past their stop values, so each Lerp loop ends.
    /// The last alpha is just under 0.3, below 1, so UpdateLifes then treats the icon as already
    /// lost.
    /// </summary>
    IEnumerator FadeOutLife(Image image)
    {
        Color endColor = image.color;
        endColor.a = 0.25f;
        float startScale = .95f;
        while (image.rectTransform.localScale.x < startScale*1.3f)
        {
            image.rectTransform.localScale = Vector3.Lerp(image.rectTransform.localScale, Vector3.one * startScale * 1.4f, TimeManager.deltaTime * 6f);
            yield return null;
        }
        yield return new WaitForSeconds(.07f);
        while (image.color.a > 0.3f)
        {
            image.color = Color.Lerp(image.color, endColor, TimeManager.deltaTime * 4f);
            image.rectTransform.localScale = Vector3.Lerp(image.rectTransform.localScale, Vector3.one * startScale, TimeManager.deltaTime * 4f);

            yield return null;
        }
    }

    /// <summary>
    /// Set by PageInitialize, so the score event handlers are added only once however often the
    /// page is shown.
    /// </summary>
    private bool pageInitialized;

    /// <summary>
    /// Prepares the page for a new match. It clears notices, feints and scores, then loads names,
    /// avatars and localised labels. Next it picks which HUD groups show for the gameplay type, and
    /// in career mode sets the first medal goal. The order matters: SetupIngamePage clears the
    /// counters before any text is drawn.
    /// </summary>
    public void OnShow(UIPage page)
    {

        if (!pageInitialized)
        {
            PageInitialize();
        }
        // Cerramos y vaciamos en cua de noticias secundarias
        if (opponentNotificationArea != null)
        {
            opponentNotificationArea.Reset();
        }

        drawCount = 0;
        FeintsToggleEffect.SetActive(false);
        // Puts the notice back at its default anchored spot of 55 units up.
        GeneralNoticeParent.anchoredPosition = new Vector3(0f, 55f, 0f);
        GeneralNotice.SetActive(false);

        scorePlusContainer.HidePlayerPointsNotice();

        GoalNegative.SetActive(false);
        GoalPositive.SetActive(false);

        // The gameplay camera is switched on here and off again in OnExit.
        GameplayManager.Get().GetStateData().cameraManager.cam.enabled = true;

        if (feintsToggle != null && feintsToggle.gameObject.activeInHierarchy)
        {
            feintIndex = 0;
            feintsToggle.SetAllTogglesOff();
        }

        windLabel.text = LocalizationManager.Instance.GetLocaleString("career_intro_rules_wind");

        SpriteCacheManager.Instance.ClearCache(SpriteCacheManager.TEMPORARY_CATEGORY);

        FakeServer.Instance.ingamePage = this;

        UIBackgroundController.Instance.State = UIBackgroundController.States.None;

        // Only Practice and Tutorial show the HUD at once; other modes wait for the countdown to
        // end and show it then.
        if (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Practice || GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Tutorial)
        {
            Page.SetActive(true);
        }
        else
        {
            Page.SetActive(false);
        }

        if (GameManager.Instance.CurrentGameplay != GameManager.GameplayTypes.Practice && SoccerRateIt.Instance != null)
        {
            SoccerRateIt.Instance.OnNewMatchStarted();
        }

        lastMaxPlScore = 0;
        lastMaxOppScore = 0;

        UIMainPage.allowChangeBackground = true;

        SetupIngamePage();

        if (GameManager.Instance.CurrentGameplay != GameManager.GameplayTypes.Penaltykick)
        {
            UpdateTexts();
        }
        else
        {
            // Both sides' slot rows and the server-based totals are drawn from the freshly cleared
            // state.
            UpdateTextsPK(true);
            UpdateTextsPK(false);
            UpdateTextsPKNew();
        }

        tfPlayerName.text = "---";
        tfOppName.text = "---";

        flyerPointsPlayer = LocalizationManager.Instance.GetLocaleString("ingame_points_player");
        flyerPointsOpponent = LocalizationManager.Instance.GetLocaleString("ingame_points_opponent");
        tfTrick1.text = LocalizationManager.Instance.GetLocaleString("trick_" + Soccer.Soccer.specialMoves.stop_fake);
        tfTrick2.text = LocalizationManager.Instance.GetLocaleString("trick_" + Soccer.Soccer.specialMoves.left_right);
        tfTrick3.text = LocalizationManager.Instance.GetLocaleString("trick_" + Soccer.Soccer.specialMoves.panenka);
        tfTrick4.text = LocalizationManager.Instance.GetLocaleString("trick_" + Soccer.Soccer.specialMoves.rabona);
        tfTrick5.text = LocalizationManager.Instance.GetLocaleString("trick_" + Soccer.Soccer.specialMoves.look_feint);
        superChargedPlayerText.text = LocalizationManager.Instance.GetLocaleString("ingame_supercharged").ToUpper();
        superChargedOpponentText.text = LocalizationManager.Instance.GetLocaleString("ingame_supercharged").ToUpper();
        superChargedText.text = LocalizationManager.Instance.GetLocaleString("ingame_supercharged").ToUpper();
        goldBonusText.text = LocalizationManager.Instance.GetLocaleString("ingame_magicball").ToUpper();

        bool isPractice = GameplayManager.Get().GetStateData().isPractice;
        practiceGo.gameObject.SetActive(isPractice);
        if (isPractice)
        {
            WallManager wallManager = WallManager.Get();
            wallManager.HideWall();
            wallManager.showWall = false;
            barrierToggle.isOn = false;
            targetsToggle.isOn = true;
        }

        // Practice uses the default avatar for the opponent. The player falls back to it when no
        // avatar has been loaded.
        avatarImageOpponent.sprite = isPractice ? UIData.Get().DefaultAvatarSprite : TurnManager.Instance.OpponentAvatarSprite;
        avatarImage.sprite = PlayerData.Instance.userData.avatar;

        if (avatarImage.sprite == null)
        {
            avatarImage.sprite = UIData.Get().DefaultAvatarSprite;
        }

        if (TurnManager.Instance != null)
        {
            bool isPracticeGameplay = (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Practice);

            OpponentGroup.SetActive(!isPracticeGameplay && GameplayManager.Get().GetStateData().gameType != GameplayManager.GameType.MiniGame);

            if (GameManager.Instance.CurrentGameplay != GameManager.GameplayTypes.Practice)
            {
                PlayerGroup.SetActive(!isPracticeGameplay);
            }

            // This value is replaced by OnSetupNewShot further down, which sets useShootsTime from
            // IsGameplayWithTime.
            useShootsTime = !(TurnManager.Instance.SwapLogic == TurnManager.TurnSwapLogic.OnlyPlayer);
            shootingRaceTimeOutSndPlayed = false;

            tfPlayerName.text = PlayerData.Instance.userData.diplay_name;

            if (tfPlayerName.text == string.Empty)
            {
                tfPlayerName.text = LocalizationManager.Instance.GetLocaleString("profile_you");
            }

            bool bIsServerOnline = ServerConnection.Instance.IsConnected();
            bool bIsClientConnectedToBackend = PlayerData.Instance.loginData.realm != soccer.create_session.realm_enum.NOT_LOGGED;

            // A connected server without a backend login gets the "profile_you" text added to the
            // shown name.
            if (bIsServerOnline && !bIsClientConnectedToBackend)
            {
                tfPlayerName.text += LocalizationManager.Instance.GetLocaleString("profile_you");
            }

            tfOppName.text = TurnManager.Instance.OpponentName;
        }

        hurryUpLoopSndPlaying = false;
        OnSetupNewShot();

        matchResult.gameObject.SetActive(false);

        bool isPenaltyKickGameplay = GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick;
        bool isMinigame = GameplayManager.Get().GetStateData().gameType == GameplayManager.GameType.MiniGame;

        miniGamesMedalsGroup.SetActive(isMinigame);
        penaltyMedalsGroup.SetActive(isPenaltyKickGameplay && GameManager.isInCareerMode);
        
        miniGamesScoreGroup.SetActive(isMinigame);
        miniGamesUiContainer.SetActive(isMinigame);

        playerScoreGroup.SetActive(!isMinigame);
        
        // The wind widget shows only in mini games that use wind.
        windDirection.parent.gameObject.SetActive(isMinigame && GameplayManager.Get().GetStateData().miniGameData.useWind);

        playerPenaltyGroup.SetActive(isPenaltyKickGameplay);
        opponentPenaltyGroup.SetActive(isPenaltyKickGameplay);
        playerScoreContainer.gameObject.SetActive(isPenaltyKickGameplay);
        opponentScoreContainer.gameObject.SetActive(isPenaltyKickGameplay);
        shotOppScoreBackground.SetActive(!isPenaltyKickGameplay);
        shotPlayerScoreBackground.SetActive(!isPenaltyKickGameplay);

        thunderModeGO.SetActive(!isPenaltyKickGameplay && !GameplayManager.Get().GetStateData().ballBonus.disabled);

        SuperCharged.SetActive(false);
        SuperChargedPlayer.SetActive(false);
        SuperChargedOpponent.SetActive(false);
        GoldBonus.SetActive(false);
        SuperCharged.SetActive(false);
        PlayerSwipeSpeedGo.SetActive(false);
        swipeSpeedOpp.gameObject.SetActive(false);

        // Shot indexes and slot arrays are cleared again after the redraws above; the arrays are
        // fresh objects, so nothing still holding the old ones sees later changes.
        shotIndex = shotIndexOpp = 0;
        shotResults = new int[5];
        shotResultsOpp = new int[5];
        lastMaxPlScore = 0;
        lastMaxOppScore = 0;
        overTimeScore = 0;
        overTimeScoreOpp = 0;
        GameplayManager.Get().GetStateData().playerShots.trickIndex = 0;
        feintsToggle.SetAllTogglesOff();
        targetHitIndex = 0;

        if (windInitialPos == Vector3.zero)
        {
            windInitialPos = windDirection.parent.position;
        }

        if (GameManager.isInCareerMode)
        {
            if (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.TargetRace)
            {
                miniGamesMedalsGroup.SetActive(true);
            }
            else if (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick)
            {
                penaltyMedalsGroup.SetActive(true);
            }

            // Non-mini-game career matches get fresh mini game data with a goal from the stars, so
            // the goal logic in UpdateCareerExtra has something to work from.
            if (GameplayManager.Get().GetStateData().gameType != GameplayManager.GameType.MiniGame)
            {
                GameplayManager.Get().GetStateData().miniGameData = new MiniGameData();
                GameplayManager.Get().GetStateData().miniGameData.completeScore = GameManager.Instance.CurrentCareerStageData.StarsDataList[Mathf.Clamp(GameManager.Instance.CurrentCareerStageData.stars, 0, 2)].value;
                UpdateMedals(Mathf.Clamp(GameManager.Instance.CurrentCareerStageData.stars, 0, 3));
                UpdateCareerExtra();
            }
        }

        ResetFeintsToggle();

        // The feints glow shows only if some trick child is active and the toggle group itself is
        // active.
        bool showEffectsForFeints = false;

        foreach( Transform child in feintsToggle.transform)
        {
          if(child != feintsToggle.transform && child.gameObject.activeSelf)
          {
            showEffectsForFeints = true;
          }
        }


        FeintsToggleEffect.SetActive(false);
        FeintsToggleEffect.SetActive(feintsToggle.gameObject.activeSelf && showEffectsForFeints);
    }

    /// <summary>
    /// Turns off the group and every child toggle and clears the chosen feint. Each child must hold
    /// a Toggle on itself or below it.
    /// </summary>
    public void ResetFeintsToggle()
    {
        FeintsToggleEffect.SetActive(false);
        feintsToggle.SetAllTogglesOff();
        foreach (Transform tran in feintsToggle.transform)
        {
            tran.GetComponentInChildren<Toggle>().isOn = false;
        }
        feintIndex = 0;
    }

    /// <summary>
    /// Stores the trick list and shows only the first trick's toggle, child id - 1; for example, id
    /// 3 shows child 2. The glow is on unless the player is defending. tricks must not be empty.
    /// </summary>
    public void PrepareFeints(List<int> tricks)
    {
        recivedTrick = tricks;
        currentFeint = 0;
        for (int i = 0; i < feintsToggle.transform.childCount; i++)
        {
            feintsToggle.transform.GetChild(i).gameObject.SetActive(false);
        }
        feintsToggle.transform.GetChild(recivedTrick[currentFeint] - 1).gameObject.SetActive(true);
        FeintsToggleEffect.SetActive(false);
        FeintsToggleEffect.SetActive(GameManager.Instance.PlayerAttackerDefenderRole != GameManager.AttackerDefenderRoleType.Defender);
    }

    /// <summary>
    /// Moves on only after the current special move has been used. It then clears the used flag and
    /// shows the next trick's toggle. Past the end of the list nothing changes and the move stays
    /// marked as used.
    /// </summary>
    public void GiveExtraFeints()
    {
        if (GameplayManager.Get().GetStateData().hasUsedSpecialMove)
        {
            currentFeint++;
            if (currentFeint < recivedTrick.Count)
            {
                GameplayManager.Get().GetStateData().hasUsedSpecialMove = false;
                for (int i = 0; i < feintsToggle.transform.childCount; i++)
                {
                    feintsToggle.transform.GetChild(i).gameObject.SetActive(false);
                }
                feintsToggle.transform.GetChild(recivedTrick[currentFeint] - 1).gameObject.SetActive(true);
                FeintsToggleEffect.SetActive(false);
                FeintsToggleEffect.SetActive(GameManager.Instance.PlayerAttackerDefenderRole != GameManager.AttackerDefenderRoleType.Defender);
            }

        }
    }

    /// <summary>
    /// Lets the bot use a trick shot again, with a 0.5 chance.
    /// </summary>
    public void GiveExtraFeintsBot()
    {
        GameplayManager.Get().GetStateData().otherPlayerAI.hasUsedTrickShot = false;
        GameplayManager.Get().GetStateData().otherPlayerAI.useTrickShotProbability = .5f;
    }

    /// <summary>
    /// Copies both real scores into GameManager and removes the opponent waiting panel. A running
    /// hurry-up loop is stopped here.
    /// </summary>
    public void OnFinish()
    {
        FeintsToggleEffect.SetActive(false);

        GameManager.Instance.PlayerHits = hitShot.Value;
        GameManager.Instance.OpponentHits = hitShotOpp.Value;

        UIRoot.Instance.RemoveWaitingMiniPanel(LocalizationManager.Instance.GetLocaleString("ingame_waiting_opponent"));

        if (hurryUpLoopSndPlaying)
        {
            hurryUpLoopSndPlaying = false;
            GameAudioManager.Instance.StopSound("hurry_up");
        }
    }

    /// <summary>
    /// Clears the UI-touch flag, finishes the match state and resets the feints. It then closes the
    /// top popup, switches off the gameplay camera and removes the created point flyers.
    /// </summary>
    public void OnExit(UIPage page)
    {
        GameplayManager.Get().GetStateData().playerInputs.isTouchingUI = false;

        OnFinish();
        ResetFeintsToggle();

        GeneralNotice.SetActive(false);
        UIManager.Instance.PopPopup();
        GameplayManager.Get().GetStateData().cameraManager.cam.enabled = false;
        scorePlusContainer.ClearInstantiated();
    }

    /// <summary>
    /// Mirrors a toggle press into playerInputs.isTouchingUI; OnExit clears the flag again.
    /// </summary>
    public void Signal_OnToggleInUse(bool pressed)
    {
        GameplayManager.Get().GetStateData().playerInputs.isTouchingUI = pressed;
    }
    /// <summary>
    /// Choices count only before a swipe starts and while the ball is not in flight; at any other
    /// time every toggle is forced off. animId is 1 + feintIndex, so index 2 gives animId 3, and no
    /// toggle on gives animId 1 with trickIndex 0.
    /// </summary>
    public void Signal_ToggleFeint(int index)
    {
        if (!GameplayManager.Get().GetStateData().swipeStarted && !GameplayManager.Get().GetStateData().ballPhysics.physicsEnabled)
        {
            if (feintsToggle.AnyTogglesOn())
            {
                feintIndex = index;
            }
            else {
                feintIndex = 0;
            }
            GameplayManager.Get().GetStateData().playerShots.animId = 1 + feintIndex;
            GameplayManager.Get().GetStateData().playerShots.trickIndex = feintIndex;

        }
        else {
            feintsToggle.SetAllTogglesOff();
        }
    }
  /// <summary>
  /// Shows feints only for the striker in penalty kicks, and only when special moves are allowed
  /// and not yet used. The glow follows the group's visibility.
  /// </summary>
  public void SetFeintToggleOnChangeTurn(bool isStriker)
  {
    feintsToggle.SetAllTogglesOff();      
    feintsToggle.gameObject.SetActive(isStriker && 
                                      GameplayManager.Get().GetStateData().gameType == GameplayManager.GameType.PenaltyKicks &&
                                      GameplayManager.Get().GetStateData().useSpecialMove &&
                                      !GameplayManager.Get().GetStateData().hasUsedSpecialMove);
    FeintsToggleEffect.SetActive(false);
    FeintsToggleEffect.SetActive(isStriker && feintsToggle.gameObject.activeSelf);
  }
    /// <summary>
    /// Ignored during the normal countdown. Otherwise pausesGame is set to false on the pause
    /// popup, copied to the quit and options popups, and the pause popup is pushed.
    /// </summary>
    public void Signal_BtPauseRelease()
    {
        if (countdownStarted)
            return;

        if (GameManager.Instance.CurrentGameplay != GameManager.GameplayTypes.Practice)
        {
            pausePopup.pausesGame = false;
        }
        else
        {
            pausePopup.pausesGame = false;
        }
        quitConfirmPopup.pausesGame = pausePopup.pausesGame;
        optionsIngamePopup.pausesGame = pausePopup.pausesGame;
        GameAudioManager.Instance.PlaySound("click");
        UIManager.Instance.PushPopup("PausePopup");
  }

    private void OnPlayerAvatarReceived()
    {
        avatarImage.sprite = PlayerData.Instance.userData.avatar;
    }

    #region Run on Destroy
    /// <summary>
    /// Popup instances cached from UIRoot in PageInitialize and used by Signal_BtPauseRelease.
    /// </summary>
    UIPopup pausePopup;
    UIPopup quitConfirmPopup;
    UIPopup optionsIngamePopup;

    /// <summary>
    /// Runs on the first OnShow: shows the page, hides the digits, caches the popups and adds the
    /// score handlers that OnDestroy removes.
    /// </summary>
    private void PageInitialize()
    {
        Page.SetActive(true);
        TimeNotice_3.SetActive(false);
        TimeNotice_2.SetActive(false);
        TimeNotice_1.SetActive(false);
        pausePopup = UIRoot.Instance.PausePopupInstance;
        quitConfirmPopup = UIRoot.Instance.QuitConfirmPopupInstance;
        optionsIngamePopup = UIRoot.Instance.OptionsIngamePopupInstance;
        UIRoot.Instance.PlayerScoreChanged += OnPlayerScoreChanged;
        UIRoot.Instance.OpponentScoreChanged += OnOpponentScoreChanged;
        barrierToggle.isOn = WallManager.Get().showWall;
        pageInitialized = true;
    }

    void OnDestroy()
    {
        UIRoot.Instance.PlayerScoreChanged -= OnPlayerScoreChanged;
        UIRoot.Instance.OpponentScoreChanged -= OnOpponentScoreChanged;
    }
    #endregion

    void OnEnable()
    {
        PointsNoticeOpponent.SetActive(false);
    }

    /// <summary>
    /// Stops the fire-ball sound if audio still exists, and clears countdownStarted so a countdown
    /// cut short by disabling does not pick up again on the next enable.
    /// </summary>
    void OnDisable()
  {
        if (GameAudioManager.Instance != null)
        {
            GameAudioManager.Instance.StopSound("fire_ball");
        }
    countdownStarted = false;
  }

    /// <summary>
    /// When the app goes to the background while the connection is not in the Playing state, the
    /// pause popup is brought to the front, or pushed only if it is not already open.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused && ServerConnection.Instance.CurrentState != ClientState.Playing)
        {
            UIManager mgr = UIManager.Instance;
            if (!mgr.BringPopupToFront("PausePopup"))
                mgr.PushPopup("PausePopup");
        }
    }

    /// <summary>
    /// Runs both countdowns, then eases the opponent score, then updates the turn bar, and stops
    /// the hurry-up sound while the opponent is disconnected.
    /// </summary>
    void Update()
    {
        UpdateCountdown();

        if(isInExtraTime)
        {
            UpdateCountdownForExtraTime();
        }

        // The nullable is copied once, so the test and the read below use the same value.
        Nullable<OInt> _visibleHitShotOppDest = visibleHitShotOppDest;
        if (_visibleHitShotOppDest != null)
        {
            float delta = TimeManager.Instance.MasterSource.TotalTime - visibleHitShotOppDestUpdateAt;
            // Lerp clamps its fraction to 1, so one second of master time after the target was set
            // the shown score equals it. For example, from 4 toward 10 after 0.5 seconds it shows
            // 7. The texts are redrawn every frame while a target is set.
            visibleHitShotOpp = (int)Mathf.Lerp(hitShotOpp.Value, _visibleHitShotOppDest.Value.Value, delta);
            UpdateTexts();
        }

        if (TurnManager.Instance != null && useShootsTime)
        {
            UpdateTime_Shoots(TurnManager.Instance.RemainingTime / (float)TurnManager.Instance.MatchDuration);
        }

        if (hurryUpLoopSndPlaying && ServerConnection.Instance.OpponentDisconnect)
        {
            GameAudioManager.Instance.StopSound("hurry_up");
        }

    }

    /// <summary>
    /// Setting a target stamps the master-clock time the easing starts from; clearing it stops the
    /// easing and leaves the shown score where it is.
    /// </summary>
    public void SetVisibleHitShotOppDest(bool activate, int value = 0)
    {
        if (activate)
        {
            visibleHitShotOppDest = (OInt)value;
            visibleHitShotOppDestUpdateAt = TimeManager.Instance.MasterSource.TotalTime;
        }
        else {
            visibleHitShotOppDest = null;
            visibleHitShotOppDestUpdateAt = 0f;
        }
    }

    public void UpdateWindUi(float wind, float angle, bool animate)
    {
        // Each call starts its own coroutine, so overlapping calls animate the same widget at the
        // same time.
        StartCoroutine(AnimateWindUi(wind, angle, animate));
    }

  public void SetThunderModeBarFillColor( Color c )
  {
        thunderProgressFill.color = c;
  }

    public void ShowTimeoutNotice()
    {
        // A notice already on screen is left alone. A timed-out shot is then recorded as a miss
        // for the side whose main ball object is active, through UIRoot's ingame page.
        if (!GeneralNotice.activeInHierarchy)
        {
            ShowGeneralNotice("ingame_timeout", GeneralNoticeTypes.Negative, 1f);
        }
        UIRoot.Instance.IngamePage.OnPenaltyShotMiss(GameplayManager.Get().GetStateData().ballPhysics.gameObject.activeInHierarchy);
    }

    public void HideTimeoutNotice()
    {
        GeneralNotice.SetActive(false);
    }

    /// <summary>
    /// Clears notices for the next shot and resets the turn timer. The timer bar is then drawn at
    /// once, outside practice, so it does not show a stale value for one frame.
    /// </summary>
    public void OnSetupNewShot()
    {
        btPause.SetActive(true);
        GeneralNotice.SetActive(false);
        GoalNegative.SetActive(false);
        GoalPositive.SetActive(false);
        
        ShowTimeoutBar(ServerConnection.Instance.IsTurnTimerActive());
        SwitchRoleButton.gameObject.SetActive(GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Tutorial);

        useShootsTime = GameManager.Instance.IsGameplayWithTime;
        wasQuickShot = false;

        TurnManager.Instance.ResetTurnTimer();

        if (useShootsTime && !GameManager.Instance.IsInPracticeGameplay)
        {
            UpdateTime_Shoots(TurnManager.Instance.RemainingTime / (float)TurnManager.Instance.MatchDuration);
        }
    }

    public void HideNotices()
    {
        GeneralNotice.SetActive(false);
        GoalPositive.SetActive(false);
        GoalNegative.SetActive(false);

        scorePlusContainer.HidePlayerPointsNotice();
    }

    /// <summary>
    /// Only in TargetRace does this change anything: both bars are forced on.
    /// </summary>
    public void ShowTimeoutBar(bool visible)
    {
        if (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.TargetRace)
        {
            PlayerTimeFill.gameObject.SetActive(true);
            OpponentTimeFill.gameObject.SetActive(true);
        }
    }

    public void UpdateTimeoutBar(float perc)
    {
        // The timeout bar is the attacker's time bar, so the fraction goes straight to
        // UpdateTime_AttackerDefender.
        UpdateTime_AttackerDefender(perc);
    }

    public bool isPauseButtonActive()
    {
        return PauseButton.activeInHierarchy;
    }

    /// <summary>
    /// Sets the opponent score from a server total. shotScore -1 means the shot's own points are
    /// unknown, so the total is shown in the flyer if it is above 0. 0 shows nothing, and a
    /// positive value shows that value. Texts are redrawn only while the page is active.
    /// </summary>
    public void OnOpponentScoreChanged( TargetType type, int totalScore, int shotScore = -1)
    {
        hitShotOpp = totalScore;
        visibleHitShotOpp = hitShotOpp;

        if (shotScore < 0)
        {
            if (totalScore > 0)
            {
                ShowPointsNoticeOpponent(type, totalScore);
            }
        }
        else if (shotScore > 0)
        {
            ShowPointsNoticeOpponent(type, shotScore);
        }

        if (this.gameObject.activeInHierarchy)
        {
            UpdateTexts();
        }
    }

    /// <summary>
    /// At the start of each block of five, including the very first shot, the side's slots are
    /// cleared before the index moves on. In the Goalkeeper mini game an opponent miss is a player
    /// save: hitShot gains 1 and the method returns without moving shotIndexOpp.
    /// </summary>
    public void OnPenaltyShotMiss(bool isPlayer)
    {
        if (isPlayer)
        {
            if (shotIndex >= 0 && (shotIndex % 5) == 0)
            {
                for (int i = 0; i < 5; i++)
                {
                    shotResults[i] = 0;
                }
            }
            shotIndex++;
        }
        else
        {
            if (GameplayManager.Get().GetStateData().gameType == GameplayManager.GameType.MiniGame)
            {
                if (GameplayManager.Get().GetStateData().miniGameType == GameplayManager.MiniGameType.Goalkeeper)
                {
                    hitShot.Add(1);
                    UpdateTexts();
                    return;
                }
            }
            if (shotIndexOpp >= 0 && (shotIndexOpp % 5) == 0)
            {
                for (int i = 0; i < 5; i++)
                {
                    shotResultsOpp[i] = 0;
                }
            }
            shotIndexOpp++;
        }

        UpdateTextsPK(isPlayer);
    }

    /// <summary>
    /// Each goal scores 1 and pulses the score box. For example, shotIndex 5 clears all slots, sets
    /// slot 0 to 1 and makes the index 6. The slot is written before the index is raised, which
    /// matches the modulo used in UpdateTextsPK.
    /// </summary>
    public void OnPenaltyShotGoal(bool isPlayer)
    {
        int score = 1;

        if (isPlayer)
        {
            hitShot += score;
            tfScoreValue.transform.parent.GetComponent<Animation>().Play();
            if (shotIndex >= 0 && (shotIndex % 5) == 0)
            {
                for (int i = 0; i < 5; i++)
                {
                    shotResults[i] = 0;
                }
            }
            if (shotResults != null && shotIndex > -1)
            {
                shotResults[shotIndex % 5] = 1;
            }
            shotIndex++;
        }
        else
        {
            hitShotOpp += score;
            visibleHitShotOpp = hitShotOpp;
            tfOppScoreValue.transform.parent.GetComponent<Animation>().Play();
            if (shotIndexOpp >= 0 && (shotIndexOpp % 5) == 0)
            {
                for (int i = 0; i < 5; i++)
                {
                    shotResultsOpp[i] = 0;
                }
            }
            if (shotResultsOpp != null && shotIndexOpp > -1)
            {
                shotResultsOpp[shotIndexOpp % 5] = 1;
            }
            shotIndexOpp++;
        }

        UpdateTextsPK(isPlayer);
    }

    /// <summary>
    /// Plays out the attacker's next shot both ways. It returns 1 if a goal would end the match,
    /// otherwise -1 if a miss would, otherwise 0; the goal case is checked first.
    /// </summary>
    private int IsMatchPoint()
    {
      bool tryPlayerWinAfterShot = CheckIfDecisiveShot(1, 1);
      bool tryOppWinAfterShot = CheckIfDecisiveShot(0, 1);

      if(tryPlayerWinAfterShot)
      {
        return 1;
      }

      if(tryOppWinAfterShot)
      {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// Adds one shot, and scoreIncrease goals, to the attacker side: the player's counters when the
    /// player attacks, otherwise the opponent's. It then asks FakeServer.CheckPenaltyEnd whether
    /// the match would end, using the current tier's pointsToWin.
    /// </summary>
    private bool CheckIfDecisiveShot(int scoreIncrease, int shotIncrease)
    {
      bool attackerPov = (GameManager.Instance.PlayerAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Attacker);
      OInt plScore = (OInt)(attackerPov ? hitShot.Value + scoreIncrease : hitShot.Value);
      OInt oppScore = (OInt)(attackerPov ? hitShotOpp.Value : hitShotOpp.Value + scoreIncrease);
      OInt plShotIndex = (OInt)(attackerPov ? shotIndex + shotIncrease: shotIndex);
      OInt oppShotIndex =  (OInt)(attackerPov ? shotIndexOpp : shotIndexOpp + shotIncrease);
      OInt pointsToWin = (OInt)ConfigurationManager.Instance.tiersData[GameManager.Instance.CurrentTierId].pointsToWin;
      bool checkEnd = FakeServer.Instance.CheckPenaltyEnd(plScore, plShotIndex, oppScore, oppShotIndex, pointsToWin);
      return checkEnd;
    }

  protected UnityEngine.Camera mainCamera;
}
