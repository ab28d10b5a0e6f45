/*
 * Runs a lucky-shot minigame in which the player kicks the ball at a ring target, and each ring
 * index maps to a prize. SetConfigurationData and OnNewData store the server status: setup id,
 * prize configuration, already-won flags and the free-shot countdown. Setup needs that status
 * first; it then loads the matching configuration, builds stage, player, wall, wind and target,
 * and either plays the entry camera animation or shows the enter popup. During a shot, OnShotStart
 * resets per-shot state, GetNewPosition bends the ball path by blending two simulated
 * trajectories, and OnBallMoved resolves which ring was crossed. OnShotEnded reports the hit,
 * OnResultResponse applies the server verdict, and CameraFinalAnimation waits for both before
 * resetting for the next shot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Soccer;
using Soccer.Ball;
using Soccer.Cameras;
using Soccer.Player;
using Soccer.Wall;
using StateManagement;
using UnityEngine;
using FMODAudio;

public class LuckyShotManager : Manager<LuckyShotManager>
{
    public static bool MainMoreComplexFlow = true;

    #region Inspector
    /// <summary>
    /// Used both as the hole size passed to SetHole and as the fade-to-black duration and wait in
    /// CameraFinalAnimation.
    /// </summary>
    private const float holeSize = 0.3f;

    [Header("Target Settings")]
    [SerializeField]
    private LuckyShotTarget targetPrefab;

    [Header("Camera Animations Settings")]
    [SerializeField]
    private Vector3 positionInFrontOfGoalForCamera;
    /// <summary>
    /// Euler angles, converted with Quaternion.Euler and lerped component by component in
    /// CameraInitialAnimation.
    /// </summary>
    [SerializeField]
    private Vector3 rotationInFrontOfGoalForCamera;
    /// <summary>
    /// Seconds the entry animation spends lerping from the goal view back to the gameplay pose.
    /// </summary>
    [SerializeField]
    private float cameraTransitionDuration = 1.0f;
    /// <summary>
    /// Pause in the goal view before the lerp starts, and (next field) pause after it ends before
    /// the ghost line and popup appear.
    /// </summary>
    [SerializeField]
    private float entryCameraAnimationInitialWaitDuration = 1.0f;
    [SerializeField]
    private float entryCameraAnimationFinalWaitDuration = 0.8f;
    #endregion

    #region Private props
    /// <summary>
    /// Parent of the spawned target, looked up by tag once in Setup; it is also the frame for the
    /// local hit coordinates sent to the server.
    /// </summary>
    private Transform targetPlaceholder;
    /// <summary>
    /// Spawned target instance, or null after ClearTarget; coroutines check it before using it.
    /// </summary>
    private LuckyShotTarget targetReference;
    private LuckyShotData currentLuckyShotData;
    /// <summary>
    /// Prize data for the current configuration; its collected flags are re-synced from
    /// alreadyWonItems whenever either changes.
    /// </summary>
    private LuckyShotPrize currentLuckyShotPrizeData;
    private GameplayManager gameplayManagerRef;

    private Transform mainCameraTransform;
    /// <summary>
    /// Gameplay camera pose captured at the end of Setup, used as the end point of the entry
    /// animation.
    /// </summary>
    private Vector3 cameraStartPosition;
    private Vector3 cameraStartRotation;
    private float cameraStartFov;

    /// <summary>
    /// One entry per configured radius, with index equal to its list position, so a ring index is
    /// also a prize index and an index into alreadyWonItems.
    /// </summary>
    private List<CircleData> activeRadiuses;
    private List<float> radiuses;
    private int currentSetupId;
    /// <summary>
    /// Seconds until the next free shot, counted from timeWhenReceivedData; zero or less means a
    /// free shot is available now.
    /// </summary>
    private long secsToNextFreeShot;
    /// <summary>
    /// Per prize index, 1 marks an already-won prize; OnResultResponse writes into it locally after
    /// a win.
    /// </summary>
    private List<int> alreadyWonItems;
    /// <summary>
    /// Squared distance in the target plane; 15 allows about 3.87 units between the aimed point and
    /// the target centre before the shot counts as going out.
    /// </summary>
    private float outThresholdSquared = 15;

    /// <summary>
    /// Set by RequestUpdate and cleared by the next SetConfigurationData; both camera coroutines
    /// wait on it for up to 10 seconds.
    /// </summary>
    private bool updateRequestRequested;
    private float timeWhenReceivedData;

    /// <summary>
    /// Server verdict for the last shot; responseArrived and a non-null responseResult together let
    /// ProcessResult finish.
    /// </summary>
    soccer.minigame_response responseResult;
    bool responseArrived;
    /// <summary>
    /// Ring index resolved for the current shot, or -1 when no uncollected ring was hit.
    /// </summary>
    OInt lastHitIndex = -1;
    /// <summary>
    /// Provisional value from the local hit in OnShotEnded, overwritten by the server verdict in
    /// OnResultResponse; rewardCollected starts true whenever there is nothing to collect.
    /// </summary>
    bool hasWonPrize;
    bool rewardCollected;

    /// <summary>
    /// lastPrizeConfigurationId is remembered whenever a free shot is available and cleared by
    /// OnFlipAnimationSeen; GetPrizeData can read prizes from it instead of the current
    /// configuration.
    /// </summary>
    private int currentPrizeConfigurationId = -1;
    private int lastPrizeConfigurationId = -1;

    private const bool useGhost = true;

    /// <summary>
    /// Two parallel trajectories integrated in GetNewPosition, one with the shot's effect velocity
    /// and one without; previousPosition is the last blended point, used to derive the ball
    /// velocity.
    /// </summary>
    Vector3 positionWithOffset = Vector3.zero;
    Vector3 positionWithoutOffset = Vector3.zero;
    Vector3 previousPosition = Vector3.zero;
    Vector3 velocityWithOffset = Vector3.zero;
    Vector3 velocityWithoutOffset = Vector3.zero;
    Vector3 lastHitPosition = Vector3.zero;

    /// <summary>
    /// Camera up vector captured at shot start; the camera-to-target direction is projected onto
    /// this plane before rotating.
    /// </summary>
    Vector3 planeNormal = Vector3.zero;

    /// <summary>
    /// Latched true once an edge of the outermost ring leaves the viewport, and reset in
    /// OnShotEnded.
    /// </summary>
    bool useRotation;
    bool willGoOut;

    Camera camRef;
    GhostLineRenderer ghostLineRef;

    /// <summary>
    /// Set when the client resolved a ring but the server reported no win, so CameraFinalAnimation
    /// rebuilds the target from server flags.
    /// </summary>
    bool clientServerDesync;

    bool hasDataFromServer;

    Vector3 previousBallPos = Vector3.zero;
    /// <summary>
    /// Ensures only the first target resolution in a shot counts; reset in OnShotStart.
    /// </summary>
    public bool alreadyCollided;
    #endregion

    /// <summary>
    /// Raised from OnNewData after the new status is stored, before prize flags are refreshed.
    /// </summary>
    public System.Action OnLuckyShotStatusUpdate;

    /// <summary>
    /// Only finalTarget is read here, to predict in OnShotStart whether the ball goes wide of the
    /// target.
    /// </summary>
    public PlayerShots.ShotData ShotWithOffset { get; set; }
    public PlayerShots.ShotData ShotWithForce { get; set; }

    public bool ShotOnGoing;
    public bool HitGround;
    /// <summary>
    /// isFastShot makes GetNewPosition divide by 85% of the wind acceleration, so the blend leans
    /// sooner toward the effect trajectory.
    /// </summary>
    public bool HitPole;
    public bool isFastShot;

    /// <summary>
    /// Lets GetCameraRotation rotate on the first flat-angle frame of a shot and skip later ones;
    /// reset in OnShotStart.
    /// </summary>
    bool nextTimeSkipRotation;

    /// <summary>
    /// True from Setup until QuitLuckyShot; it guards OnShotStart, QuitLuckyShot, GetNewPosition
    /// and the polling in Update.
    /// </summary>
    public bool ChallengeOnGoing { get; private set; }

    public UILuckyShotIngame LuckyShotIngamePageRef { get; private set; }

    public Vector3 WindDir { get; private set; }
    public float WindAcceleration { get; private set; }

    public bool FreeShotAvailable { get; private set; }

    /// <summary>
    /// Ring state for one target circle; radius holds the configured value, which is halved before
    /// it is compared with a hit distance.
    /// </summary>
    public class CircleData
    {
        public float radius;
        public int index;
        public bool collected;

        /// <summary>
        /// Two entries are equal when their index matches, whatever their radius and collected
        /// flag; a null argument returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var data = (CircleData)obj;

            if(data == null)
            {
                return false;
            }

            return data.index == index;
        }

        /// <summary>
        /// Hashes on index only, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return index.GetHashCode();
        }
    }

    public LuckyShotData CurrentLuckyShotData {
        get {
            return currentLuckyShotData;
        }
    }

    /// <summary>
    /// A null status marks that no data is available, which makes Setup abort; otherwise it stores
    /// the status and ends any pending update wait.
    /// </summary>
    public void SetConfigurationData(soccer.lucky_shot lucky_shot_status)
    {
        if(lucky_shot_status == null)
        {
            hasDataFromServer = false;
            return;
        }
        hasDataFromServer = true;

        updateRequestRequested = false;

        // If setup has changed from last challenge flush trace graph data to avoid weird shots, because it has based new gravity
        if(currentSetupId != lucky_shot_status.setupId && ghostLineRef != null)
            ghostLineRef.ClearAndHide();

        currentSetupId = lucky_shot_status.setupId;
        currentPrizeConfigurationId = lucky_shot_status.prizeId;
        secsToNextFreeShot = lucky_shot_status.secs_until_next_free_lucky_shot;
        // Copied into a new list, so the win marks OnResultResponse writes do not touch the
        // received message.
        alreadyWonItems = new List<int>(lucky_shot_status.already_won);

        // Baseline for GetRemainingTime, so the countdown keeps running between polls without new
        // data.
        timeWhenReceivedData = PluginsUtils.GetNativeRealtimeSinceStartup();


        FreeShotAvailable = (secsToNextFreeShot <= 0);

        // The prize configuration of a free-shot status is remembered, so GetPrizeData can still
        // show it after the current configuration changes.
        if(FreeShotAvailable)
        {
            lastPrizeConfigurationId = currentPrizeConfigurationId;
        }
    }

    /// <summary>
    /// Requires SetConfigurationData to have run with non-null data, and aborts when the setup id
    /// has no configuration. Steps depend on order: the UI page must be looked up before
    /// NewWindValues updates it, and NewTarget must fill activeRadiuses before
    /// AreTherePrizesAvailable reads it.
    /// </summary>
    public void Setup()
    {
        camRef = CameraManager.Instance.cam;
        gameplayManagerRef = Manager<GameplayManager>.Get();
        mainCameraTransform = CameraManager.Instance.cam.transform;
        ghostLineRef = gameplayManagerRef.GetStateData().playerInputs.ghostLine;

        if(!hasDataFromServer)
        {
            Debug.LogError("Don't have data from server, aborting lucky shot");
            QuitLuckyShot();
            return;
        }

        var luckyShotData = ConfigurationManager.Instance.GetLuckyShotDataById(currentSetupId);

        if(luckyShotData != null)
        {
            currentLuckyShotData = luckyShotData.Value;
        }
        else
        {
            Debug.LogError("Didn't found lucky shot data for id " + currentSetupId);
            QuitLuckyShot();
            return;
        }

        UIFader.FadeToBlack();

        var stadiumScene = ConfigurationManager.Instance.GetWeightedRandomSceneForStadium(currentSetupId, "Stage_02");
        StageGraphicManager.Instance.LoadStage("Stage_02", true);
        GameManager.Instance.IsOffgame = false;
        GameManager.Instance.CurrentTierId = 1;
        // Uses the first MiniGame tier in the enumeration order of tiersData; if there is none,
        // the tier id stays 1.
        foreach (var item in ConfigurationManager.Instance.tiersData)
        {
            if(item.Value.gameplayType == GameManager.GameplayTypes.MiniGame)
            {
                GameManager.Instance.CurrentTierId = item.Value.id;
                break;
            }
        }

        ServerConnection.Instance.CurrentState = ClientState.Playing;

        TierData tierData = new TierData();
        tierData.gameplayType = GameManager.GameplayTypes.MiniGame;
        tierData.miniGameType = GameplayManager.MiniGameType.LuckyShot;

        if(targetPlaceholder == null)
        {
            targetPlaceholder = GameObject.FindGameObjectWithTag("LuckyShotPlaceholder").transform;
        }

        currentLuckyShotPrizeData = ConfigurationManager.Instance.GetLuckyShotPrizeById(currentPrizeConfigurationId);

        // Marks prize i as collected exactly when alreadyWonItems[i] is 1.
        for (int i = 0; i < alreadyWonItems.Count; i++)
        {
            currentLuckyShotPrizeData.SetPrizeCollected(i, alreadyWonItems[i] == 1 ? true : false);
        }

        if(currentLuckyShotData.radiuses != null)
        {
            // Copied, so later target rebuilds in NewTarget always start from the configured
            // radii.
            this.radiuses = new List<float>(currentLuckyShotData.radiuses);
        }
        else
        {
            Debug.LogError("No radiuses defined!");
        }

        tierData.stadiumId = currentLuckyShotData.stadiumId;

        SetupPlayer();

        GameManager.Instance.StartGameplay(tierData, 1);
        SetupWall();

        UIManager.Instance.GoToPage("LuckyShotIngame");

        LuckyShotIngamePageRef = UIManager.Instance.GetPage("LuckyShotIngame").GetComponent<UILuckyShotIngame>();

        NewWindValues(); // refreshes wind icon and direction for shot
        NewTarget();

        ChallengeOnGoing = true;

        GameManager.Instance.SetupForOffgame(false);

        gameplayManagerRef.GetStateData().playerInputs.DisableInputs();

        // For the final animation
        cameraStartPosition = mainCameraTransform.position;
        cameraStartRotation = mainCameraTransform.rotation.eulerAngles;
        cameraStartFov = CameraManager.Instance.cam.fieldOfView;

        AppStateManager.Instance.ChangeState(State.Ingame_LuckyShot);

        UIRoot.InputsEnabled = true;

        // When every ring is already collected, the entry animation is skipped and the enter popup
        // appears at once.
        if(AreTherePrizesAvailable())
        {
            StartCoroutine(CameraInitialAnimation());
        }
        else
        {
            ShowEnterPopup();
        }

        gameplayManagerRef.GetStateData().ballPhysics.OnChallengeStarting();
    }

    /// <summary>
    /// Does nothing unless a challenge is running. It stops every coroutine of this manager,
    /// including pending camera animations and delayed notices, and destroys the target. forShop
    /// keeps the ghost line visible, and forced skips the navigation to MainPage.
    /// </summary>
    public void QuitLuckyShot(bool forShop = false, bool forced = false)
    {
        if (!ChallengeOnGoing)
        {
            return;
        }
        StopAllCoroutines();

        ClearTarget();
        if (!forShop)
        {
            ghostLineRef.Hide();

        }

        gameplayManagerRef.GetStateData().ballPhysics.SetUnityPhysics(false);
        gameplayManagerRef.QuitGame(false);
        gameplayManagerRef.GetStateData().playerInputs.isTouchingUI = false;
        gameplayManagerRef.GetStateData().cameraManager.cam.enabled = false;
        gameplayManagerRef.GetStateData().ballPhysics.OnChallengeEnded();

        ChallengeOnGoing = false;
        ShotOnGoing = false;

        // We can't call /luckyshot_game_start while changing state
        if(!forced)
        {
            GameManager.Instance.OnChangingToPage("MainPage", true);
            UIManager.Instance.GoToPage("MainPage");
        }
    }

    /// <summary>
    /// Stores the polled status, notifies listeners, then re-syncs prize collected flags for the
    /// possibly new prize configuration.
    /// </summary>
    public void OnNewData(soccer.lucky_shot newData)
    {
        // Used for polling
        SetConfigurationData(newData);

        if(OnLuckyShotStatusUpdate != null)
        {
            OnLuckyShotStatusUpdate();
        }

        currentLuckyShotPrizeData = ConfigurationManager.Instance.GetLuckyShotPrizeById(currentPrizeConfigurationId);

        for (int i = 0; i < alreadyWonItems.Count; i++)
        {
            currentLuckyShotPrizeData.SetPrizeCollected(i, alreadyWonItems[i] == 1 ? true : false);
        }
    }

    /// <summary>
    /// Enables input and moves to the shot preparation state; the wind UI angle is 0 for
    /// left-to-right wind and 180 otherwise, matching NewWindValues.
    /// </summary>
    public void OnEnterChallenge()
    {
        gameplayManagerRef.GetStateData().playerInputs.EnableInputs();
        AppStateManager.Instance.ChangeState(State.Ingame_LuckyShot, "PrepareShot");
        int angle = currentLuckyShotData.windDirection == LuckyShotWindDirection.LeftToRight ? 0 : 180;
        LuckyShotIngamePageRef.UpdateWindUi(WindAcceleration, angle);
    }

    /// <summary>
    /// Projects where the ball will cross the target plane by extending its last frame of motion in
    /// a straight line. Example: previous z 4, current z 5, deltaTime 0.02 gives direction.z 50;
    /// with target z 7, deltaZ is 2 and t 0.04, so the hit point lies 2 units further along z with
    /// x and y moved in proportion. The first call that finds the ball in front of the plane
    /// resolves the ring, because OnBallTouchedTarget then sets alreadyCollided.
    /// </summary>
    public void OnBallMoved(BallPhysics ballRef)
    {
        if(ShotOnGoing && !alreadyCollided)
        {
            var ballPosition = ballRef.transform.position;
            // Only check when ball has effectively moved
            if(ballPosition != previousBallPos)
            {
                // Only when it's not behind the target
                if(ballPosition.z < targetReference.transform.position.z)
                {
                    // Get direction of movement of the ball
                    var direction = (ballPosition - previousBallPos) / Time.deltaTime;
                    var deltaZ = targetReference.transform.position.z - ballPosition.z;
                    var t = deltaZ / direction.z;
                    // Calculate hit point = Initial position + direction * time to move until hitting plane
                    var hitPosition = ballPosition + direction * t;
                    OnBallTouchedTarget(hitPosition);
                }
            }
            // Updated every call while the shot runs, so direction always comes from consecutive
            // positions; OnShotStart seeds it with the start position.
            previousBallPos = ballPosition;
        }
    }


    // Called by "TargetColliderProxy"
    public void OnBallTouchedTarget(Vector3 hitPosition)
    {
        if(alreadyCollided)
        {
            return;
        }
        // Set before the empty-list check, so even a shot with no rings is resolved only once.
        alreadyCollided = true;

        if(activeRadiuses.Count == 0)
        {
            Debug.LogError("Ball touched target with no active circle, odd :(");
            return;
        }

        // Found by scanning from the last index down to the first uncollected ring; it stays 0
        // when every ring is collected.
        int outermostCircleIndex = 0;
        for (int i = activeRadiuses.Count - 1; i >= 0; i--)
        {
            if(!activeRadiuses[i].collected)
            {
                outermostCircleIndex = i;
                break;
            }
        }

        // Flattened onto the target plane so the distance is measured within the target face only.
        hitPosition.z = targetReference.transform.position.z;
        var distance = (targetReference.transform.position - hitPosition).magnitude;
        // HARDCODE: fix centering
        distance -= 0.0126f;

        // This avoids hits appearing to be further away then what it really was
        // Happens due to the subtraction above
        if(distance < 0f)
        {
            distance = 0;
        }

        var hitIndex = false;
        for (int i = 0; i < activeRadiuses.Count; i++)
        {
            float extraMargin = 0f;
            // Outermost circle
            if(i == outermostCircleIndex)
            {
                extraMargin = 0.1197f;
            }
            if(distance <= activeRadiuses[i].radius / 2f + extraMargin && !activeRadiuses[i].collected)
            {
                hitIndex = true;
                lastHitIndex = activeRadiuses[i].index;
                break;
            }
        }

        // Stored whether or not a ring was hit; OnShotEnded converts it to placeholder-local
        // coordinates for the server.
        lastHitPosition = hitPosition;

        if(hitIndex)
        {
            if(ghostLineRef != null)
                ghostLineRef.ClearAndHide();

            GameAudioManager.Instance.PlaySound("lucky_shot_paper", false);
            LuckyShotIngamePageRef.HideWindUI();

            targetReference.SetHole(hitPosition, holeSize);

            var physics = gameplayManagerRef.GetStateData().ballPhysics;
            // stopEffectEnable makes GetNewPosition return null for 0.1 seconds, pausing the
            // trajectory blend right after the target is pierced.
            physics.stopEffectEnable = true;
            StartCoroutine(StopEffectEnableDelayed(physics));

            var pointToLook = new Vector3(hitPosition.x, hitPosition.y, -19.80f);

            CameraManager.Instance.shake.RandomShake(0.185f, 4f, 0.45f);

            // Both simulated trajectories slow to 70%, so the blended path continues past the
            // target with reduced speed.
            velocityWithoutOffset *= 0.7f;
            velocityWithOffset *= 0.7f;

            // The notice runs 0.1 seconds later and exits if the target has been destroyed by
            // then.
            StartCoroutine(NoticeDelayed(0.1f));
        }
    }

    /// <summary>
    /// Ignored outside a challenge. Predicts whether the ball goes wide by comparing the aimed
    /// point with the target centre in the target plane. For example, an offset of (3, 2) gives 13,
    /// which stays within 15, while (3, 3) gives 18 and sets willGoOut, which suppresses the camera
    /// rotation.
    /// </summary>
    public void OnShotStart(Vector3 startPosition)
    {
        if (!ChallengeOnGoing)
        {
            return;
        }

        ghostLineRef.Hide();

        HitGround = false;
        HitPole = false;

        previousBallPos = startPosition;

        // We don't care about the "z" component here since we only want to know in which direction the ball will go
        var finalTarget = ShotWithOffset.finalTarget;
        finalTarget.z = targetReference.transform.position.z;
        // Check if it's gonna go out with the shot
        if((targetReference.transform.position - finalTarget).sqrMagnitude > outThresholdSquared)
        {
            willGoOut = true;
        }
        else
        {
            willGoOut = false;
        }

        AppStateManager.Instance.ChangeState(State.Ingame_LuckyShot, "Waiting Result");

        // Both simulations and the blend history restart from the kick point, so no state carries
        // over from the previous shot.
        positionWithOffset = positionWithoutOffset = previousPosition = startPosition;
        ShotOnGoing = true;

        alreadyCollided = false;
        lastHitIndex = -1;

        // The server is told about the shot at kick time; the result follows in OnShotEnded.
        ServerConnection.Instance.SendMinigameRequest();

        planeNormal = CameraManager.Instance.transform.up;

        nextTimeSkipRotation = false;
    }

    public void OnShotEnded()
    {
        // The camera animation starts right away and does not wait for the server. hasWonPrize is
        // only provisional here: it is derived from the local hit, and OnResultResponse replaces
        // it with the server verdict.
        ghostLineRef.SetCachedData();

        // Make sure nothing weird can happen
        gameplayManagerRef.GetStateData().playerInputs.DisableInputs();

        // Start animations while we wait
        StartCoroutine(CameraFinalAnimation(1.0f, FreeShotAvailable));

        useRotation = false;

        responseResult = null;
        responseArrived = false;

        hasWonPrize = !(lastHitIndex.Value == -1);
        rewardCollected = !hasWonPrize;

        // The hit is sent in target-placeholder space, so the server works with coordinates
        // relative to the target and not the world.
        var clientLocalHitPosition = targetPlaceholder.transform.InverseTransformPoint(lastHitPosition);
        // The server will get localx = 0 as not hit
        if(clientLocalHitPosition.x.AlmostZero())
        {
            clientLocalHitPosition.x += 0.001f;
        }

        ServerConnection.Instance.SendMinigameResult(lastHitIndex.Value, currentSetupId, clientLocalHitPosition.x, clientLocalHitPosition.y);
    }

    /// <summary>
    /// Replaces the provisional win with the server verdict and syncs the premium shot count from
    /// attempts_left. On a win it marks the prize won locally and re-syncs the prize flags. A local
    /// ring hit that the server rejects sets clientServerDesync. After a free shot it asks for
    /// fresh status, and CameraFinalAnimation waits up to 10 seconds for that answer.
    /// </summary>
    public void OnResultResponse(soccer.minigame_response result)
    {
        clientServerDesync = false;

        responseArrived = true;
        responseResult = result;

        PlayerData.Instance.SetPremiumLuckyShotOwned((int)result.attempts_left);

        hasWonPrize = result.result == soccer.minigame_response.result_enum.WIN;
        // A loss leaves nothing to collect, which releases the wait in CameraFinalAnimation.
        rewardCollected = !hasWonPrize;

        // Send LuckyShot event to achievements so we can also refresh achievements
        Dictionary<string, object> achievementsData = new Dictionary<string, object>();
        achievementsData.Add("wind", WindAcceleration);
        achievementsData.Add("shotStrength", LuckyShotIngamePageRef.shotSpeed);
        achievementsData.Add("freeShot", FreeShotAvailable ? 1 : 0);
        achievementsData.Add("setupId", currentSetupId);

        if (hasWonPrize)
        {
            achievementsData.Add("prize", lastHitIndex.Value);

            alreadyWonItems[lastHitIndex.Value] = 1;

            currentLuckyShotPrizeData = ConfigurationManager.Instance.GetLuckyShotPrizeById(currentPrizeConfigurationId);

            for (int i = 0; i < alreadyWonItems.Count; i++)
            {
                currentLuckyShotPrizeData.SetPrizeCollected(i, alreadyWonItems[i] == 1 ? true : false);
            }
        }
        else
        {
            achievementsData.Add("prize", -1);
            if(lastHitIndex != -1)
            {
                clientServerDesync = true;
            }
        }

        AchievementsManager.Instance.AchievementEvent<lucky_shot_event>(achievementsData);

        if(FreeShotAvailable)
        {
            RequestUpdate();
        }
    }

    public void OnLuckyShotPurchaseSuccessful()
    {
        UIManager.Instance.PopPopup();
        OnEnterChallenge();
    }

    /// <summary>
    /// For bag prizes with items, each won item becomes a product in the inventory and in the
    /// reward handed to the open-bag page. QuitLuckyShot(true) still navigates to MainPage because
    /// forced is false, and the following calls then switch to OpenBagPage. Setting rewardCollected
    /// releases CameraFinalAnimation's wait when that coroutine is still running.
    /// </summary>
    public void OnPrizesCollected(bool isBag, BagData.BagCategory bagCategory)
    {
        if (isBag && responseResult.items_won != null && responseResult.items_won.Count > 0)
        {
            SpinAndWinBagReward reward = new SpinAndWinBagReward();
            reward.products = new List<BagsProduct>();

            foreach (soccer.item_won item in responseResult.items_won)
            {
                BagsProduct product = new BagsProduct();
                product.id = item.items_id;
                product.quantity = item.quantity;
                product.duplicateId = item.duplicate_id;
                product.setproductTypeById();
                PlayerData.Instance.UpdateProduct(product.id.ToString(), soccer.user_info_update.type_enum.INVENTORY_ITEM, product.quantity);
                reward.products.Add(product);
            }

            reward.IsTimed = true;
            UIShopPopup.SelectedBagCategory = bagCategory;
            reward.bagCategory = bagCategory;
            UIOpenBagPage.FromLuckyShot = true;
            UIOpenBagPage.LastLuckyShotBagReward = reward;

            StopAllCoroutines();
            QuitLuckyShot(true);
            UIManager.Instance.GoToPage("OpenBagPage");
            GameManager.Instance.OnChangingToPage("OpenBagPage", false);
        }

        if(hasWonPrize && !rewardCollected)
        {
            rewardCollected = true;
        }
    }

    /// <summary>
    /// After this, GetPrizeData and HasPreviousPrizeConfigurationId fall back to the current
    /// configuration.
    /// </summary>
    public void OnFlipAnimationSeen()
    {
        lastPrizeConfigurationId = -1;
    }

    /// <summary>
    /// Seeds the effect trajectory; the next setter seeds the plain one. GetNewPosition integrates
    /// both from these velocities.
    /// </summary>
    public void SetInitialVelocityWithOffset(Vector3 vel)
    {
        velocityWithOffset = vel;
    }

    public void SetInitialVelocityWithoutOffset(Vector3 vel)
    {
        velocityWithoutOffset = vel;
    }

    /// <summary>
    /// Returns false for an empty ring list as well as when every ring is collected.
    /// </summary>
    public bool AreTherePrizesAvailable()
    {
        for (int i = 0; i < activeRadiuses.Count; i++)
        {
            if(!activeRadiuses[i].collected)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Example: 120 seconds received at realtime 50 gives 90 at realtime 80; the value turns
    /// negative once the wait has passed, which Update checks.
    /// </summary>
    public float GetRemainingTime()
    {
        return secsToNextFreeShot - (PluginsUtils.GetNativeRealtimeSinceStartup() - timeWhenReceivedData);
    }

    /// <summary>
    /// For the previous configuration the flags are rebuilt with only lastHitIndex marked
    /// collected, for as many prizes as alreadyWonItems holds, ignoring earlier wins.
    /// </summary>
    public PrizeData GetPrizeData(int prizeIndex, bool previousPrize = false)
    {
        if(previousPrize && lastPrizeConfigurationId != -1)
        {
            var previousLuckyShotPrizeData = ConfigurationManager.Instance.GetLuckyShotPrizeById(lastPrizeConfigurationId);

            for (int i = 0; i < alreadyWonItems.Count; i++)
            {
                previousLuckyShotPrizeData.SetPrizeCollected(i, lastHitIndex == i ? true : false);
            }

            return previousLuckyShotPrizeData.GetPrizeData(prizeIndex);
        }
        else
        {
            return currentLuckyShotPrizeData.GetPrizeData(prizeIndex);
        }
    }

    public bool HasPreviousPrizeConfigurationId()
    {
        return !(lastPrizeConfigurationId == -1);
    }

    /// <summary>
    /// Returns false only when a second flat-angle frame in a shot skips rotation; otherwise it
    /// returns true, whether or not the camera turned. The edges of the last ring in the list are
    /// projected to the viewport, and any coordinate outside 0 to 1 latches useRotation.
    /// </summary>
    public bool GetCameraRotation(Transform camTransform)
    {
        var targetWorldpos = targetReference.transform.position;

        // Left furthest edge of the outermost circle
        var outerleftX = targetWorldpos + Vector3.left * activeRadiuses[activeRadiuses.Count - 1].radius / 2f;
        // Right furthest edge of the outermost circle
        var outerRightX = targetWorldpos + Vector3.right * activeRadiuses[activeRadiuses.Count - 1].radius / 2f;

        outerleftX = camRef.WorldToViewportPoint(outerleftX);
        outerRightX = camRef.WorldToViewportPoint(outerRightX);

        if((outerleftX.x > 1 || outerleftX.x < 0 || outerleftX.y > 1 || outerleftX.y < 0) ||
           (outerRightX.x > 1 || outerRightX.x < 0 || outerRightX.y > 1 || outerRightX.y < 0))
        {
            useRotation = true;
        }

        if(useRotation && !willGoOut)
        {
            // Get vector that indicates direction from camera to target
            //This is what we want the camera to look at in the end, viewing the target
            var targetVector = (targetReference.transform.position - camTransform.position).normalized;

            // Project to plane normal, since ball rotation has noise in some axes :(
            var targetVectorProjected = Vector3.ProjectOnPlane(targetVector, planeNormal);

            // The shot is too flat so we don't rotate the camera
            var targetVectorAngle = Vector3.Angle(targetVector, Vector3.left);
            // Angles of 35 degrees or less, or 145 or more, from world left count as flat; the
            // first such frame still rotates and arms the skip for later ones.
            if(targetVectorAngle <= 35f || targetVectorAngle >= 145f)
            {
                if(nextTimeSkipRotation)
                {
                    return false;
                }
                nextTimeSkipRotation = true;
            }

            // Reference to physics, needed for "shotTime" and "shotDuration"
            var physics = gameplayManagerRef.GetStateData().ballPhysics;

            // Percentage of flight time, we'll interpolate contracyclic with shot force
            float flightTimePercentage = 1f;
            if(physics.shotDuration > 0f)
            {
                flightTimePercentage = Mathf.Clamp(physics.shotTime / physics.shotDuration, 0f, 1f);
            }

            // The turn rate grows with flight progress up to 15 degrees per second, converted to
            // radians. Example: halfway through the flight gives 7.5 degrees per second, or about
            // 0.125 degrees in a 60 fps frame.
            float velocity = 15f * flightTimePercentage * Mathf.PI / 180f;
            velocity *= Time.deltaTime;

            if(velocity > 0f)
            {
                var cameraVector = Vector3.RotateTowards(camTransform.forward, targetVectorProjected, velocity, 1f);
                camTransform.forward = cameraVector;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns null outside a challenge or while stopEffectEnable is set. Before the kick it only
    /// writes wind compensation into constAccel. After the kick it integrates both trajectories
    /// with semi-implicit Euler steps and returns a blend of the two, overwriting velocity through
    /// ref with the velocity of the blended path.
    /// </summary>
    public Vector3? GetNewPosition(bool stopEffectEnable, Vector3 gravity, float timestep, ref Vector3 constAccel, ref Vector3 velocity, float flyingTime, float shotTime, float shotDuration, BallPhysics.Hit lastHit)
    {
        Vector3? newCalculatedPosition = null;

        if (Manager<LuckyShotManager>.Get().ChallengeOnGoing && !stopEffectEnable)
        {
            {
                // Without offset calculations
                velocityWithoutOffset += (gravity + constAccel) * timestep;

                positionWithoutOffset += velocityWithoutOffset * timestep;

                if (ShotOnGoing)
                {
                    // Simulate with effect
                    velocityWithOffset += (gravity + constAccel) * timestep;
                    positionWithOffset += velocityWithOffset * timestep;

                    // Interpolate between two simulations
                    float magnitude = (positionWithOffset - positionWithoutOffset).magnitude;
                    magnitude /= isFastShot ? WindAcceleration * 0.85f : WindAcceleration;

                    newCalculatedPosition = positionWithOffset * magnitude + positionWithoutOffset * (1f - magnitude);

                    velocity = (newCalculatedPosition.Value - previousPosition) / timestep;
                    previousPosition = newCalculatedPosition.Value;
                }
                else
                {
                    // Get filikick velocity of ball to add to shot lateral force
                    // HARDCODE: MESSY BUT WORKS!

                    var padding = WindDir * (WindAcceleration * 2.25f + 1.5f);
                    var windWithCompensation = padding / flyingTime / flyingTime * 1.5f;

                    var lateralAndWindForce = Mathf.Sign(lastHit.lastShotData.lateralForce.x) != Mathf.Sign(windWithCompensation.x) ?
                                                            windWithCompensation : windWithCompensation + lastHit.lastShotData.lateralForce;

                    // Direct shots, and any step after shotDuration, get 15% of the wind
                    // compensation. Otherwise the acceleration moves from the pure lateral force
                    // toward the combined force as shotTime approaches shotDuration.
                    var accelerationToAdd = lastHit.lastShotData.directShot || shotTime > shotDuration ? windWithCompensation * 0.15f :
                                                    Vector3.Lerp(lastHit.lastShotData.lateralForce, lateralAndWindForce, shotTime / shotDuration);

                    constAccel = accelerationToAdd;
                }
            }
        }

        return newCalculatedPosition;
    }

    /// <summary>
    /// Returns false until a response has arrived, which keeps CameraFinalAnimation polling for up
    /// to 8 seconds; on a win it also shows the acquisition feedback. Chips and SCOIN differ only
    /// in the boolean passed; item and timed-bag prizes show the product when product_id is
    /// positive and the timed bag id otherwise.
    /// </summary>
    bool ProcessResult()
    {
        // This is only true if the server response has arrived
        // otherwise we don't have a credit response, no connection, etc
        // so we just let the player collect the ball as is.
        if (responseArrived && responseResult != null)
        {
            if (responseResult.result == soccer.minigame_response.result_enum.WIN)
            {
                // Process amounts...
                string feedback_title = LocalizationManager.Instance.GetLocaleString("prize_acquired_panel_title");
                string feedback_descr = LocalizationManager.Instance.GetLocaleString("spin_prize_feedback_descr");

                var prizeType = responseResult.prize.type;

                if (prizeType == soccer.user_info_update.type_enum.CHIPS)
                {
                    LuckyShotIngamePageRef.ShowCurrencyBar();
                    UIRoot.Instance.ShowAcquisitionFeedback(feedback_title, feedback_descr, responseResult.prize.delta_amount, false, GetPrizeData(lastHitIndex.Value, HasPreviousPrizeConfigurationId()).iconId, true, true);
                }
                else if (prizeType == soccer.user_info_update.type_enum.SCOIN)
                {
                    LuckyShotIngamePageRef.ShowCurrencyBar();
                    UIRoot.Instance.ShowAcquisitionFeedback(feedback_title, feedback_descr, responseResult.prize.delta_amount, true, GetPrizeData(lastHitIndex.Value, HasPreviousPrizeConfigurationId()).iconId, true, true);
                }
                else if (prizeType == soccer.user_info_update.type_enum.INVENTORY_ITEM || prizeType == soccer.user_info_update.type_enum.TIMED_BAG)
                {
                    if (responseResult.prize.product_id > 0)
                    {
                        UIRoot.Instance.ShowAcquisitionFeedback(feedback_title, feedback_descr, responseResult.prize.product_id, false);
                    }
                    else
                    {
                        UIRoot.Instance.ShowAcquisitionFeedback(feedback_title, feedback_descr, (int)responseResult.timed_bag_id, true);
                    }
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// This is the common end point of entry, shot reset and no-prize setups, and it returns the
    /// state machine to the enter popup.
    /// </summary>
    void ShowEnterPopup()
    {
        UIManager.Instance.PushPopup("LuckyShotEnterPopup");
        LuckyShotIngamePageRef.HideWindUI();
        AppStateManager.Instance.ChangeState(State.Ingame_LuckyShot, "EnterPopup");
    }

    /// <summary>
    /// The flag stays set until SetConfigurationData next runs, which also stops Update from
    /// sending duplicate requests.
    /// </summary>
    void RequestUpdate()
    {
        updateRequestRequested = true;
        ServerConnection.Instance.SendMinigameUpdateRequest();
    }

    /// <summary>
    /// Angle 0 keeps WindDir pointing along +x; angle 180 rotates it about z to -x. The same speed
    /// and angle go to the UI and to the gameplay manager.
    /// </summary>
    void NewWindValues()
    {
        float windSpeed = currentLuckyShotData.windPower;
        int windAngle = currentLuckyShotData.windDirection == LuckyShotWindDirection.LeftToRight ? 0 : 180;

        WindDir = Quaternion.Euler(0f, 0f, -windAngle) * Vector3.right;
        WindAcceleration = windSpeed;

        LuckyShotIngamePageRef.UpdateWindUi(WindAcceleration, windAngle);
        gameplayManagerRef.windAngle = windAngle;
        gameplayManagerRef.windForce = windSpeed;
    }

    /// <summary>
    /// Rebuilds the rings from the configured radii, marks a ring collected when alreadyWonItems
    /// holds 1 or more at its index (indices past the list stay uncollected), and places a fresh
    /// target at the configured local x and y under the placeholder.
    /// </summary>
    void NewTarget()
    {
        ClearTarget();

        this.activeRadiuses = new List<CircleData>();
        for (int i = 0; i < radiuses.Count; i++)
        {
            CircleData radius = new CircleData();

            radius.radius = radiuses[i];
            radius.index = i;

            activeRadiuses.Add(radius);
        }

        for (int i = 0; i < activeRadiuses.Count; i++)
        {
            if(alreadyWonItems.Count > i && alreadyWonItems[i] >= 1)
            {
                activeRadiuses[i].collected = true;
            }
        }

        if(activeRadiuses != null && activeRadiuses.Count > 0)
        {
            targetReference = Instantiate(targetPrefab, targetPlaceholder);
            targetReference.Initialize(activeRadiuses);

            targetReference.transform.localPosition = new Vector3(currentLuckyShotData.targetPosX, currentLuckyShotData.targetPosY, 0);
        }
    }


    /// <summary>
    /// A non-empty wall configuration shows the wall, which moves only when wallSpeed is positive;
    /// otherwise the wall is hidden.
    /// </summary>
    void SetupWall()
    {
        if (currentLuckyShotData.wallConfiguration.Count > 0)
        {
            WallData wallData = new WallData();
            wallData.speed = currentLuckyShotData.wallSpeed;
            wallData.displacement = currentLuckyShotData.wallDisplacement;
            wallData.position = currentLuckyShotData.wallPosition;
            wallData.configuration = currentLuckyShotData.wallConfiguration;
            wallData.isMoving = currentLuckyShotData.wallSpeed > 0;
            wallData.allowDelimiters = false;

            Manager<WallManager>.Get().ShowWall(wallData);
        }
        else
        {
            Manager<WallManager>.Get().HideWall();
        }
    }

    /// <summary>
    /// Destroys the target's GameObject and clears the reference, so later null checks see it gone.
    /// </summary>
    void ClearTarget()
    {
        if(targetReference != null)
        {
            Destroy(targetReference.gameObject);
            targetReference = null;
        }
    }

    void SetupPlayer()
    {
        gameplayManagerRef.SetPlayerAtPosition(currentLuckyShotData.position);
        gameplayManagerRef.SetPlayerAtDistance(currentLuckyShotData.distance);
    }

    /// <summary>
    /// Index 0 is the centre ring and gets the "perfect" text and centre sound; any other ring
    /// picks one of two texts at random, because Range(0, 2) on ints yields 0 or 1.
    /// </summary>
    IEnumerator NoticeDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (targetReference == null)
            yield break;

        // Rings already collected get no effect or notice.
        if(lastHitIndex.Value != -1 && !activeRadiuses[lastHitIndex.Value].collected)
        {
            targetReference.TriggerEffect(lastHitPosition, lastHitIndex.Value);
            var point = targetReference.transform.position;

            var color = targetReference.GetColorForIndex(lastHitIndex.Value);
            var locleName = string.Empty;
            if(lastHitIndex.Value == 0)
            {
                locleName = LocalizationManager.Instance.GetLocaleString("lucky_shot_perfect");
                GameAudioManager.Instance.PlaySound("lucky_shot_center", false);
            }
            else
            {
                int sound = UnityEngine.Random.Range(0, 2);
                if (sound == 0)
                    locleName = LocalizationManager.Instance.GetLocaleString("ui_flyer_lucky_shot_nice");
                else
                    locleName = LocalizationManager.Instance.GetLocaleString("ui_flyer_lucky_shot_amazing");

                GameAudioManager.Instance.PlaySound("lucky_shot_target", false);
            }

            GameAudioManager.Instance.PlayExultSound(false);
            targetReference.ShowNotice(locleName, lastHitIndex.Value, lastHitPosition, mainCameraTransform);
        }
    }

    /// <summary>
    /// Re-enables trajectory blending 0.1 seconds after a target hit.
    /// </summary>
    IEnumerator StopEffectEnableDelayed(BallPhysics ballRef)
    {
        yield return new WaitForSeconds(0.1f);
        ballRef.stopEffectEnable = false;
    }

    /// <summary>
    /// Snaps the camera to the goal view, waits, lerps back over cameraTransitionDuration, then
    /// snaps exactly to the end pose, because the loop can stop short of t equal to the duration.
    /// It then waits up to 10 seconds for a pending status update and quits the challenge on
    /// timeout.
    /// </summary>
    IEnumerator CameraInitialAnimation()
    {
        CameraManager.Instance.SetState(CamStates.None);
        AppStateManager.Instance.ChangeState(State.Ingame_LuckyShot, "InitialCameraAnimation");

        mainCameraTransform.position = positionInFrontOfGoalForCamera;
        mainCameraTransform.rotation = Quaternion.Euler(rotationInFrontOfGoalForCamera);

        yield return new WaitForSeconds(entryCameraAnimationInitialWaitDuration);

        float t = 0f;
        while (t <= cameraTransitionDuration)
        {
            mainCameraTransform.position = Vector3.Lerp(positionInFrontOfGoalForCamera, cameraStartPosition, t / cameraTransitionDuration);
            mainCameraTransform.rotation = Quaternion.Euler(Vector3.Lerp(rotationInFrontOfGoalForCamera, cameraStartRotation, t / cameraTransitionDuration));

            t += Time.deltaTime;
            yield return null;
        }

        mainCameraTransform.position = cameraStartPosition;
        mainCameraTransform.rotation = Quaternion.Euler(cameraStartRotation);

        yield return new WaitForSeconds(entryCameraAnimationFinalWaitDuration);


        ghostLineRef.Show();

        float timeGuard = 10;

        while(updateRequestRequested && timeGuard > 0)
        {
            timeGuard -= Time.deltaTime;
            yield return null;
        }

        // timeGuard stays positive when the update arrived in time, so only a real timeout gets
        // here.
        if(timeGuard <= 0)
        {
            // This means something has either gone wrong with setting up stuff
            // or the connection has failed... but we'll just quit lucky shot so
            // the player can try again.
            QuitLuckyShot();
            yield break;
        }

        ShowEnterPopup();
        CameraManager.Instance.SetState(CamStates.PrepareStriker);
    }

    /// <summary>
    /// A miss, or a hit on a ring already collected, shows the "bad" feedback. After the delay the
    /// hit ring is marked collected unless the shot was free. On a win it polls ProcessResult for
    /// up to about 8 seconds, then waits without a limit until rewardCollected is set. After that
    /// it fades out, rebuilds the target on a desync, resets the shot, fades back in, waits up to
    /// 10 seconds for any status update and shows the enter popup, even if that wait timed out.
    /// </summary>
    IEnumerator CameraFinalAnimation(float delay, bool wasFreeShot)
    {
        if (lastHitIndex.Value == -1 || activeRadiuses[lastHitIndex.Value].collected)
        {
            LuckyShotIngamePageRef.StartFeedback(LocalizationManager.Instance.GetLocaleString("ui_flyer_lucky_shot_bad"), Color.black, new Color(0, 0, 0, 0), 0.4f);
            GameAudioManager.Instance.PlayGoalPostExultSoundFK();
        }
        else
        {
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(delay);

        // Mark current radius as collected
        if (!wasFreeShot && lastHitIndex.Value != -1)
        {
            activeRadiuses[lastHitIndex.Value].collected = true;
            targetReference.MarkAsCollected(lastHitIndex.Value, activeRadiuses);
            GameAudioManager.Instance.PlaySound("lucky_circle_vanishes", false);
        }

        // Only wait for response if won something
        // Otherwise don't wait since the server doesn't wait with the
        // responses... for now.
        if (hasWonPrize)
        {
            float timeGuard = 0;

            while (!ProcessResult())
            {
                if (timeGuard > 8f)
                    break;

                timeGuard += Time.deltaTime;
                yield return null;
            }

            AppStateManager.Instance.ChangeState(State.Ingame_LuckyShot, "CollectPrize");

            while (!rewardCollected)
            {
                yield return null;
            }

            LuckyShotIngamePageRef.HideCurrencyBar();

            yield return new WaitForSeconds(1f);
        }

        AppStateManager.Instance.ChangeState(State.Ingame_LuckyShot, "CameraFinalAnimation");

        yield return new WaitForSeconds(0.25f);

        // holeSize doubles as the fade duration and the wait, so the reset below happens while the
        // screen is black.
        UIFader.FadeToBlack(holeSize);

        yield return new WaitForSeconds(holeSize);

        // We must recreate the target with fresh values
        if(clientServerDesync)
        {
            NewTarget();
        }

        ghostLineRef.Show();
        gameplayManagerRef.ForcePrepareShot();

        gameplayManagerRef.GetStateData().ballPhysics.SetUnityPhysics(false);

        CameraManager.Instance.SetState(CamStates.PrepareStriker);

        if(targetReference)
        {
            // A zero-size hole at the origin clears the hole left by the previous hit.
            targetReference.SetHole(Vector3.zero, 0f);
        }

        UIFader.FadeToTransparent(0.25f);

        yield return new WaitForSeconds(0.35f);

        float timeGuardRequest = 10;

        while (updateRequestRequested && timeGuardRequest > 0)
        {
            timeGuardRequest -= Time.deltaTime;
            yield return null;
        }


        ShowEnterPopup();
    }

    #region Mono
    /// <summary>
    /// Polls for fresh status only outside a challenge, once the free-shot countdown has passed and
    /// no request is pending; RequestUpdate's flag prevents a request every frame.
    /// </summary>
    void Update()
    {
        if (hasDataFromServer && !FreeShotAvailable && !updateRequestRequested && GetRemainingTime() < 0f && !ChallengeOnGoing)
        {
            RequestUpdate();
        }
    }
    #endregion

}
