/*
 * Tutorial states for the soccer game, each driven by TutorialManager through OnEnter, OnStep,
 * OnInterrupt and OnExit, with several of them choosing the next tutorial state in OnExit.
 * ShootingRaceTutorial is the in-game one. Its step 0 loads a stage and places a striker, a ball
 * and one fixed target, and a coroutine warms up animations and particles before enabling input. A
 * swipe then shoots, and Update watches the ball, advancing steps on a hit or resetting for
 * another try on a miss. The timed-bag states check the TimedBagManager's full slots on entry and
 * on each step, and end all tutorials when there are none.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using StateManagement;
using Soccer;
using Soccer.Player;
using Soccer.Targets;
using Soccer.Lighting;
using Soccer.Cameras;

/// <summary>
/// Base for tutorial states that play inside the gameplay scene. It fetches the GameplayManager's
/// state data on first use and flags it as practice.
/// </summary>
public abstract class InGameTutorial : TutorialState {

    /// <summary>
    /// Shared gameplay state data that holds the strikers, balls, inputs, cameras and targets. It
    /// is only valid after Initialize has run.
    /// </summary>
    protected GameplayManager.StateData data;
    protected GameplayManager gameplayManager;
    protected bool initialized = false;

    /// <summary>
    /// Unity start hook; it skips the lookup when DisableUnNeededObjects has already initialized
    /// the state earlier.
    /// </summary>
    public void Start() {
        if (!initialized) {
            Initialize();
        }
    }

    /// <summary>
    /// Marks the shared state data as practice before any tutorial setup uses it.
    /// </summary>
    public void Initialize() {
        gameplayManager = Manager<GameplayManager>.Get();
        data = gameplayManager.GetStateData();
        data.isPractice = true;
        initialized = true;
    }

    /// <summary>
    /// Hides both goalkeepers, both strikers and both balls so a tutorial can reactivate only what
    /// it needs. It initializes first in case it runs before Start.
    /// </summary>
    public void DisableUnNeededObjects() {
        if (!initialized) {
            Initialize();
        }

        data.goalkeeper.GKGraphics.gameObject.SetActive(false);
        data.otherGoalkeeper.GKGraphics.gameObject.SetActive(false);
        data.otherPlayerShots.striker.gameObject.SetActive(false);
        data.playerShots.striker.gameObject.SetActive(false);
        data.otherBallPhysics.gameObject.SetActive(false);
        data.ballPhysics.gameObject.SetActive(false);
    }

}


/// <summary>
/// Tutorial state that does nothing while active and only picks what follows when it exits.
/// </summary>
public class MatchWithBotFreeKicks : TutorialState {

    public override void OnEnter() {

    }

    /// <summary>
    /// Goes next to the state placed before the timed-bags tutorial unless TimedBagsTutorial is
    /// already done, in which case the tutorial chain ends here.
    /// </summary>
    public override void OnExit() {
        SoccerAnalyticsEvents.Instance.OnTutorialStateDone();

        if (!Manager<TutorialManager>.Get().GetStateDone(typeof(TimedBagsTutorial))) {
            Manager<TutorialManager>.Get().GoToState(typeof(BeforeTimedBagsTutorial));
        } else {
            Manager<TutorialManager>.Get().EndTutorials();
        }
    }

    public override void OnInterrupt() {

    }

    public override void OnStep(int step) {

    }

}

/// <summary>
/// Tutorial state that does nothing while active; on exit it always moves to FreeKicksUnlocked.
/// </summary>
public class MatchWithBotShootingRace : TutorialState {

    public override void OnEnter() {
        
    }

    public override void OnExit() {
        SoccerAnalyticsEvents.Instance.OnTutorialStateDone();
        Manager<TutorialManager>.Get().GoToState(typeof(FreeKicksUnlocked));
    }

    public override void OnInterrupt() {

    }

    public override void OnStep(int step) {

    }

}

/// <summary>
/// Walks the player through opening a timed bag. Update advances from step 0 once a bag is ready,
/// and OnStep drives the text and UI animations.
/// </summary>
public class OpenTimedBagsTutorial : TutorialState {

    /// <summary>
    /// Polls every frame rather than waiting for an event. It only steps while at step 0, so the
    /// text shown at step 0 stays up until some bag becomes ready.
    /// </summary>
    public void Update() {
        if (Manager<TutorialManager>.Get().IsInStep(0) && Manager<TimedBagManager>.Get().IsThereBagReady()) {
            Manager<TutorialManager>.Get().Step();
        }
    }
    
    /// <summary>
    /// With no full bag slot there is nothing to open, so all tutorials end at once.
    /// </summary>
    public override void OnEnter() {
        if (Manager<TimedBagManager>.Get().FullSlotsNumber() <= 0) {
            Manager<TutorialManager>.Get().EndTutorials();
            return;
        }
    }

    public override void OnExit() {
        SoccerAnalyticsEvents.Instance.OnTutorialStateDone();

        // Asks the promo system to restart so it can resume once this tutorial closes.
        SoccerPromotions.Instance.RequestPromoSystemRestart();

        Manager<TutorialManager>.Get().FadeOutAllUIAnimations();
        Manager<TutorialManager>.Get().HideTutorialText();
        
        // Ends the tutorials if the free-kick match state has already been done; otherwise that
        // state runs next.
        if (Manager<TutorialManager>.Get().GetStateDone(typeof(MatchWithBotFreeKicks))) {
            Manager<TutorialManager>.Get().EndTutorials();
        } else {
            Manager<TutorialManager>.Get().GoToState(typeof(MatchWithBotFreeKicks));
        }
    }

    /// <summary>
    /// Stops the UI animations outright instead of fading them as OnExit does.
    /// </summary>
    public override void OnInterrupt() {
        Manager<TutorialManager>.Get().EndAllUIAnimations();
        Manager<TutorialManager>.Get().HideTutorialText();
    }

    /// <summary>
    /// Re-checks the slots on every step, because a bag may have been emptied between steps.
    /// </summary>
    public override void OnStep(int step) {
        if (Manager<TimedBagManager>.Get().FullSlotsNumber() <= 0) {
            Manager<TutorialManager>.Get().EndTutorials();
            return;
        }

        //Step 0 = starting the tutorial
        if (step == 0) {
            Manager<TutorialManager>.Get().ShowTutorialText(LocalizationManager.Instance.GetLocaleString("tutorial_bags_cooldown"));
        }

        // Step 1 replaces the cooldown text with the tap animation pointing at the bag.
        if (step == 1) {
            Manager<TutorialManager>.Get().HideTutorialText();
            Manager<TutorialManager>.Get().FadeIntoUIAnimation("BagTap");
        }
        
        if (step == 2) {
            Manager<TutorialManager>.Get().EndAllUIAnimations();
        }

    }

}

/// <summary>
/// In-game shooting tutorial with 2 start tooltips and 1 end tooltip, so steps is 3. Step 0 sets up
/// the scene and step 1 shows the swipe hint. Step 2 shows the end tooltip and its button after a
/// shot hits the target.
/// </summary>
public class ShootingRaceTutorial : InGameTutorial {

    /// <summary>
    /// Loading progress from 0 to 1, set in OnEnter and by PreloadItemsCoroutine. It is static, so
    /// it is readable without a reference to this state.
    /// </summary>
    public static float loadingPerc = 0f;

    public GameObject TrailCamera;
    public Transform brokenTargetPrefab;

    /// <summary>
    /// Set once a shot has hit the target, so Update stops evaluating the ball after success.
    /// OnInterrupt clears it.
    /// </summary>
    private bool ShotDone = false;
    private string[] toolTipStart;
    private string[] toolTipEnd;

    /// <summary>
    /// Last step passed to OnStep. It is -1 until the first step, and Update uses it to time the
    /// automatic move from step 0 to step 1.
    /// </summary>
    private int currentStep;

    /// <summary>
    /// Time at which the post-load fade finishes. It is 0 until loading completes, which keeps the
    /// idle timer in Update from starting early.
    /// </summary>
    private float loadedTime = 0f;
    /// <summary>
    /// True while a good swipe is in progress; it stops Update from auto-advancing to the hint step
    /// during the swipe.
    /// </summary>
    private bool swipeStarted = false;
    private bool targetDestroyed = false;
    /// <summary>
    /// Set by OnInterrupt so the next OnEnter steps the tutorial right away instead of waiting.
    /// </summary>
    private bool interrupted = false;

    /// <summary>
    /// Lets PreloadItemsCoroutine run its warm-up only once per instance. A re-entry after an
    /// interrupt skips straight to enabling play.
    /// </summary>
    private bool firstTime = true;

    /// <summary>
    /// Time at which the tap hand should appear; a negative value means no hand is pending.
    /// </summary>
    private float showTapHandTime = -1f;

    public static bool loading = true;

    /// <summary>
    /// Resets all per-run fields and disables both players' inputs. Input is only enabled again
    /// once PreloadItemsCoroutine finishes.
    /// </summary>
    public override void OnEnter() {
        WeatherManager.Instance.SetWeatherType(WeatherManager.WeatherType.Sunny);
        WeatherManager.Instance.SetupAutoConfigurableCharacters(false);

        loading = true;
        loadingPerc = 0f;

        AssetBundleDownloadsManager.PauseAssetBundles();

        Manager<GameplayManager>.Get().GetStateData().goalkeeperInputs.inputsEnabled = false;
        Manager<GameplayManager>.Get().GetStateData().playerInputs.inputsEnabled = false;

        SoccerAnalyticsEvents.Instance.OnShootingRaceTutorialBegin();

        toolTipStart = new string[] {
            LocalizationManager.Instance.GetLocaleString("tutorial_sr_start_01"),
            LocalizationManager.Instance.GetLocaleString("tutorial_sr_start_02")
        };

        toolTipEnd = new string[] {
            LocalizationManager.Instance.GetLocaleString("tutorial_sr_end_01")
        };

        ShotDone = false;
        // Total step count, start tooltips followed by end tooltips: 2 + 1 = 3.
        steps = toolTipStart.Length + toolTipEnd.Length;
        currentStep = -1;
        swipeStarted = false;
        targetDestroyed = false;
        loadedTime = 0f;
        showTapHandTime = -1f;

        GameManager.Instance.SetupForOffgame(false);

        TrailCamera.SetActive(true);
        
        if (interrupted) {
            Manager<TutorialManager>.Get().Step();
        }        
    }

    /// <summary>
    /// Activates the striker, places it for a new shot at 0.9 scale and hooks swipe input. It runs
    /// at step 0 and again after each missed shot.
    /// </summary>
    private void SetupPlayer() {
        data.playerShots.striker.gameObject.SetActive(true);
        data.playerShots.OnStartGame(data);
        data.playerShots.MoveToNextPosition(data, true);
        data.playerShots.PrepareNewShot(data);
        data.playerShots.PlaceStriker(true, data, true);
        data.playerShots.striker.localScale = Vector3.one * 0.9f;
        // Each subscribe here must be matched by the unsubscribe in OnExit or OnInterrupt. A miss
        // calls SetupPlayer again, so any earlier subscription is removed before subscribing.
        data.playerInputs.touchEvent -= OnSwipeState;
        data.playerInputs.touchEvent += OnSwipeState;
    }

    /// <summary>
    /// Places the ball 0.126 units above the striker's start position and gives it the same goal
    /// plane and area as the player, so shot results are judged against the same goal.
    /// </summary>
    private void SetupBall() {
        data.ballPhysics.gameObject.SetActive(true);
        data.ballPhysics.OnStartGame(data);
        data.ballPhysics.goalPlane = data.playerShots.goalPlane;
        data.ballPhysics.goalArea = data.playerShots.goalArea;
        data.ballPhysics.SetPosition(data.playerShots.startPosition + Vector3.up * 0.126f);
    }
    
    /// <summary>
    /// Builds a target list with one FIXED blue target at grid index 6, position (-0.2, 0.72).
    /// Because end_pos equals pos the target has no movement path. Spawning is disabled and the
    /// wall hidden, so this single target is the whole scene.
    /// </summary>
    private void SetupTargets_Wall() {
        data.targetsManager.OnStartGame(data);

        List<soccer.target> targets = new List<soccer.target>();
        soccer.target target1 = new soccer.target();
        target1.category = soccer.target.class_enum.FIXED;
        target1.grid_idx = 6;
        target1.spawn_time = 0;
        soccer.position pos = new soccer.position();
        pos.x = -0.2;
        pos.y = 0.72f;
        target1.pos = pos;
        target1.end_pos = pos;
        target1.spawn_time = 0;
        target1.type = soccer.target.type_enum.BLUE;
        targets.Add(target1);

        // Clears the existing targets first so UpdateState leaves only the tutorial target.
        data.targetsManager.cleanAllTarget();
        data.targetsManager.UpdateState(targets);
        
        data.targetsManager.DisableSpawnLogic();
        data.wallManager.HideWall();
    }

    /// <summary>
    /// Runs from the stage-load callback. On the first run it plays the striker shot animations and
    /// spawns a broken target to preload its particles, raising loadingPerc from 0.1 to 0.99. Every
    /// run then fades in and enables shooting.
    /// </summary>
    private IEnumerator PreloadItemsCoroutine() {
        if (firstTime) {
            firstTime = false;
            loadingPerc = 0.1f;
            yield return new WaitForSeconds(0.05f);
            loading = true;
            loadingPerc = 0.2f;

            Manager<TutorialManager>.Get().StartUIAnimation("PointMain", 1f, 0.95f);
            UIRoot.Instance.MatchMakingPage.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.05f);

            loadingPerc = 0.4f;

            Transform brokenTarget = null;

            // Plays each shot animation and forces an animator update one frame apart so they are
            // warmed up before the real shot. The striker is then returned to Idle.
            var strikerAnimator = data.playerShots.striker.GetComponent<Animator>();
            if (strikerAnimator != null) {
                strikerAnimator.Play("Shot_Weak");
                strikerAnimator.Update(0.1f);
                yield return new WaitForEndOfFrame();
                strikerAnimator.Play("Shot");
                strikerAnimator.Update(0.1f);
                yield return new WaitForEndOfFrame();
            }

            loadingPerc = 0.6f;

            // Instantiates a broken target under the striker, 2 units above it, so its particles
            // preload. After 0.15 s it is destroyed with its children.
            if (brokenTargetPrefab != null) {
                brokenTarget = Instantiate(brokenTargetPrefab, data.playerShots.striker);
                brokenTarget.localPosition = new Vector3(0f, 2f, 0f);
                brokenTarget.GetComponent<Soccer.Targets.BrokenTarget>().PreloadParticles();
                yield return new WaitForSeconds(0.15f);
                GameUtils.DestroyChildrenRecursive(brokenTarget, true);
                Destroy(brokenTarget.gameObject);
            }
            
            loadingPerc = 0.8f;

            if (strikerAnimator != null) {
                strikerAnimator.Play("Idle");
                strikerAnimator.Update(0.1f);
                yield return new WaitForEndOfFrame();
            }

            loadingPerc = 0.99f;
            Manager<TutorialManager>.Get().EndAllUIAnimations();
            UIRoot.Instance.MatchMakingPage.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.25f);
        }

        loadingPerc = 1f;

        // Snaps to black and then fades back over 0.25 s, hiding the switch from the loading UI to
        // the scene.
        UIFader.FadeToBlack(0f, 0f);
        loading = false;

        UIFader.FadeToTransparent(0.25f, 0.25f);
        // loadedTime marks the end of the fade; Update auto-steps to the hint 2.8 s after it.
        loadedTime = TimeManager.time + 0.25f;

        data.playerInputs.EnableInputs();
        UIRoot.Instance.TutorialPage.button.gameObject.SetActive(false);
        Manager<AppStateManager>.Get().ChangeState(State.ShootingRaceTutorial, "CanShoot");

        // With at most one start tooltip, step 0 takes the setup branch of OnStep and never
        // reaches the hint branch, so the swipe hand animation starts here instead.
        if (toolTipStart.Length <= 1) {
            UIRoot.Instance.TutorialPage.Animate(
                (Vector2)data.cameraManager.cam.WorldToScreenPoint(data.ballPhysics.transform.position),
                (Vector2)data.cameraManager.cam.WorldToScreenPoint(data.targetsManager.GetActiveTargets()[0].transform.position),
                true
            );
        }
    }

    /// <summary>
    /// Sets the light, camera, tier 1 configuration and ambient sounds and music for the striker
    /// view. It also runs again after each miss.
    /// </summary>
    private void SetupOther() {
        data.lightManager.SetState(LightStates.Striker);
        data.cameraManager.SetState(CamStates.PrepareStriker);
        data.cameraManager.cam.enabled = true;

        TierData tierData = ConfigurationManager.Instance.tiersData[1];
        (GameManager.Instance).CurrentTierId = tierData.id;

        GameplaySounds sounds = gameplayManager.GetComponent<GameplaySounds>();
        sounds.PlayAmbientSound();
        sounds.StartRandomSounds();
        GameAudioManager.Instance.PlayIngameMusic();
    }

    /// <summary>
    /// Swipe callback subscribed in SetupPlayer. A good swipe that ends while this state is active
    /// fires the shot, and a good swipe in progress hides the hint hand.
    /// </summary>
    private void OnSwipeState(PlayerInputs.TouchState state, bool isGood) {
        if (state == PlayerInputs.TouchState.End && isGood && Manager<TutorialManager>.Get().IsInState(typeof(ShootingRaceTutorial))) { // shoot
            int order;
            // Inputs are disabled before the shot so no second swipe can fire during flight. They
            // are only re-enabled after a miss.
            data.playerInputs.DisableInputs();
            data.playerShots.ComputeShotData(data, null);
            data.playerShots.PrepareAnim(data, out order, -1f);
            var shootTime = data.playerShots.PlayShotTutorial();
            // The ball is shot with the negative of the striker's animation time returned by
            // PlayShotTutorial.
            data.ballPhysics.Shot(data.playerShots.lastShot, 1f, -shootTime, true, false, false);
            data.cameraManager.SetState(Soccer.Cameras.CamStates.StrikerBallFollow);
            Manager<AppStateManager>.Get().ChangeState(State.ShootingRaceTutorial, "Shooting");
        }

        if (state == PlayerInputs.TouchState.Exec && isGood && Manager<TutorialManager>.Get().IsInState(typeof(ShootingRaceTutorial))) { // hide hand animation
            // Marks the swipe as begun so Update's idle timer won't advance to the hint step
            // during the swipe.
            swipeStarted = true;
            Manager<AppStateManager>.Get().ChangeState(State.ShootingRaceTutorial, "Swiping");

            if (UIRoot.Instance.TutorialPage.animating) {
                UIRoot.Instance.TutorialPage.EndAnim();
            }
        }
    }

    /// <summary>
    /// Flags the next match as the first after the tutorial, puts the scene back to off-game, and
    /// starts real gameplay on tier 1 with the tier id used as the perk id.
    /// </summary>
    public override void OnExit() {
        FakeServer.Instance.firstMatchAfterTutorial = true;
        SoccerAnalyticsEvents.Instance.OnTutorialStateDone();
        
        data.playerInputs.DisableInputs();
        DisableUnNeededObjects();
        Manager<GameplayManager>.Get().GetStateData().cameraManager.cam.enabled = false;

        GameManager.Instance.SetupForOffgame(true);

        UIBackgroundController.Instance.gameObject.SetActive(true);
        UIBackgroundController.Instance.ReEnableElementsForFPS();

        TierData tierData = ConfigurationManager.Instance.tiersData[1];
        (GameManager.Instance).CurrentTierId = tierData.id;

        UIMatchMakingPage.StageToLoad = tierData.stageName;
        UIMatchMakingPage.StageIsExternal = false;
        int perkId = tierData.id;
        GameManager.Instance.StartGameplay(tierData, perkId);

        // Unsubscribes the handler that SetupPlayer added, so later touch events no longer reach
        // this state.
        data.playerInputs.touchEvent -= OnSwipeState;

        GameplaySounds sounds = gameplayManager.GetComponent<GameplaySounds>();
        sounds.StopAmbientSound();
        sounds.StopRandomSounds();
    }

    /// <summary>
    /// Undoes any in-flight shot, hides the tutorial hand and tooltip, unhooks input and stops
    /// sounds. It then sets interrupted so that re-entering resumes by stepping at once.
    /// </summary>
    public override void OnInterrupt() {
        ShotDone = false;
        Manager<GameplayManager>.Get().GetStateData().cameraManager.cam.enabled = false;

        GameManager.Instance.SetupForOffgame(true);

        UIRoot.Instance.TutorialPage.HideHand();
        UIRoot.Instance.TutorialPage.HideToolTip();
        data.ballPhysics.UndoShot();
        data.playerInputs.DisableInputs();
        DisableUnNeededObjects();
        data.playerInputs.touchEvent -= OnSwipeState;

        GameplaySounds sounds = gameplayManager.GetComponent<GameplaySounds>();
        sounds.StopAmbientSound();
        sounds.StopRandomSounds();

        interrupted = true;
    }

    /// <summary>
    /// Steps below toolTipStart.Length run the start phase: step 0 builds the scene and shows the
    /// first tooltip, and the last start step shows the swipe hint. Later steps show
    /// toolTipEnd[step - toolTipStart.Length]; with 2 start tooltips, step 2 shows toolTipEnd[0].
    /// </summary>
    public override void OnStep(int step) {
        currentStep = step;

        if (step <= toolTipStart.Length - 1 || toolTipStart.Length == 0) {
            if (step == 0) {
                Manager<UIManager>.Get().GoToPage("TutorialInGamePage");
                GameManager.Instance.SetupForOffgame(false);
                // Loads the stage, and its completion callback runs the preload coroutine. The
                // setup below it runs right away, before the load finishes, and input stays
                // disabled until the coroutine ends.
                StageGraphicManager.Instance.LoadStage(
                    "Stage_02",
                    true,
                    false,
                    true,
                    delegate {
                        Manager<StadiumPersonalization>.Get().UpdateStadiumPerosnalization(8);
                        StageGraphicManager.Instance.SetupIngameAmbientLight();
                        StartCoroutine(PreloadItemsCoroutine());
                    }
                );
                UI3DManager.Get().HideScene(true);
                
                if (toolTipStart.Length > 0) {
                    UIRoot.Instance.TutorialPage.ShowToolTip(toolTipStart[0]);
                }
                UIRoot.Instance.TutorialPage.button.gameObject.SetActive(false);
                DisableUnNeededObjects();
                SetupPlayer();
                SetupBall();
                SetupTargets_Wall();
                SetupOther();

                gameplayManager.ChangeGoalMaterials(gameplayManager.shooterModeMats);
            } else if (step == toolTipStart.Length - 1) {
                if (targetDestroyed) {
                    Manager<TutorialManager>.Get().Step();
                } else {
                    UIRoot.Instance.TutorialPage.ShowToolTip(toolTipStart[step]);
                    UIRoot.Instance.TutorialPage.button.gameObject.SetActive(false);
                    UIRoot.Instance.TutorialPage.Animate(
                        (Vector2)data.cameraManager.cam.WorldToScreenPoint(data.ballPhysics.transform.position),
                        (Vector2)data.cameraManager.cam.WorldToScreenPoint(data.targetsManager.GetActiveTargets()[0].transform.position),
                        true
                    );
                }
            } else {
                UIRoot.Instance.TutorialPage.ShowToolTip(toolTipStart[step]);
            }
        } else {
            data.playerInputs.inputsEnabled = false; // prevent to take hp
            // Shows the tutorial page button; it was hidden during the shooting steps.
            UIRoot.Instance.TutorialPage.button.gameObject.SetActive(true);
            UIRoot.Instance.TutorialPage.ShowToolTip(toolTipEnd[step - toolTipStart.Length]);
        }
    }

    /// <summary>
    /// Handles three timers each frame: the auto-hint after 2.8 s idle at step 0, the end of a shot
    /// with its pass or fail result, and the delayed tap hand.
    /// </summary>
    private void Update() {
        if (currentStep == 0 && loadedTime != 0f && TimeManager.time - loadedTime > 2.8f && !swipeStarted && !targetDestroyed) {
            Manager<TutorialManager>.Get().Step();
        }

        // A shot is judged 0.7 s after its flight duration, or 0.5 s after it when the ball hit
        // the target, so a hit moves on sooner.
        var delayDone = 0.7f;
        if (data.ballPhysics.hasHitTarget) {
            delayDone = 0.5f;
        }

        // A shot is judged only once endShotTime has been set and has passed, and only while no
        // shot has succeeded yet.
        if (!ShotDone && data.ballPhysics.shotTime > data.ballPhysics.shotDuration + delayDone && data.ballPhysics.endShotTime < TimeManager.time && data.ballPhysics.endShotTime != 0f) {
            swipeStarted = false;
            if (data.ballPhysics.hasHitTarget) {
                // After a hit, Step moves from step 0 or 1 on toward the end tooltip, and the tap
                // hand appears 2 s later.
                targetDestroyed = true;
                ShotDone = true;
                Manager<TutorialManager>.Get().Step();
                Manager<AppStateManager>.Get().ChangeState(State.ShootingRaceTutorial, "CanTap");
                showTapHandTime = TimeManager.time + 2f;
            } else {
                // After a miss, the fade's callback puts the striker, ball and camera back and
                // restarts the swipe hint. The ball's shot is undone right away as well, before
                // the fade finishes.
                UIFader.FadeInAndOut(0f, 0.2f, 0.2f, delegate (bool value) {
                    //reset for another try
                    Manager<AppStateManager>.Get().ChangeState(State.ShootingRaceTutorial, "CanShoot");
                    data.ballPhysics.UndoShot();
                    data.playerInputs.EnableInputs();
                    SetupPlayer();
                    SetupBall();
                    SetupOther();
                    if (UIRoot.Instance.TutorialPage != null) {
                        UIRoot.Instance.TutorialPage.Animate(
                            (Vector2)data.cameraManager.cam.WorldToScreenPoint(data.ballPhysics.transform.position),
                            (Vector2)data.cameraManager.cam.WorldToScreenPoint(data.targetsManager.GetActiveTargets()[0].transform.position),
                            true
                        );
                    }
                }, false);
                Manager<AppStateManager>.Get().ChangeState(State.ShootingRaceTutorial, "ShotFailed");
                data.ballPhysics.UndoShot();

                SoccerAnalyticsEvents.Instance.OnTutorialShootingRaceWrongShot();
            }
        }
        
        // Shows the tap hand once the time set 2 s after a hit has passed, then clears it so it is
        // shown only once.
        if (showTapHandTime > 0f && TimeManager.time > showTapHandTime) {
            showTapHandTime = -1f;
            UIRoot.Instance.TutorialPage.ShowHand();
        }

    }

}

/// <summary>
/// Guides the player through tapping and unlocking a timed bag across steps 0 to 2. The tutorial
/// ends at entry or on any step when no bag slot is full.
/// </summary>
public class TimedBagsTutorial : TutorialState {

    /// <summary>
    /// Previous step, used at step 1 to choose between starting the tap animation fresh and fading
    /// into it.
    /// </summary>
    private int oldStep = 0;
    /// <summary>
    /// Set when OnEnter has already sent the tutorial elsewhere, so OnStep then does nothing.
    /// </summary>
    private bool exited = false;

    public override void OnEnter() {
        if (Manager<TimedBagManager>.Get().FullSlotsNumber() <= 0) {
            Manager<TutorialManager>.Get().EndTutorials();
            return;
        }
        
        exited = false;
        
        if (Manager<TimedBagManager>.Get().FullSlotsNumber() <= 0) {
            if (Manager<TutorialManager>.Get().GetStateDone(typeof(MatchWithBotFreeKicks))) {
                exited = true;
                Manager<TutorialManager>.Get().EndTutorials();
            } else {
                exited = true;
                Manager<TutorialManager>.Get().GoToState(typeof(MatchWithBotFreeKicks));
            }
        }
    }

    public override void OnExit() {
        SoccerAnalyticsEvents.Instance.OnTutorialStateDone();
        
        Manager<TutorialManager>.Get().FadeOutAllUIAnimations();
        Manager<TutorialManager>.Get().HideTutorialText();
    }

    public override void OnInterrupt() {
        Manager<TutorialManager>.Get().EndAllUIAnimations();
        Manager<TutorialManager>.Get().HideTutorialText();
    }

    public override void OnStep(int step) {
        if (Manager<TimedBagManager>.Get().FullSlotsNumber() <= 0) {
            Manager<TutorialManager>.Get().EndTutorials();
            return;
        }

        if (exited) {
            return;
        }
        
        if (step == 0) {
            Manager<TutorialManager>.Get().StartUIAnimation("PointMainDelayed", 1f, 0f);
            oldStep = 0;
        }

        if (step == 1) {
            // Coming from step 0, the pointer animation is stopped and the tap animation started
            // fresh. From any other step the tap animation is faded in instead.
            if (oldStep == 0) {
                Manager<TutorialManager>.Get().EndAllUIAnimations();
                Manager<TutorialManager>.Get().StartUIAnimation("BagTap", 1f, 0f);
            } else {
                Manager<TutorialManager>.Get().FadeIntoUIAnimation("BagTap");
            }

            Manager<TutorialManager>.Get().ShowTutorialText(LocalizationManager.Instance.GetLocaleString("tutorial_bags_start_01"));
            oldStep = 1;
        } else if (step == 2) {
            Manager<TutorialManager>.Get().FadeIntoUIAnimation("ClickUnlock");
            Manager<TutorialManager>.Get().HideTutorialText();
            oldStep = 2;
        }
    }

}
