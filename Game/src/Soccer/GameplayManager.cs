using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Soccer;
using Soccer.Ball;
using Soccer.Goalkeeper;
using Soccer.Player;
using Soccer.Stage;
using Soccer.Targets;
using Soccer.Cameras;
using Soccer.Lighting;
using Soccer.Graphics;
using StateManagement;
using PlayerStats = Soccer.Player.PlayerStats;
using soccer;
using System.Reflection;

namespace Soccer
{
    [AddComponentMenu("Soccer/GameplayManager")]
	public class GameplayManager : Manager<GameplayManager>
	{
        public enum State
        {
            PrepareShot,
            Shoot,
            GoalkeeperPrepare,
            GoalkeeperPlunge,
            WaitEndTurnStriker,
            WaitEndTurnGoalkeeper,
            Wait
        }

        public enum OtherState
        {
            Disabled = -1,
            Think,
            Shoot,
            GoalkeeperThink,
            GoalkeeperPlunge,
            WaitShotData,
            WaitGoalkeeperData,
            WaitEndTurnStriker,
            WaitEndTurnGoalkeeper,
        }

		public enum GameType
		{
            Targets,
			PenaltyKicks,
			MiniGame,
            Default,
            TargetZone,
            Quick,
		}

        public enum MiniGameType
        {
            TargetShoting,
            Crossbar,
            Goalkeeper,
            BoxTakedown,
            LuckyShot,
            TargetSilhouette,
            Default,
            Accuracy
        }

        public enum GameTier
        {
            _1,
            _2,
            _3
        } 

        [Flags]
		public enum GameStartFlags
		{
			SinglePlayer = (1 << 0),
			MultiPlayer = (1 << 1),
			AgainstBot = (1 << 2),
			Practice = (1 << 3),
            StartAsGoalkeeper = (1 << 4)
		}

		public class StateData
		{
            public Transform fieldCenter;
            public Transform goalCenter;
            public GameObject mainCam;
            public CameraManager cameraManager;
            public LightingManager lightManager;

            // Ball stuff
            public GameObject[] playerBalls;
            public GameObject[] otherPlayerBalls;

            // Player stuff
            public PlayerInputs playerInputs;
            public PlayerShots playerShots;
            public BallPhysics ballPhysics;
            public BallBonus ballBonus;

            // GK stuff
            public GoalkeeperInputs goalkeeperInputs;
            public GoalkeeperBehaviour goalkeeper;

            // AI stuff
            public PlayerAI otherPlayerAI;
            public PlayerShots otherPlayerShots;
            public BallPhysics otherBallPhysics;
            public BallBonus otherBallBonus;
            public GoalkeeperAI otherGoalkeeperAI;
            public GoalkeeperBehaviour otherGoalkeeper;
            
            // global gameplay stuff
            public Transform fireRing;
            public Transform fireRingShadow;
            public Transform goalNet;
            public TargetsManager targetsManager;
            public WallManager wallManager;
            public int randomSeed;
            public System.Random universalRandom;
            public GameType gameType;
            public MiniGameType miniGameType { get; protected set; }
            public MiniGameData miniGameData;
            public WallPattern wallPattern;
            public bool useWall;
            public bool useMovingWall;
            public bool useMovingTargets;
            public bool useSpecialMove;
            public bool hasUsedSpecialMove;
            public bool aiEnabled { get; protected set; }
            public bool isPractice;
            public bool isSinglePlayer { get; protected set; }
            public bool otherPlayerActive { get { return aiEnabled || !isPractice; } }
            public SStopwatch matchTime;
            public float matchTimeOffset;
            public PlayerShots.PositioningType positioningType;

            //Goalkeeper Shoot feedback helper
            internal float inputLag = 0;
            internal float inputLagAtStart = 0;
            internal float timeMultiplier = 0;
            internal float opponentShotTimeOffset = 0;
            internal float opponentShotTimeMultiplier = 0;

            //goalkeeper helper queue
            public struct PlungeData
            {
                public int animationId;
                public int hitboxId;
                public Vector3 target;
                public float timestamp;
                public Vector2 deltaMovement;
                public float speed;
                public bool mirrored;
                public bool ballSaved;
            }

            public PlungeData[] plungeQueue = new PlungeData[4];
            public int plungeQueueSize { get; private set;}
            internal bool plungeEnded = true;
            internal bool nextPlungeIsAuto = false;
            internal bool opponentPlungeIsAuto = false;

            // swipe helpers
            internal bool swipeStarted;
            internal float swipeStartTime;
            internal float swipeEndTime;
            internal float animStartTime;
            internal int swipeMode;

            public bool otherRecivedShot;

            internal void EnqueuePlunge(int animationId, int hitboxId, Vector2 deltaMovement, float speed, bool mirrored,
                    Vector3 target, bool ballSaved, float timestamp)
            {
                animationId = Mathf.Clamp(animationId, 0, otherGoalkeeper.animations.Length - 1);
                hitboxId = Mathf.Clamp(hitboxId, 0, otherGoalkeeper.animations[animationId].hitboxes.Length - 1);

                float matchTime = Manager<GameplayManager>.Get().GetMatchTime();

                float plungeTimestamp = timestamp;
                float plungeSpeed = speed;

                if(ballSaved)
                {
                    //I'm assuming valid data and speed is in bounds
                    float deltaMatchTime = otherGoalkeeper.animations[animationId].hitboxes[hitboxId].frame / 60f / speed;
                    plungeTimestamp = ballPhysics.startShotMatchTime + otherGoalkeeper.gkPlaneBallIntersectTime - deltaMatchTime;

                    plungeTimestamp = Mathf.Min(plungeTimestamp, timestamp);

                    //if the goalkeeper would have to plunge in the past
                    if(plungeTimestamp < matchTime)
                    {
                        //try to make the plunge end in the shot start time
                        float shotTime = TimeManager.time - ballPhysics.startShotTime;
                        float newPlungeSpeed = otherGoalkeeper.animations[animationId].hitboxes[hitboxId].frame / 60f / (otherGoalkeeper.gkPlaneBallIntersectTime - (matchTime - ballPhysics.startShotMatchTime));
                        newPlungeSpeed = Mathf.Clamp(newPlungeSpeed, otherGoalkeeper.animations[animationId].minSpeed  * 0.8f, float.MaxValue );
                        if(newPlungeSpeed > otherGoalkeeper.animations[animationId].maxSpeed * 1.25f ||
                                (otherGoalkeeper.gkPlaneBallIntersectTime - shotTime) <= 0f ||
                                newPlungeSpeed == float.NaN || newPlungeSpeed == float.MaxValue)
                        {
                            //ask for a replay
                            Manager<GameplayManager>.Get().ReplayShootMatchTime = ballPhysics.startShotMatchTime + ballPhysics.lastTimeOffset;
                            Manager<GameplayManager>.Get().ReplayShoot(this);

                        }
                        else
                        {
                            plungeSpeed = newPlungeSpeed;
                        }
                    }
                }
                else
                {
                    plungeTimestamp = ballPhysics.startShotMatchTime + timestamp;
                    if(plungeTimestamp < matchTime - 0.2f && Manager<GameplayManager>.Get().playerFsm.State == State.Shoot)
                    {
                        bool goalKickTooLate = Mathf.Abs(Manager<GameplayManager>.Get().GetStateData().playerShots.lastShot.finalTarget.x) < 4.392f
                                && Mathf.Abs(Manager<GameplayManager>.Get().GetStateData().playerShots.lastShot.finalTarget.y) * 0.95f < 2.44f;

                        if(goalKickTooLate || plungeTimestamp  < matchTime - 0.3f)
                        {
                            //ask for a replay
                            Manager<GameplayManager>.Get().ReplayShootMatchTime = ballPhysics.startShotMatchTime + ballPhysics.lastTimeOffset;
                            Manager<GameplayManager>.Get().ReplayShoot(this);
                        }
                    }
                }

                if(ballSaved)
                {
                    deltaMovement = otherGoalkeeper.CalculateNewDisplacement(animationId, hitboxId);
                }

                plungeQueue[plungeQueueSize++] = new PlungeData
                {
                    animationId = animationId,
                    hitboxId = hitboxId,
                    target = target,
                    timestamp = plungeTimestamp,
                    deltaMovement = deltaMovement,
                    speed = plungeSpeed,
                    mirrored = mirrored,
                    ballSaved = ballSaved
                };

                if(Manager<GameplayManager>.Get().playerFsm.State == State.WaitEndTurnStriker ||
                        (plungeTimestamp < matchTime  && !Manager<GameplayManager>.Get().UseReplay))
                {
                    Debug.LogError("Too Late");
                    Manager<GameplayManager>.Get().otherPlayerFsm.State = OtherState.GoalkeeperPlunge;
                }
            }

            internal void DequeuePlunge(out int animationId, out int hitboxId, out Vector2 deltaMovement, out float speed, out bool mirrored,
                    out Vector3 target, out bool ballSaved)
            {
                //recalculate animation speed
                if(plungeQueue[0].ballSaved)
                {
                    var data = Manager<GameplayManager>.Get().GetStateData();
                    plungeQueue[0].speed = otherGoalkeeper.animations[plungeQueue[0].animationId].hitboxes[plungeQueue[0].hitboxId].frame / 60f / 
                                        ( data.otherGoalkeeper.gkPlaneBallIntersectTime - (data.ballPhysics.shotTime));
                }

                animationId = plungeQueue[0].animationId;
                hitboxId = plungeQueue[0].hitboxId;
                deltaMovement = plungeQueue[0].deltaMovement;
                speed = plungeQueue[0].speed;
                mirrored = plungeQueue[0].mirrored;
                target = plungeQueue[0].target;
                ballSaved = plungeQueue[0].ballSaved;

                for(int i = 1; i < plungeQueueSize; i++)
                {
                    plungeQueue[i - 1] = plungeQueue[i];
                }

                plungeQueueSize--;
            }

            internal bool ShouldDequeuePlunge(float time)
            {
                if(plungeQueueSize == 0)
                    return false;

                if(Manager<GameplayManager>.Get().UseReplay && !Manager<GameplayManager>.Get().IsReplay)
                {
                    return false;
                }

                if(time >= plungeQueue[0].timestamp)
                {
                    //check if it's a dummy plunge
                    if(plungeQueue[0].animationId == -1)
                        return false;

                    return true;
                }

                return false;
            }

            public void ResetPlungeQueue()
            {
                plungeQueueSize = 0;
            }

            //helper
            internal bool useStriker = true;

            internal StateData(GameplayManager manager)
            {
                fieldCenter = manager.fieldCenter;
                goalCenter = manager.goalCenter;

                var playerObject = GameObject.FindGameObjectWithTag("Player");
                var otherPlayerObject = GameObject.FindGameObjectWithTag("OtherPlayer");
                mainCam = GameObject.FindGameObjectWithTag("MainCamera");

                lightManager = GameObject.FindGameObjectWithTag("SunLight").GetComponent<LightingManager>();

                playerInputs = playerObject.GetComponent<PlayerInputs>();
                playerShots = playerObject.GetComponent<PlayerShots>();

                goalkeeperInputs = playerObject.GetComponent<GoalkeeperInputs>();
                goalkeeper = playerObject.GetComponent<GoalkeeperBehaviour>();

                otherPlayerAI = otherPlayerObject.GetComponent<PlayerAI>();
                otherPlayerShots = otherPlayerObject.GetComponent<PlayerShots>();

                otherGoalkeeperAI = otherPlayerObject.GetComponent<GoalkeeperAI>();
                otherGoalkeeper = otherPlayerObject.GetComponent<GoalkeeperBehaviour>();

                // Hard coded way to carry balls to use on shot dummy and red/blue ball
                // this is fragile since the first one is the one that will be actually used and the other two are dummies
                playerBalls = GameObject.FindGameObjectsWithTag("Ball");
                otherPlayerBalls = GameObject.FindGameObjectsWithTag("OtherBall");
                for (int i = 1; i < playerBalls.Length; ++i)
                {
                    playerBalls[i].gameObject.SetActive(false);
                    playerBalls[i].GetComponent<BallPhysics>().shots = playerShots;
                }
                for (int i = 1; i < otherPlayerBalls.Length; ++i)
                {
                    otherPlayerBalls[i].gameObject.SetActive(false);
                    otherPlayerBalls[i].GetComponent<BallPhysics>().shots = otherPlayerShots;
                }

                ballPhysics = playerBalls[0].GetComponent<BallPhysics>();
                ballBonus = playerBalls[0].GetComponent<BallBonus>();
                ballPhysics.shots = playerShots;

                otherBallPhysics = otherPlayerBalls[0].GetComponent<BallPhysics>();
                otherBallBonus = otherPlayerBalls[0].GetComponent<BallBonus>();
                otherBallPhysics.shots = otherPlayerShots;

                fireRing = GameObject.FindGameObjectWithTag("FireRing").transform;
                fireRingShadow = fireRing.transform.Find("ShadowPlane");
                fireRing.gameObject.SetActive(false);

                goalNet = GameObject.FindGameObjectWithTag("GoalNet").transform;

                targetsManager = manager.GetComponent<TargetsManager>();
                targetsManager.goalCenter = goalCenter;

                wallManager = manager.GetComponent<WallManager>();
                wallManager.goalCenter = goalCenter;

                cameraManager = mainCam.GetComponent<CameraManager>();
                cameraManager.Init(this);
                cameraManager.cam.enabled = false;
            }

            public void OnStartGame(GameType type, GameStartFlags flags, TierData tierData)
            {
                AssetBundleDownloadsManager.PauseAssetBundles();

                GameManager.Instance.SetupForOffgame(false, true);

                wallPattern = tierData.wallPattern;

                if (!matchTime.IsRunning)
                    matchTime.Start();

                matchTimeOffset = 0;

                playerInputs.enabled = true;
                playerInputs.RemoveAllEvents();
                goalkeeperInputs.RemoveAllEvents();

                for (int i = 0; i < playerBalls.Length; ++i)
                    playerBalls[i].gameObject.SetActive(false);

                for (int i = 0; i < otherPlayerBalls.Length; ++i)
                {
                    otherPlayerBalls[i].GetComponent<BallGraphics>().ResetMaterial();
                    otherPlayerBalls[i].gameObject.SetActive(false);
                }

                fireRing.gameObject.SetActive(false);

                ballBonus.SetThunderBonus(false, true);
                ballBonus.SetGoldBonus(false);

                otherBallBonus.SetThunderBonus(false, true);
                otherBallBonus.SetGoldBonus(false);

                gameType = type;
                
                miniGameType = tierData.miniGameType;
                miniGameData = tierData.miniGameData;
                useWall = Rate.Always == tierData.wallsRate;
                useMovingTargets = tierData.movingTargetsRate > Rate.Never;
                useSpecialMove = tierData.tricks;
                hasUsedSpecialMove = false;

                aiEnabled = 0 != (flags & GameStartFlags.AgainstBot);
                isPractice = 0 != (flags & GameStartFlags.Practice);
                isSinglePlayer = 0 != (flags & GameStartFlags.SinglePlayer);

                if (aiEnabled || isPractice || isSinglePlayer)
                {
                    randomSeed = Environment.TickCount;
                    universalRandom = new System.Random(randomSeed);
                }

                ballPhysics.gameObject.SetActive(true);
                ballPhysics.OnStartGame(this);
                playerShots.striker.gameObject.SetActive(true);
                playerShots.OnStartGame(this);

                if (!isPractice)
                {
                    otherBallPhysics.gameObject.SetActive(true);
                    otherBallPhysics.OnStartGame(this);
                    otherPlayerShots.striker.gameObject.SetActive(true);
                    otherPlayerShots.OnStartGame(this);
                }
                else
                {
                    otherBallPhysics.gameObject.SetActive(false);
                    otherPlayerShots.striker.gameObject.SetActive(false);
                }

                ballBonus.Enable();
                wallManager.wall.ResetOffset();

                switch (gameType)
                {
                    case GameType.Targets:
                        if (!isPractice)
                            otherPlayerShots.gameObject.SetActive(true);

                        otherGoalkeeper.GKGraphics.gameObject.SetActive(false);
                        goalkeeper.GKGraphics.gameObject.SetActive(false);

                        if (!isPractice && aiEnabled)
                        {
                            otherPlayerAI.gameObject.SetActive(true);
                            otherPlayerAI.InitPlayerAI(gameType);
                        }

                        targetsManager.OnStartGame(this);
                        wallManager.OnStartGame(this);
                        break;

                    case GameType.PenaltyKicks:
                        

                        targetsManager.cleanAllTarget();
                        targetsManager.OnQuitGame();

                        goalkeeper.GKGraphics.gameObject.SetActive(true);
                        otherGoalkeeper.GKGraphics.gameObject.SetActive(true);

                        goalkeeper.OnStartGame(this);
                        otherGoalkeeper.OnStartGame(this);

                        LevelManager.Instance.PlayerStriker.GetComponent<LookAtShotPos>().enabled = true;
                        LevelManager.Instance.OpponentStriker.GetComponent<LookAtShotPos>().enabled = true;

                        LevelManager.Instance.PlayerGoalkeeper.GetComponent<Goalkeeper.LookAtTarget>().enabled = true;
                        LevelManager.Instance.OpponentGoalkeeper.GetComponent<Goalkeeper.LookAtTarget>().enabled = true;

                        if (!isPractice)
                        {
                            otherGoalkeeper.gameObject.SetActive(true);
                        }

                        if (aiEnabled)
                        {
                            otherPlayerAI.gameObject.SetActive(true);
                            otherPlayerAI.InitPlayerAI(gameType);
                            otherGoalkeeperAI.InitGoalkeeperAI();
                        }

                        goalkeeperInputs.DisableInputs();

                        wallManager.HideWall();

                        break;

                    case GameType.MiniGame:
                        matchTime.Stop();
                        playerInputs.DisableInputs();

                        if(miniGameType != MiniGameType.LuckyShot)
                            UIRoot.Instance.IngamePage.ShowTimeCountdown();

                        useMovingTargets = miniGameData.useMovingTargets;

                        useWall = miniGameData.useWall;
                        useMovingWall = miniGameData.wallConfig.moving;

                        GameManager.WaveModeEnabled = miniGameData.useWaves;

                        if (miniGameType == MiniGameType.TargetShoting)
                        {
                            UIRoot.Instance.IngamePage.SetupUiForTargetShootingMiniGame(this);
                            otherGoalkeeper.GKGraphics.gameObject.SetActive(false);
                            goalkeeper.GKGraphics.gameObject.SetActive(false);
                            otherBallPhysics.gameObject.SetActive(false);
                            otherPlayerShots.gameObject.SetActive(false);
                            otherPlayerShots.striker.gameObject.SetActive(false);
                            otherPlayerAI.gameObject.SetActive(false);

                            targetsManager.OnStartGame(this);
                            wallManager.OnStartGame(this);
                            playerShots.PrepareNewShot(this);

                            if (miniGameData.useFireRing)
                            {
                                ballBonus.Disable();

                                fireRing.gameObject.SetActive(true);
                                fireRing.transform.position = playerShots.startPosition;
                                fireRing.transform.LookAt(targetsManager.GetActiveTargets()[0].transform.position);
                                fireRing.transform.position += fireRing.transform.forward * UnityEngine.Random.Range(3f, 4f);
                                fireRing.transform.position += fireRing.transform.right * UnityEngine.Random.Range(-0.7f, 0.7f);
                                fireRing.transform.position += fireRing.transform.up * UnityEngine.Random.Range(0.4f, 0.8f);
                                fireRing.transform.eulerAngles = new Vector3(0, 360.0f - (180.0f - fireRing.transform.eulerAngles.y), 0);
                                fireRing.transform.position = new Vector3(fireRing.transform.position.x, Mathf.Clamp(fireRing.transform.position.y, 0.9f, 5f), fireRing.transform.position.z);
                                fireRingShadow.position = new Vector3(fireRingShadow.position.x, 0.05f, fireRingShadow.position.z);
                            }

                            if (miniGameData.useWind)
                            {
                                Manager<GameplayManager>.Get().windForce = UnityEngine.Random.Range(miniGameData.windConfig.accelerationMin, miniGameData.windConfig.accelerationMax);
                                Manager<GameplayManager>.Get().windAngle = Soccer.GetRandomWindDirection();
                                ballPhysics.windDir = Quaternion.Euler(0f, 0f, -Manager<GameplayManager>.Get().windAngle) * Vector3.right;
                                ballPhysics.windAcceleration = Manager<GameplayManager>.Get().windForce;
                                UIRoot.Instance.IngamePage.UpdateWindUi(ballPhysics.windAcceleration, Manager<GameplayManager>.Get().windAngle, false);
                            }
                        }
                        else if (miniGameType == MiniGameType.Goalkeeper)
                        {
                            otherBallPhysics.gameObject.SetActive(true);
                            otherBallPhysics.OnStartGame(this);
                            otherPlayerShots.striker.gameObject.SetActive(true);
                            otherPlayerShots.OnStartGame(this);
                            otherPlayerAI.gameObject.SetActive(true);
                            otherPlayerAI.skillLevel = GameManager.Instance.CurrentCareerStageData.AiSkillLevel;

                            LevelManager.Instance.PlayerStriker.GetComponent<LookAtShotPos>().enabled = true;
                            LevelManager.Instance.OpponentStriker.GetComponent<LookAtShotPos>().enabled = true;

                            LevelManager.Instance.PlayerGoalkeeper.GetComponent<Goalkeeper.LookAtTarget>().enabled = true;
                            LevelManager.Instance.OpponentGoalkeeper.GetComponent<Goalkeeper.LookAtTarget>().enabled = true;

                            otherPlayerAI.InitPlayerAI(gameType);

                            goalkeeper.OnStartGame(this);

                            int botId = FakeServer.GetRandomBotLevel(true, 1);

                            // Generate fake oponnent to use red blue ball 
                            soccer.player_customization fakeOponnentPlayerCustomization = new player_customization();
                            fakeOponnentPlayerCustomization.equipped_items.Clear();
                            customization_info fakeSlot = new customization_info();
                            fakeSlot.slot_id = 1;
                            if (miniGameData.redBlueConfig.useRedBlue)
                            {
                                fakeSlot.equipped_items = "5000";
                            }
                            else
                            {
                                CustomizationBotConfiguration botConfiguration = Manager<CharacterCustomizationManager>.Get().FindBotConfiguration(CharacterFilterFlag.All, botId);
                                fakeSlot.equipped_items = Manager<BallsManager>.Get().ChooseBallForBot(
                                        botId, botConfiguration, Manager<GameplayManager>.Get().GetStateData().otherPlayerAI.skillLevel).ToString();
                            }
                            fakeOponnentPlayerCustomization.equipped_items.Add(fakeSlot);
                            for (int i = 2; i < 4; ++i)
                            {
                                customization_info fakeBodySlot = new customization_info();
                                fakeBodySlot.slot_id = i;
                                fakeBodySlot.equipped_items = Manager<CharacterCustomizationManager>.Get()
                                        .GenerateRandomEquipmentSetCSV((i == 2 ? CharacterFilterFlag.Male : CharacterFilterFlag.Female), botId, false);
                                fakeOponnentPlayerCustomization.equipped_items.Add(fakeBodySlot);
                            }

                            Manager<PlayerCustomizationDataHolder>.Get()
                                    .ReadOpponentDataFromServer(fakeOponnentPlayerCustomization, null);

                            UIRoot.Instance.IngamePage.SetupUiForRedBlueMiniGame(this);
                            ballBonus.Disable();
                            otherPlayerBalls[1].GetComponent<BallBonus>().Disable();
                            otherPlayerBalls[1].GetComponent<BallPhysics>().OnStartGame(this);

                            otherBallPhysics.OnStartGame(this);

                            aiEnabled = true;
                            goalkeeperInputs.DisableInputs();

                            if (miniGameData.useWall)
                            {
                                wallManager.OnStartGame(this);
                                wallManager.ShowWall();
                            }
                            else
                            {
                                wallManager.HideWall();
                            }

                        }
                        else if (miniGameType == MiniGameType.Crossbar)
                        {
                            UIRoot.Instance.IngamePage.SetupUiForTargetShootingMiniGame(this);
                            otherGoalkeeper.GKGraphics.gameObject.SetActive(false);
                            goalkeeper.GKGraphics.gameObject.SetActive(false);
                            otherBallPhysics.gameObject.SetActive(false);
                            otherPlayerShots.gameObject.SetActive(false);
                            otherPlayerShots.striker.gameObject.SetActive(false);
                            otherPlayerAI.gameObject.SetActive(false);

                            playerShots.PrepareNewShot(this);
                        }
                        else if (miniGameType == MiniGameType.BoxTakedown)
                        {
                            UIRoot.Instance.IngamePage.SetupUiForTargetShootingMiniGame(this);
                            if (miniGameData.useWind)
                            {
                                Manager<GameplayManager>.Get().windForce = UnityEngine.Random.Range(miniGameData.windConfig.accelerationMin, miniGameData.windConfig.accelerationMax);
                                Manager<GameplayManager>.Get().windAngle = Soccer.GetRandomWindDirection(Soccer.WindDirectionCriteria.NoUpwards);
                                ballPhysics.windDir = Quaternion.Euler(0f, 0f, -Manager<GameplayManager>.Get().windAngle) * Vector3.right;
                                ballPhysics.windAcceleration = Manager<GameplayManager>.Get().windForce;
                                UIRoot.Instance.IngamePage.UpdateWindUi(ballPhysics.windAcceleration, Manager<GameplayManager>.Get().windAngle, false);
                            }

                            otherGoalkeeper.GKGraphics.gameObject.SetActive(false);
                            goalkeeper.GKGraphics.gameObject.SetActive(false);
                            otherBallPhysics.gameObject.SetActive(false);
                            otherPlayerShots.gameObject.SetActive(false);
                            otherPlayerShots.striker.gameObject.SetActive(false);
                            otherPlayerAI.gameObject.SetActive(false);

                            playerShots.PrepareNewShot(this);
                        }
                        else if (miniGameType == MiniGameType.LuckyShot)
                        {
                            otherGoalkeeper.GKGraphics.gameObject.SetActive(false);
                            goalkeeper.GKGraphics.gameObject.SetActive(false);
                            otherBallPhysics.gameObject.SetActive(false);
                            otherPlayerShots.gameObject.SetActive(false);
                            otherPlayerShots.striker.gameObject.SetActive(false);
                            otherPlayerAI.gameObject.SetActive(false);

                            playerShots.PrepareNewShot(this);
                        }

                        break;
                }


                playerShots.striker.position = Vector3.zero;
                otherPlayerShots.striker.position = Vector3.zero;

                ballPhysics.transform.position = Vector3.zero;
                otherBallPhysics.transform.position = Vector3.zero;

                if (!isPractice)
                {
                    SoccerAnalyticsEvents.Instance.OnGameStart(type, flags, tierData);
                }
            }

            internal void StartGameTimer(double startUnixTime, float delay)
            {
                matchTime.Reset();
                matchTime.Start(startUnixTime + delay * 1000);
            }

            public void OnQuitGame()
            {
                matchTime.Reset();

                ballPhysics.GetComponent<BallSounds>().StopThunderLoop();
                otherBallPhysics.GetComponent<BallSounds>().StopThunderLoop();

                otherBallPhysics.gameObject.SetActive(false);

                plungeQueueSize = 0;

                targetsManager.OnQuitGame();

                cameraManager.SetState(CamStates.None);
                playerInputs.DisableInputs();
                goalkeeperInputs.DisableInputs();
            }

            public void DisablePlayerModels()
            {
                playerShots.striker.gameObject.SetActive(false);
                otherPlayerShots.striker.gameObject.SetActive(false);
                goalkeeper.GKGraphics.gameObject.SetActive(false);
                otherGoalkeeper.GKGraphics.gameObject.SetActive(false);
            }

            public Transform GetActiveBall()
            {
                if (ballPhysics.gameObject.activeInHierarchy)
                    return ballPhysics.transform;

                Debug.Assert(otherBallPhysics.gameObject.activeInHierarchy);

                return otherBallPhysics.transform;
            }
		}

        //preJIT
        Coroutine preJitCoroutine = null;
        protected bool preJited = false;

        float lastMillisecs = 0;
        int frame = -1;
        float lastOffset = -1f;

        global::soccer.shot_taken cachedShootTaken;

        float fireRingMaxDisplacement = 1.5f;
        float fireRingMaxSpeed = 0.5f;
        int fireRingDirection = 1;

        // Toogle variables to be used on the pending match
        bool toTheBitterEndOngoing = false;
        public bool ToTheBitterEndOngoing
        {
            get
            {
                return toTheBitterEndOngoing;
            }
        }

        private DALTETEC.Core.FSMObject<StateData, State> playerFsm = new DALTETEC.Core.FSMObject<StateData, State> ();
        private StateData stateData;
        private DALTETEC.Core.FSMObject<StateData, OtherState> otherPlayerFsm = new DALTETEC.Core.FSMObject<StateData, OtherState> ();

        public bool gameStarted = false;
        public bool minigameEnded = false;

		private float lastDummyBallShotTime = 0.0f;

        private Vector3 fireRingNextPos;

        private bool freeKicksNoticeSent = false;

        public MeshRendererDeactivator meshRendererDeactivator;

        private Coroutine moveOpponent;

        public Transform fieldCenter;
        public Transform goalCenter;

        public UnityEngine.UI.Button changeDistance;
        public UnityEngine.UI.Button changePosition;

        public Material[] goalKeeperModeMats;
        public Material[] shooterModeMats;
        public Transform goal;
        public GameObject net;

        [HideInInspector]
        public int lastMinigameResult;

        [HideInInspector]
        public int windAngle;
        [HideInInspector]
        public float windForce;

        [HideInInspector]
        public string nextGameWeather;

        [HideInInspector]
        public int opponentAppVersion = 0;

        public GameObject[] disableObjectsInGame;

        // replay helpers
        public float ReplayShootMatchTime;
        public float ReplayShootTime;
        public bool UseReplay;
        public bool IsReplay;

        #region original gameplay variables
        private float delay;

        private float startThinkTime;    
        private bool startedThinking;
        #endregion

        #region player states

        private void OnPrepareShotEnter(StateData data, float time)
        {
            if (!IsReplay)
                UIRoot.Instance.IngamePage.SetFeintToggleOnChangeTurn(true);

            data.swipeStarted = false;
            data.playerShots.PrepareNewShot(data);

            if (!Manager<LuckyShotManager>.Get().ChallengeOnGoing)
            {
                if (!IsReplay)
                    data.cameraManager.SetState(CamStates.PrepareStriker);
                else
                    data.cameraManager.SetState(CamStates.PrepareStrikerReplay);
            }

            if (data.gameType == GameType.MiniGame && data.miniGameType == MiniGameType.BoxTakedown && Manager<BoxTakedownChallengeManager>.Get().ChallengeOngoing())
            {
                Manager<BoxTakedownChallengeManager>.Get().CheckSpawnCondition();
            }

            data.goalkeeperInputs.ResetInputs();
            data.goalkeeperInputs.DisableInputs();

            if (data.gameType == GameType.PenaltyKicks)
            {
                data.ballPhysics.gameObject.SetActive(true);
                data.playerShots.striker.gameObject.SetActive(true);
                data.otherBallPhysics.gameObject.SetActive(false);
                data.otherPlayerShots.striker.gameObject.SetActive(false);

                if (!IsReplay)
                {
                    data.matchTimeOffset = 0f;
                    data.wallManager.wall.ResetOffset();
                }
            }

            data.ballPhysics.goalPlane = data.playerShots.goalPlane;
            data.ballPhysics.goalArea = data.playerShots.goalArea;
            data.ballPhysics.SetPosition(data.playerShots.startPosition + Vector3.up * 0.126f);
            data.ballBonus.ResetBonusParticles();

            ChangeGoalMaterials(shooterModeMats);

            if (data.gameType == GameType.PenaltyKicks || data.useStriker)
                data.playerShots.PlaceStriker(true, data, true);

            if (data.gameType == GameType.PenaltyKicks)
                data.otherGoalkeeper.PrepareNewShot(data, IsReplay);

            if (null == ServerConnection.Instance || (!ServerConnection.Instance.isTimeOut && !Manager<LuckyShotManager>.Get().ChallengeOnGoing))
            {
                data.playerInputs.EnableInputs();
            }

            stateData.lightManager.SetState(LightStates.Striker);

            if (data.gameType == GameType.MiniGame && data.ballPhysics.hasHitTarget && data.miniGameData.useFireRing)
            {
                stateData.fireRing.transform.position = stateData.playerShots.startPosition;
                stateData.fireRing.transform.LookAt(stateData.targetsManager.GetActiveTargets()[0].transform.position);
                stateData.fireRing.transform.position += stateData.fireRing.transform.forward * UnityEngine.Random.Range(3f, 4f);
                stateData.fireRing.transform.position += stateData.fireRing.transform.right * UnityEngine.Random.Range(-0.7f, 0.7f);
                stateData.fireRing.transform.position += stateData.fireRing.transform.up * UnityEngine.Random.Range(0.4f, 0.8f);
                stateData.fireRing.transform.eulerAngles = new Vector3(0, 360.0f - (180.0f - stateData.fireRing.transform.eulerAngles.y), 0);
                stateData.fireRing.transform.position = new Vector3(stateData.fireRing.transform.position.x, Mathf.Clamp(stateData.fireRing.transform.position.y, 0.9f, 5f), stateData.fireRing.transform.position.z);
                stateData.fireRingShadow.position = new Vector3(stateData.fireRingShadow.position.x, 0.05f, stateData.fireRingShadow.position.z);

                fireRingMaxDisplacement = UnityEngine.Random.Range(stateData.miniGameData.fireRingConfig.displacementMin, stateData.miniGameData.fireRingConfig.displacementMax);
                fireRingMaxSpeed = UnityEngine.Random.Range(stateData.miniGameData.fireRingConfig.speedMin, stateData.miniGameData.fireRingConfig.speedMax);
                fireRingNextPos = Vector3.zero;
            }

            if (meshRendererDeactivator == null)
            {
                GameObject deactivatorObject = GameObject.Find("MeshRendererDeactivator");
                if (deactivatorObject != null)
                    meshRendererDeactivator = deactivatorObject.GetComponent<MeshRendererDeactivator>();
            }

            if (meshRendererDeactivator != null)
            {
                meshRendererDeactivator.ActivateSet(0);
                meshRendererDeactivator.DeactivateSet(1);
            }

            ToggleTouchSpeed(false, true);
            ToggleTouchSpeed(false, false);

            if (Manager<LuckyShotManager>.Get().ChallengeOnGoing && Manager<LuckyShotManager>.Get().LuckyShotIngamePageRef != null)
            {
                Manager<LuckyShotManager>.Get().LuckyShotIngamePageRef.SetTouchSpeed(stateData.playerShots, false);
            }
        }

        private void OnPrepareShotExec(StateData data, float time)
        {
        }

        private void OnPrepareShotExit(StateData data, float time)
        {
            data.playerInputs.DisableInputs();
        }

        private void OnShootEnter(StateData data, float time)
        {
            if (IsReplay)
            {
                if (data.isPractice || data.aiEnabled || data.gameType == GameType.PenaltyKicks)
                {
                    data.inputLag = data.inputLagAtStart = 0f;
                    data.timeMultiplier = 1f;
                }

                data.cameraManager.SetState(CamStates.StrikerBallReplayFollow);
                return;
            }

            data.otherRecivedShot = false;
            data.playerShots.ComputeShotData(data, null);

            IsReplay = false;
            UseReplay = false;

            if (Manager<LuckyShotManager>.Get().ChallengeOnGoing)
                data.cameraManager.SetState(CamStates.StrikerBallLuckyShotFollow);
            else
                data.cameraManager.SetState(CamStates.StrikerBallFollow);

            if (data.isPractice || data.aiEnabled || data.gameType == GameType.PenaltyKicks)
            {
                freeKicksNoticeSent = false;

                bool againstOnlineGoalkeeper = data.gameType == GameType.PenaltyKicks && !data.aiEnabled;
                if (againstOnlineGoalkeeper)
                    data.inputLag = data.inputLagAtStart = GetGoalkeeperModeLagInput();
                else if (data.gameType == GameType.PenaltyKicks)
                    data.inputLag = data.inputLagAtStart = data.otherGoalkeeperAI.GetFakeInputLag();
                else
                    data.inputLag = data.inputLagAtStart = 0f;

                data.timeMultiplier = 1f;
            }
            else if (data.gameType == GameType.MiniGame)
            {
                data.inputLag = 0f;
                data.timeMultiplier = 1f;
            }
            else
            {
                float flyingTime = data.playerShots.lastShot.flyingTime;
                float rtt = ServerConnection.Instance.GetRTT() * 0.001f;
                data.inputLag = data.inputLagAtStart = rtt;
                data.timeMultiplier = flyingTime / (flyingTime + rtt * 0.16f * flyingTime);
            }

            int animId = data.playerShots.animId;

            if (Manager<LuckyShotManager>.Get().ChallengeOnGoing)
            {
                data.ballPhysics.PrepareShot(Manager<LuckyShotManager>.Get().ShotWithOffset, data.timeMultiplier, data.playerShots.GetShotDurationFK());
                Manager<LuckyShotManager>.Get().SetInitialVelocityWithOffset(data.ballPhysics.velocity);
                data.ballPhysics.PrepareShot(Manager<LuckyShotManager>.Get().ShotWithForce, data.timeMultiplier, data.playerShots.GetShotDurationFK());
                Manager<LuckyShotManager>.Get().SetInitialVelocityWithoutOffset(data.ballPhysics.velocity);
            }

            data.ballPhysics.PrepareShot(data.playerShots.lastShot, data.timeMultiplier, data.playerShots.GetShotDurationFK());

            if (data.gameType == GameType.PenaltyKicks)
            {
                data.playerShots.lastShot.willHitWall = data.playerShots.CheckFutureWallCollsion(data, data.ballPhysics, data.playerShots.lastShot.start, data.playerShots.GetShotDurationFK()) ? 1 : -1;
            }
            else
            {
                data.playerShots.lastShot.willHitWall = 0;
            }

            if (animId > 1)
                data.hasUsedSpecialMove = true;

            if (ServerConnection.Instance != null)
            {
                stateData.matchTimeOffset = 0f;
                ServerConnection.Instance.SendShotTaken(data.playerShots.lastShot, GetMatchTime(), data.inputLag, data.timeMultiplier, animId);
                stateData.ResetPlungeQueue();
            }

            delay = 0f;
        }

        private void OnShootExec(StateData data, float time)
        {
            if (data.inputLag >= 0f)
            {
                data.inputLag -= TimeManager.deltaTime;

                if (data.inputLag < 0f)
                {
                    delay = 0f;
                    float swipeDelay = 0.467f - (data.swipeEndTime - data.animStartTime);

                    if (data.gameType == GameType.PenaltyKicks || data.gameType == GameType.Targets || data.gameType == GameType.MiniGame)
                    {
                        if (null == ServerConnection.Instance || data.aiEnabled || data.gameType == GameType.Targets)
                        {
                            if (data.swipeMode == 1)
                            {
                                delay = data.playerShots.GetAnimDelay(data);
                                delay += swipeDelay;
                                delay = Mathf.Max(delay, 0f);
                            }
                            else
                            {
                                delay = data.playerShots.PlayShot(data);
                            }
                        }
                        else
                        {
                            delay = data.playerShots.PlayShot(data, 0f);
                        }

                        if (IsReplay)
                        {
                            data.matchTimeOffset -= GetMatchTime() - ReplayShootMatchTime;
                            data.matchTimeOffset -= GetMatchTime() - ReplayShootMatchTime;
                        }

                        data.ballPhysics.Shot(data.playerShots.lastShot, data.timeMultiplier, -delay, true, IsReplay, !IsReplay);
                    }

                    if (data.gameType == GameType.PenaltyKicks)
                    {
                        data.otherGoalkeeper.OnShot(data, data.playerShots.lastShot, data.ballPhysics, delay);

                        if (data.aiEnabled && !IsReplay)
                            data.otherGoalkeeperAI.PreparePlunge(data);
                    }

                    data.animStartTime = 0f;
                    data.swipeStartTime = 0f;
                    data.swipeEndTime = 0f;
                }
            }

            if (data.inputLag < 0f)
            {
                if (data.aiEnabled && data.gameType == GameType.PenaltyKicks && data.otherGoalkeeperAI.replaysToShow > data.otherGoalkeeperAI.replayShowCount
                        && (!UseReplay || IsReplay))
                {
                    if (otherPlayerFsm.State != OtherState.GoalkeeperPlunge && data.ballPhysics.normalizedShotTime > 0.5f)
                    {
                        ReplayShootMatchTime = data.ballPhysics.startShotMatchTime + data.ballPhysics.lastTimeOffset;
                        ReplayShoot(data);
                    }
                }

                if (!data.otherRecivedShot && !data.aiEnabled && data.gameType == GameType.PenaltyKicks && (!UseReplay || IsReplay))
                {
                    if (data.ballPhysics.willHitWall != 1)
                    {
                        bool shotOnTarget = Mathf.Abs(data.playerShots.lastShot.finalTarget.x) < 4.392f && Mathf.Abs(data.playerShots.lastShot.finalTarget.y) * 0.95f < 2.44f;
                        float timeToGoal = data.otherGoalkeeper.gkPlaneBallIntersectTime - (TimeManager.time - data.ballPhysics.startShotTime);

                        if (otherPlayerFsm.State != OtherState.GoalkeeperPlunge && shotOnTarget && timeToGoal < 0.08f)
                        {
                            ReplayShootMatchTime = data.ballPhysics.startShotMatchTime + data.ballPhysics.lastTimeOffset;
                            Manager<GameplayManager>.Get().ReplayShoot(data);
                        }
                    }
                }

                if (!UseReplay || (UseReplay && IsReplay))
                {
                    if (data.gameType == GameType.PenaltyKicks || (data.gameType == GameType.MiniGame && data.miniGameType == MiniGameType.Goalkeeper))
                    {
                        if (!freeKicksNoticeSent)
                        {
                            if (data.gameType == GameType.MiniGame && data.miniGameType == MiniGameType.Goalkeeper)
                                UIRoot.Instance.IngamePage.UpdateShotCountGfx(-1);

                            if (data.ballPhysics.gkCollided)
                            {
                                SoccerAnalyticsEvents.Instance.OnMatchShotSaved(false, data.playerShots.lastShot.strength);
                                UIRoot.Instance.IngamePage.ShowGeneralNotice("ingame_saved", UIIngamePage.GeneralNoticeTypes.Negative, 1f);
                                UIRoot.Instance.IngamePage.OnPenaltyShotMiss(true);
                                freeKicksNoticeSent = true;
                                HandleAfterShotCrowd(data);
                                GameAudioManager.Instance.PlayGoalPostExultSoundFK();
                            }
                            else if (data.ballPhysics.wallCollided)
                            {
                                UIRoot.Instance.IngamePage.ShowGeneralNotice("ingame_wall", UIIngamePage.GeneralNoticeTypes.Negative, 1f);
                                UIRoot.Instance.IngamePage.OnPenaltyShotMiss(true);
                                freeKicksNoticeSent = true;
                                HandleAfterShotCrowd(data);
                            }
                            else if (Mathf.Abs(data.ballPhysics.transform.position.z - data.goalCenter.transform.position.z) > 0.1638f && data.ballPhysics.normalizedShotTime > 1.15)
                            {
                                if (data.ballPhysics.isGoal)
                                {
                                    SoccerAnalyticsEvents.Instance.OnKicksGoal(true, data.playerShots.lastShot.strength);
                                    UIRoot.Instance.IngamePage.ShowGoalNotice(false);
                                    GameAudioManager.Instance.PlaySound("menu_career_crowd", 1f);

                                    if (data.playerShots.lastShot.strength > 0.88f)
                                        GameAudioManager.Instance.PlaySound("goal_sound", 0.25f);

                                    UIRoot.Instance.IngamePage.OnPenaltyShotGoal(true);
                                    freeKicksNoticeSent = true;
                                    HandleAfterShotCrowd(data);
                                }
                                else
                                {
                                    UIRoot.Instance.IngamePage.ShowGeneralNotice("ingame_out", UIIngamePage.GeneralNoticeTypes.Negative, 1f);
                                    UIRoot.Instance.IngamePage.OnPenaltyShotMiss(true);
                                    freeKicksNoticeSent = true;
                                    HandleAfterShotCrowd(data);

                                    bool nearPost = Mathf.Abs(data.playerShots.lastShot.finalTarget.x) > 3.7f && Mathf.Abs(data.playerShots.lastShot.finalTarget.x) < 4.5f;
                                    bool nearCrossbar = data.playerShots.lastShot.finalTarget.y > 2.3 && data.playerShots.lastShot.finalTarget.y < 2.7f;
                                    if (nearCrossbar || nearPost)
                                        GameAudioManager.Instance.PlayGoalPostUuuhSoundFK();

                                    SoccerAnalyticsEvents.Instance.OnKicksMiss(true, data.playerShots.lastShot);
                                }
                            }
                        }
                    }
                }

                if (!data.ballPhysics.physicsEnabled)
                {
                    switch (data.gameType)
                    {
                        case GameType.Targets:
                            if (data.ballPhysics.hasHitTarget || data.useWall)
                            {
                                bool needToMove = Manager<GameplayManager>.Get().GetStateData().playerShots.NeedToMove > 0;
                                data.playerShots.MoveToNextPosition(data, true);

                                if (data.useWall && !data.otherBallPhysics.physicsEnabled && needToMove)
                                {
                                    stateData.otherBallPhysics.UndoShot();
                                    data.otherPlayerShots.MoveToNextPosition(data, true);
                                    otherPlayerFsm.State = data.aiEnabled ? OtherState.Think : OtherState.WaitShotData;
                                }
                            }

                            playerFsm.State = State.PrepareShot;
                            Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_ShootingRace, "PrepareShot");
                            data.ballBonus.UpdateParams();
                            break;

                        case GameType.PenaltyKicks:
                            if (data.plungeEnded)
                            {
                                if (data.isPractice)
                                {
                                    SwitchToGoalkeeper(false);
                                    SatisfyCheatMode();
                                }
                                else
                                {
                                    Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Goalkeeper, "WaitEndTurnStriker");
                                    playerFsm.State = State.WaitEndTurnStriker;
                                    otherPlayerFsm.State = OtherState.WaitEndTurnGoalkeeper;
                                }
                            }
                            break;

                        case GameType.MiniGame:
                            if (data.ballPhysics.hasHitTarget)
                                data.playerShots.MoveToNextPosition(data, true);

                            data.ballBonus.UpdateParams();

                            if (Manager<LuckyShotManager>.Get().ChallengeOnGoing)
                            {
                                data.ballPhysics.SetUnityPhysics(true);
                                playerFsm.State = State.Wait;
                            }
                            else
                            {
                                playerFsm.State = State.PrepareShot;
                                Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_Minigame_Striker, "PrepareShot");
                            }
                            break;
                    }
                }
            }
        }

        private void OnShootExit(StateData data, float time)
        {
            data.ballPhysics.UndoShot();
        }

        private void OnGoalkeeperPrepareEnter(StateData data, float time)
        {
            data.plungeEnded = true;

            data.otherGoalkeeper.GKGraphics.gameObject.SetActive(false);
            data.goalkeeper.GKGraphics.gameObject.SetActive(true);
            data.goalkeeper.PrepareNewShot(data, false);

            stateData.cameraManager.SetState(CamStates.PrepareGoalkeeper);
            ChangeGoalMaterials(goalKeeperModeMats);

            data.playerInputs.ResetInputs();
            data.playerInputs.DisableInputs();

            stateData.lightManager.SetState(LightStates.Goalkeeper);

            if (UIRoot.Instance != null)
            {
                UIRoot.Instance.IngamePage.PlayerSwipeSpeedGo.gameObject.SetActive(false);
                UIRoot.Instance.IngamePage.swipeSpeedOpp.gameObject.SetActive(false);
            }

            UIRoot.Instance.IngamePage.SetFeintToggleOnChangeTurn(false);

            if (meshRendererDeactivator == null)
            {
                GameObject deactivatorObject = GameObject.Find("MeshRendererDeactivator");
                if (deactivatorObject != null)
                    meshRendererDeactivator = deactivatorObject.GetComponent<MeshRendererDeactivator>();
            }

            if (meshRendererDeactivator != null)
            {
                meshRendererDeactivator.ActivateSet(1);
                meshRendererDeactivator.DeactivateSet(0);
            }

            ToggleTouchSpeed(false, true);
            ToggleTouchSpeed(false, false);
        }

        private void OnGoalkeeperPrepareExec(StateData data, float time)
        {
            if (data.goalkeeper.CheckAutoPlunge(this, data))
            {
                data.nextPlungeIsAuto = true;
                playerFsm.State = State.GoalkeeperPlunge;
                Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Goalkeeper, "GoalkeeperPlunge");
            }

            if (data.otherBallPhysics.physicsEnabled &&
                    TimeManager.time - data.otherBallPhysics.startShotTime > data.goalkeeper.gkPlaneBallIntersectTime - 0.16f &&
                    !data.goalkeeper.hasSendedPlunge)
            {
                data.goalkeeper.sendNullPlunge(this, data);
            }
        }

        private void OnGoalkeeperPrepareExit(StateData data, float time)
        {
        }

        private void OnGoalkeeperPlungeEnter(StateData data, float time)
        {
            data.plungeEnded = false;
            data.goalkeeperInputs.DisableInputs();

            if (!data.nextPlungeIsAuto)
                data.goalkeeper.Plunge(data);

            data.nextPlungeIsAuto = false;
        }

        private void OnGoalkeeperPlungeFixedExec(StateData data, float time)
        {
            if (!data.plungeEnded && data.goalkeeper.CheckPlunge(data.otherBallPhysics))
                data.plungeEnded = true;
        }

        private void OnGoalkeeperPlungeExit(StateData data, float time)
        {
        }

        #endregion

        #region other player states

        private void OnOtherPlayerThinkEnter(StateData data, float time)
        {
            data.otherPlayerShots.PrepareNewShot(data);

            if (data.gameType == GameType.PenaltyKicks || (data.gameType == GameType.MiniGame && data.miniGameType == MiniGameType.Goalkeeper))
            {
                data.ballPhysics.gameObject.SetActive(false);
                data.playerShots.striker.gameObject.SetActive(false);
                data.otherBallPhysics.gameObject.SetActive(true);
                data.otherPlayerShots.striker.gameObject.SetActive(true);
                data.otherPlayerShots.PlaceStriker(false, data, true);
            }
            else
            {
                data.otherBallPhysics.gameObject.SetActive(false);
            }

            data.otherBallPhysics.goalPlane = data.otherPlayerShots.goalPlane;
            data.otherBallPhysics.goalArea = data.otherPlayerShots.goalArea;
            data.otherBallPhysics.SetPosition(data.otherPlayerShots.startPosition + Vector3.up * 0.126f);
            data.otherBallBonus.ResetBonusParticles();

            if (stateData.gameType == GameType.PenaltyKicks)
                data.otherBallPhysics.transform.localScale = Vector3.one * 1.2f;
            else
                data.otherBallPhysics.transform.localScale = Vector3.one * 1.1f;

            startThinkTime = time;
            startedThinking = false;

            if (data.gameType == GameType.MiniGame && data.miniGameType == MiniGameType.Goalkeeper)
            {
                if (data.miniGameData.redBlueConfig.useRedBlue)
                {
                    data.otherPlayerBalls[1].GetComponent<BallPhysics>().UndoShot();
                    StartCoroutine(data.otherPlayerShots.ShowRedBlueIndicator(0.4f));
                    data.otherPlayerBalls[1].transform.position = data.otherPlayerShots.startPosition + Vector3.up * 0.126f;
                    data.otherPlayerBalls[1].GetComponent<BallGraphics>().ResetMaterial();
                    data.otherPlayerBalls[0].GetComponent<BallGraphics>().ResetMaterial();
                    data.otherPlayerBalls[0].transform.localScale = Vector3.one * 1.15f;
                    data.otherPlayerBalls[0].gameObject.SetActive(false);
                    data.otherPlayerBalls[1].gameObject.SetActive(false);
                    data.otherBallPhysics.gameObject.SetActive(true);
                }

                data.goalkeeperInputs.DisableInputs();
            }

            data.otherPlayerAI.OnBeginThink(data);
        }

        private void OnOtherPlayerThinkExec(StateData data, float time)
        {
            if ((UIRoot.Instance != null && UIRoot.Instance.IngamePage.IsCountdownActive()) || !stateData.matchTime.IsRunning)
                return;

            if (ServerConnection.Instance != null && !ServerConnection.Instance.CanAiShotForExtraTime && data.gameType == GameType.Targets)
                return;

            if (stateData.gameType == GameType.Targets && time - startThinkTime > 0.05f && !startedThinking)
            {
                startedThinking = true;

                Animator strikerAnimator = data.otherPlayerShots.striker.GetComponent<Animator>();
                if (strikerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle") || strikerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle_Reversed"))
                    return;

                if (((data.gameType != GameType.Targets || !Soccer.IsVisibleFrom(data.otherPlayerShots.striker.GetComponentInChildren<Renderer>(), data.cameraManager.cam)) && data.useStriker) ||
                        (data.useWall && data.otherPlayerShots.startPosition != data.otherPlayerShots.prevStartPosition))
                {
                    data.otherPlayerShots.PlaceStriker(false, data, true);
                    data.otherBallPhysics.gameObject.SetActive(true);
                }
                else
                {
                    bool reversed = PlayerPrefs.GetInt(Soccer.shotPos) == 1;

                    if (data.otherPlayerShots.startPosition == data.otherPlayerShots.prevStartPosition)
                    {
                        strikerAnimator.CrossFade(reversed ? "Shot_Return_Reversed" : "Shot_Return", 0.1f);
                    }
                    else
                    {
                        Vector3 viewportPos = data.cameraManager.cam.WorldToViewportPoint(data.otherPlayerShots.startPosition);
                        bool onScreen = viewportPos.z > 0f && viewportPos.x > 0f && viewportPos.x < 1f && viewportPos.y > 0f && viewportPos.y < 1f;
                        if (!onScreen)
                            strikerAnimator.CrossFade(reversed ? "Shot_GoOutRight_Reversed" : "Shot_GoOutRight", 0.1f);
                    }
                }
            }

            if (((time - startThinkTime > 0.05f || data.gameType == GameType.PenaltyKicks) && data.otherPlayerAI.OnThink(data)) || data.otherPlayerAI.forceShoot)
            {
                data.otherPlayerAI.forceShoot = false;
                otherPlayerFsm.State = OtherState.Shoot;

                if (stateData.gameType == GameType.PenaltyKicks)
                    Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Goalkeeper, "GoalkeeperPrepare");
            }
        }

        private void OnOtherPlayerThinkExit(StateData data, float time)
        {
            data.otherPlayerAI.OnEndThink(data);
        }

        private void OnOtherPlayerShootEnter(StateData data, float time)
        {
            if (data.gameType == GameType.PenaltyKicks || data.useStriker)
                data.otherPlayerShots.PlaceStriker(false, data, false);

            if (data.aiEnabled)
                data.otherPlayerShots.ComputeHeadDirectionBot(data);

            data.otherBallPhysics.gameObject.SetActive(true);

            float animDelay = 0f;
            if (data.gameType == GameType.PenaltyKicks || data.useStriker)
                animDelay = data.otherPlayerShots.PlayShot(data, 0f, data.opponentShotTimeOffset);

            if (moveOpponent != null)
            {
                StopCoroutine(moveOpponent);
                moveOpponent = null;
            }

            if (data.aiEnabled)
            {
                if (stateData.gameType == GameType.MiniGame && stateData.miniGameType == MiniGameType.Goalkeeper)
                {
                    data.otherBallPhysics.Shot(data.otherPlayerShots.lastShot, 1f, -animDelay, true, false, false);

                    if (stateData.miniGameData.redBlueConfig.useRedBlue)
                    {
                        PlayerShots.ShotData mirroredShot = data.otherPlayerShots.lastShot;
                        mirroredShot.finalTarget = new Vector3(-mirroredShot.finalTarget.x, mirroredShot.finalTarget.y, mirroredShot.finalTarget.z);
                        mirroredShot.target = new Vector3(-mirroredShot.target.x, mirroredShot.target.y, mirroredShot.target.z);
                        mirroredShot.lateralForce *= -1f;

                        data.otherPlayerBalls[1].SetActive(true);
                        data.otherPlayerBalls[1].GetComponent<BallPhysics>().Shot(mirroredShot, 1f, -animDelay, true, false, false);
                        data.otherPlayerBalls[1].GetComponent<BallGraphics>().SetRedAndBlueBallWithDelay(data.otherPlayerShots.redBlueColor == 0, animDelay);
                        data.otherPlayerBalls[0].GetComponent<BallGraphics>().SetRedAndBlueBallWithDelay(data.otherPlayerShots.redBlueColor != 0, animDelay);
                    }
                }
                else
                {
                    data.otherBallPhysics.Shot(data.otherPlayerShots.lastShot, 1f, -animDelay, true, false, false);
                }
            }
            else
            {
                data.otherBallPhysics.Shot(data.otherPlayerShots.lastShot, data.opponentShotTimeMultiplier, -animDelay, true, false, false);
            }

            if (data.gameType == GameType.PenaltyKicks || (data.gameType == GameType.MiniGame && data.miniGameType == MiniGameType.Goalkeeper))
            {
                data.goalkeeper.OnShot(data, data.otherPlayerShots.lastShot, data.otherBallPhysics, animDelay);
                freeKicksNoticeSent = false;

                if (null == ServerConnection.Instance || !ServerConnection.Instance.isTimeOut || data.gameType == GameType.MiniGame)
                    data.goalkeeperInputs.EnableInputs();
            }

            if (data.gameType == GameType.PenaltyKicks || data.gameType == GameType.MiniGame)
                stateData.cameraManager.SetState(CamStates.GoalkeeperBallFollow);
        }

        private void OnOtherPlayerShootExec(StateData data, float time)
        {
            if (data.gameType == GameType.PenaltyKicks || (data.gameType == GameType.MiniGame && data.miniGameType == MiniGameType.Goalkeeper))
            {
                if (!freeKicksNoticeSent)
                {
                    if (data.gameType == GameType.MiniGame && data.miniGameType == MiniGameType.Goalkeeper)
                        UIRoot.Instance.IngamePage.UpdateShotCountGfx(-1);

                    if (data.otherBallPhysics.normalizedShotTime > 1f || data.otherBallPhysics.gkCollided || data.otherBallPhysics.wallCollided)
                        ToggleTouchSpeed(true, false);

                    if (data.otherBallPhysics.gkCollided)
                    {
                        SoccerAnalyticsEvents.Instance.OnMatchShotSaved(true, data.otherPlayerShots.lastShot.strength);
                        UIRoot.Instance.IngamePage.ShowGeneralNotice("ingame_saved", UIIngamePage.GeneralNoticeTypes.Positive, 1f);
                        UIRoot.Instance.IngamePage.OnPenaltyShotMiss(false);
                        freeKicksNoticeSent = true;
                        HandleAfterShotCrowd(data);
                    }
                    else if (data.otherBallPhysics.wallCollided)
                    {
                        UIRoot.Instance.IngamePage.ShowGeneralNotice("ingame_wall", UIIngamePage.GeneralNoticeTypes.Positive, 1f);
                        UIRoot.Instance.IngamePage.OnPenaltyShotMiss(false);
                        freeKicksNoticeSent = true;
                        HandleAfterShotCrowd(data);
                    }
                    else if (Mathf.Abs(data.otherBallPhysics.transform.position.z - data.goalCenter.transform.position.z) > 0.15120001f && data.otherBallPhysics.normalizedShotTime > 1.15)
                    {
                        if (data.otherBallPhysics.isGoal)
                        {
                            SoccerAnalyticsEvents.Instance.OnKicksGoal(false, data.otherPlayerShots.lastShot.strength);
                            UIRoot.Instance.IngamePage.ShowGoalNotice(true);

                            if (data.gameType != GameType.MiniGame)
                                GameAudioManager.Instance.PlayExultSoundBad();

                            UIRoot.Instance.IngamePage.OnPenaltyShotGoal(false);
                            freeKicksNoticeSent = true;
                            HandleAfterShotCrowd(data);
                        }
                        else
                        {
                            SoccerAnalyticsEvents.Instance.OnKicksMiss(false, data.otherPlayerShots.lastShot);
                            UIRoot.Instance.IngamePage.ShowGeneralNotice("ingame_out", UIIngamePage.GeneralNoticeTypes.Positive, 1f);
                            UIRoot.Instance.IngamePage.OnPenaltyShotMiss(false);
                            freeKicksNoticeSent = true;
                            HandleAfterShotCrowd(data);
                        }
                    }
                }
            }

            if (!data.otherBallPhysics.physicsEnabled)
            {
                switch (data.gameType)
                {
                    case GameType.Targets:
                        if (data.otherBallPhysics.hasHitTarget || data.useWall)
                        {
                            if (data.useWall && !data.ballPhysics.physicsEnabled && data.playerInputs.inputsEnabled && !data.playerInputs.isTouching &&
                                    Manager<GameplayManager>.Get().GetStateData().playerShots.NeedToMove > 0)
                            {
                                stateData.ballPhysics.UndoShot();
                                data.playerShots.MoveToNextPosition(data, true);
                                playerFsm.State = State.PrepareShot;
                            }

                            data.otherPlayerShots.MoveToNextPosition(data, true);
                        }

                        data.otherBallBonus.UpdateParams();
                        otherPlayerFsm.State = data.aiEnabled ? OtherState.Think : OtherState.WaitShotData;
                        break;

                    case GameType.PenaltyKicks:
                        if (data.plungeEnded)
                        {
                            if (data.isPractice)
                            {
                                SwitchToStriker(true);
                                SatisfyCheatMode();
                            }
                            else
                            {
                                otherPlayerFsm.State = OtherState.WaitEndTurnStriker;
                                playerFsm.State = State.WaitEndTurnGoalkeeper;
                            }
                        }
                        break;

                    case GameType.MiniGame:
                        if (data.otherBallPhysics.shotTime > data.otherBallPhysics.shotDuration + 1.48f && !UIFader.Instance.fadeGo.gameObject.activeInHierarchy)
                        {
                            UIFader.FadeToBlack(0.25f, 0f);
                        }

                        if (data.otherBallPhysics.shotTime > data.otherBallPhysics.shotDuration + 1.8f)
                        {
                            UIFader.FadeToTransparent(0.25f, 0f);
                            data.otherPlayerShots.MoveToNextPosition(stateData, false);
                            data.ResetPlungeQueue();
                            data.plungeEnded = true;
                            otherPlayerFsm.State = OtherState.Think;
                            Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_Minigame_Goalkeeper, "GoalkeeperWait");
                            playerFsm.State = State.GoalkeeperPrepare;

                            if (data.miniGameType == MiniGameType.Goalkeeper)
                                UIRoot.Instance.IngamePage.UpdateShotCount(-1);
                        }
                        break;
                }
            }
        }

        private void OnOtherPlayerShootExit(StateData data, float time)
        {
            if (data.gameType == GameType.PenaltyKicks)
                stateData.cameraManager.SetState(CamStates.None);

            data.otherBallPhysics.UndoShot();
        }

        private void OnWaitEndTurnStrikerExec(StateData data, float time)
        {
        }

        private void OnOtherGoalkeeperThinkEnter(StateData data, float time)
        {
            data.plungeEnded = true;
            data.otherGoalkeeper.GKGraphics.gameObject.SetActive(true);
            data.goalkeeper.GKGraphics.gameObject.SetActive(false);
        }

        private void OnOtherGoalkeeperThinkExec(StateData data, float time)
        {
            if (data.otherGoalkeeperAI.ShouldPlunge(data))
                otherPlayerFsm.State = OtherState.GoalkeeperPlunge;
        }

        private void OnOtherGoalkeeperThinkExit(StateData data, float time)
        {
        }

        private void OnOtherGoalkeeperPlungeEnter(StateData data, float time)
        {
            data.plungeEnded = false;
            data.opponentPlungeIsAuto = data.nextPlungeIsAuto;

            if (!data.nextPlungeIsAuto)
            {
                if (data.aiEnabled)
                {
                    data.otherGoalkeeper.PlungeAi(data);
                }
                else
                {
                    int animationId, hitboxId;
                    Vector2 deltaMovement;
                    float speed;
                    bool mirrored, ballSaved;
                    Vector3 target;

                    data.DequeuePlunge(out animationId, out hitboxId, out deltaMovement, out speed, out mirrored, out target, out ballSaved);
                    data.otherGoalkeeper.PlungeMP(data, animationId, hitboxId, deltaMovement, speed, mirrored, ballSaved, target);
                }
            }

            data.nextPlungeIsAuto = false;
        }

        private void OnOtherGoalkeeperPlungeFixedExec(StateData data, float time)
        {
            if (data.opponentPlungeIsAuto && data.ShouldDequeuePlunge(GetMatchTime()))
            {
                otherPlayerFsm.State = OtherState.GoalkeeperPlunge;
                return;
            }

            if (!data.plungeEnded && data.otherGoalkeeper.CheckPlunge(data.ballPhysics))
                data.plungeEnded = true;
        }

        private void OnOtherGoalkeeperPlungeExit(StateData data, float time)
        {
            if (data.aiEnabled)
                data.otherGoalkeeperAI.EndPlunge(data);
        }

        private void OnOtherPlayerWaitShotDataEnter(StateData data, float time)
        {
            data.otherPlayerShots.PrepareNewShot(data);

            if (data.gameType == GameType.PenaltyKicks)
            {
                data.ballPhysics.gameObject.SetActive(false);
                data.playerShots.striker.gameObject.SetActive(false);
                data.otherBallPhysics.gameObject.SetActive(true);
                data.otherPlayerShots.striker.gameObject.SetActive(true);
                data.otherPlayerShots.PlaceStriker(false, data, true);

                data.matchTimeOffset = GetGoalkeeperModeLagInput() - ServerConnection.Instance.GetConnectionRTTTotalSumMS() * 0.5f;
                data.wallManager.wall.ResetOffset();
            }
            else
            {
                data.otherBallPhysics.gameObject.SetActive(false);
            }

            data.otherBallPhysics.goalPlane = data.otherPlayerShots.goalPlane;
            data.otherBallPhysics.goalArea = data.otherPlayerShots.goalArea;
            data.otherBallPhysics.SetPosition(data.otherPlayerShots.startPosition + Vector3.up * 0.126f);
            data.otherBallBonus.ResetBonusParticles();

            if (stateData.gameType == GameType.PenaltyKicks)
                data.otherBallPhysics.transform.localScale = Vector3.one * 1.2f;
            else
                data.otherBallPhysics.transform.localScale = Vector3.one * 1.1f;

            startThinkTime = time;
            startedThinking = false;
        }

        private void OnOtherPlayerWaitShotDataExec(StateData data, float time)
        {
            if (stateData.gameType == GameType.Targets && time - startThinkTime > 0.2f && !startedThinking)
            {
                startedThinking = true;

                Animator strikerAnimator = data.otherPlayerShots.striker.GetComponent<Animator>();
                if (strikerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle") || strikerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle_Reversed"))
                    return;

                if (((data.gameType != GameType.Targets || !Soccer.IsVisibleFrom(data.otherPlayerShots.striker.GetComponentInChildren<Renderer>(), data.cameraManager.cam)) && data.useStriker) ||
                        (data.useWall && data.otherPlayerShots.startPosition != data.otherPlayerShots.prevStartPosition))
                {
                    data.otherPlayerShots.PlaceStriker(false, data, true);
                    data.otherBallPhysics.gameObject.SetActive(true);
                }
                else
                {
                    bool reversed = PlayerPrefs.GetInt(Soccer.shotPos) == 1;

                    if (data.otherPlayerShots.startPosition == data.otherPlayerShots.prevStartPosition)
                    {
                        strikerAnimator.CrossFade(reversed ? "Shot_Return_Reversed" : "Shot_Return", 0.1f);
                    }
                    else
                    {
                        Vector3 viewportPos = data.cameraManager.cam.WorldToViewportPoint(data.otherPlayerShots.startPosition);
                        bool onScreen = viewportPos.z > 0f && viewportPos.x > 0f && viewportPos.x < 1f && viewportPos.y > 0f && viewportPos.y < 1f;
                        if (!onScreen)
                        {
                            strikerAnimator.CrossFade(reversed ? "Shot_GoOutRight_Reversed" : "Shot_GoOutRight", 0.1f);
                            float moveDelay = 1f;
                            moveOpponent = StartCoroutine(movePlayerTocorrectPosition(data, moveDelay));
                        }
                    }
                }
            }

            if (time - startThinkTime > 0.9f)
                data.otherBallPhysics.gameObject.SetActive(true);

            if (cachedShootTaken != null)
                OnOpponentShot(cachedShootTaken);
        }

        private void OnOtherPlayerWaitShotDataExit(StateData data, float time)
        {
        }

        private void OnOtherWaitGoalkeeperDataEnter(StateData data, float time)
        {
            data.otherGoalkeeper.GKGraphics.gameObject.SetActive(true);
            data.goalkeeper.GKGraphics.gameObject.SetActive(false);
        }

        private void OnOtherWaitGoalkeeperDataFixedExec(StateData data, float time)
        {
            if (data.ballPhysics.physicsEnabled && data.ShouldDequeuePlunge(GetMatchTime()))
                otherPlayerFsm.State = OtherState.GoalkeeperPlunge;
        }

        private void OnOtherWaitGoalkeeperDataExit(StateData data, float time)
        {
        }

        private void OnDoNothing(StateData data, float time)
        {
        }

        #endregion

        #region touch speed

        public int calculateSpeed(float speedPercent, bool isPlayer, StateData stateData)
        {
            int power = isPlayer ? stateData.playerShots.ballPower : stateData.otherPlayerShots.ballPower;
            int accuracy = isPlayer ? stateData.playerShots.ballAccuracy : stateData.otherPlayerShots.ballAccuracy;

            float inverseSpeed = Mathf.Max(100f - speedPercent, 0f);
            float minSpeed = Mathf.Lerp(25f, 37f, (power - 1) / 9f);
            float maxSpeed = Mathf.Lerp(150f, 225f, (power - 1) / 9f);

            if (stateData.gameType == GameType.PenaltyKicks)
                minSpeed = 26 - accuracy;

            int speed = (int)Mathf.Lerp(minSpeed, maxSpeed, inverseSpeed / 100f);
            return speed;
        }

        public void FillInFrameDelayer(FrameDelayer frameDelayer)
        {
            FrameDelayedObjectActivationRequest request = new FrameDelayedObjectActivationRequest();
            request.ObjectsToBeActivated = new List<GameObject>();

            for (int i = 0; i < stateData.otherPlayerBalls.Length; i++)
            {
                stateData.otherPlayerBalls[i].SetActive(true);

                Transform careerCamera = Manager<Career3DManager>.Get().career3DCamera.transform;
                stateData.otherPlayerBalls[i].transform.position = careerCamera.position + 20f * careerCamera.forward + 0.5f * careerCamera.right * i;
                stateData.otherPlayerBalls[i].GetComponent<BallGraphics>().SetRedAndBlueBall(i == 0);

                request.ObjectsToBeActivated.Add(stateData.otherPlayerBalls[i]);
            }

            frameDelayer.AddRequest(request);
        }

        public void OnFrameDelayerEnded()
        {
            for (int i = 0; i < stateData.otherPlayerBalls.Length; i++)
            {
                stateData.otherPlayerBalls[i].SetActive(false);
            }
        }

        public void ToggleTouchSpeed(bool visible, bool isPlayer = true)
        {
            if (null == UIRoot.Instance)
                return;

            if (visible)
            {
                UIIngamePage ingamePage = UIRoot.Instance.IngamePage;
                Text speedText = isPlayer ? ingamePage.swipeSpeed : ingamePage.swipeSpeedOpp;
                Slider forceSlider = ingamePage.swipeForce;

                float force = Mathf.Max(100f - (isPlayer ? stateData.playerShots.speedPercent : stateData.otherPlayerShots.speedPercent), 0f);
                float realSpeed = isPlayer ? stateData.playerShots.RealSpeed : stateData.otherPlayerShots.RealSpeed;

                if (isPlayer)
                    ingamePage.PlayerSwipeSpeedGo.SetActive(true);
                else
                    ingamePage.swipeSpeedOpp.gameObject.SetActive(false);

                speedText.text = realSpeed.ToString("F0") + "<size=19> km/h</size>";
                forceSlider.value = Mathf.Max(15f, force);

                ColorBlock colors = forceSlider.colors;
                ingamePage.swipeForceArrow.color = Color.white;

                if (force < 48f)
                {
                    if (force > 9f && force < 20f)
                        forceSlider.value = 19f;

                    speedText.color = ingamePage.SlowColor;
                    colors.disabledColor = ingamePage.SlowColor;
                    ingamePage.swipeForceArrow.sprite = Manager<UIData>.Get().IngameSpeedArrows[0];
                    ingamePage.SwipeForceIcon.color = ingamePage.SlowColor;
                    ingamePage.swipeSpeed.color = ingamePage.SlowColorLigt;
                }
                else if (force < 80f)
                {
                    speedText.color = ingamePage.MediumColor;
                    colors.disabledColor = ingamePage.MediumColor;
                    ingamePage.swipeForceArrow.sprite = Manager<UIData>.Get().IngameSpeedArrows[1];
                    ingamePage.SwipeForceIcon.color = ingamePage.MediumColor;
                    ingamePage.swipeSpeed.color = ingamePage.MediumColorLight;
                }
                else
                {
                    speedText.color = ingamePage.FastColor;
                    colors.disabledColor = ingamePage.FastColor;
                    ingamePage.swipeForceArrow.sprite = Manager<UIData>.Get().IngameSpeedArrows[2];
                    ingamePage.SwipeForceIcon.color = ingamePage.FastColor;
                    ingamePage.swipeSpeed.color = ingamePage.FastColorLight;
                }

                forceSlider.colors = colors;
                forceSlider.gameObject.SetActive(isPlayer);
            }
            else
            {
                UIRoot.Instance.IngamePage.PlayerSwipeSpeedGo.gameObject.SetActive(false);
                UIRoot.Instance.IngamePage.swipeForce.value = 0f;
                UIRoot.Instance.IngamePage.swipeSpeedOpp.gameObject.SetActive(false);
            }
        }

        #endregion

        #region unity callbacks

        private void Awake()
        {
            base.Awake();

            Time.fixedDeltaTime = 1f / 60f;
            InputUtils.baseScreenInches = 5f;

            playerFsm.timeSource = TimeManager.Instance.MasterSource;
            stateData = playerFsm.target = new StateData(this);

            playerFsm.AddState(State.PrepareShot, OnPrepareShotEnter, OnPrepareShotExec, OnDoNothing, OnPrepareShotExit);
            playerFsm.AddState(State.Shoot, OnShootEnter, OnShootExec, OnDoNothing, OnShootExit);
            playerFsm.AddState(State.GoalkeeperPrepare, OnGoalkeeperPrepareEnter, OnGoalkeeperPrepareExec, OnDoNothing, OnGoalkeeperPrepareExit);
            playerFsm.AddState(State.GoalkeeperPlunge, OnGoalkeeperPlungeEnter, OnDoNothing, OnGoalkeeperPlungeFixedExec, OnGoalkeeperPlungeExit);

            otherPlayerFsm.timeSource = TimeManager.Instance.MasterSource;
            otherPlayerFsm.target = stateData;

            otherPlayerFsm.AddState(OtherState.Disabled, OnDoNothing, OnDoNothing, OnDoNothing, OnDoNothing);
            otherPlayerFsm.AddState(OtherState.Think, OnOtherPlayerThinkEnter, OnOtherPlayerThinkExec, OnDoNothing, OnOtherPlayerThinkExit);
            otherPlayerFsm.AddState(OtherState.Shoot, OnOtherPlayerShootEnter, OnOtherPlayerShootExec, OnDoNothing, OnOtherPlayerShootExit);
            otherPlayerFsm.AddState(OtherState.GoalkeeperThink, OnOtherGoalkeeperThinkEnter, OnOtherGoalkeeperThinkExec, OnDoNothing, OnOtherGoalkeeperThinkExit);
            otherPlayerFsm.AddState(OtherState.GoalkeeperPlunge, OnOtherGoalkeeperPlungeEnter, OnDoNothing, OnOtherGoalkeeperPlungeFixedExec, OnOtherGoalkeeperPlungeExit);
            otherPlayerFsm.AddState(OtherState.WaitShotData, OnOtherPlayerWaitShotDataEnter, OnOtherPlayerWaitShotDataExec, OnDoNothing, OnOtherPlayerWaitShotDataExit);
            otherPlayerFsm.AddState(OtherState.WaitGoalkeeperData, OnOtherWaitGoalkeeperDataEnter, OnOtherWaitGoalkeeperDataFixedExec, OnDoNothing, OnOtherWaitGoalkeeperDataExit);

            playerFsm.AddState(State.WaitEndTurnStriker, OnDoNothing, OnDoNothing, OnDoNothing, OnDoNothing);
            playerFsm.AddState(State.WaitEndTurnGoalkeeper, OnDoNothing, OnDoNothing, OnDoNothing, OnDoNothing);
            playerFsm.AddState(State.Wait, OnDoNothing, OnDoNothing, OnDoNothing, OnDoNothing);

            otherPlayerFsm.AddState(OtherState.WaitEndTurnStriker, OnDoNothing, OnWaitEndTurnStrikerExec, OnDoNothing, OnDoNothing);
            otherPlayerFsm.AddState(OtherState.WaitEndTurnGoalkeeper, OnDoNothing, OnDoNothing, OnDoNothing, OnDoNothing);

            stateData.goalkeeper.GKGraphics.gameObject.SetActive(false);
            stateData.playerShots.striker.gameObject.SetActive(false);
            stateData.otherPlayerShots.striker.gameObject.SetActive(false);
            stateData.otherGoalkeeper.gameObject.SetActive(false);

            stateData.matchTime = new SStopwatch(SStopwatch.SType.ServerTime);
        }

        private void StartPreJit()
        {
            if(preJitCoroutine != null || preJited)
                return;

            preJitCoroutine = StartCoroutine(PreJitCO());
        }

        IEnumerator PreJitCO()
        {
            preJited = true;

            var shotsMethod = typeof(global::Soccer.Player.PlayerShots).GetMethod("ComputeShotData" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(shotsMethod != null)
                shotsMethod.MethodHandle.GetFunctionPointer();
            
            var ballPrepareShotMethod = typeof(global::Soccer.Ball.BallPhysics).GetMethod("PrepareShot" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(ballPrepareShotMethod != null)
                ballPrepareShotMethod.MethodHandle.GetFunctionPointer();
            
            var ballShotMethod = typeof(global::Soccer.Ball.BallPhysics).GetMethod("Shot" , new System.Type[] { typeof (global::Soccer.Player.PlayerShots.ShotData), typeof(float), typeof(float), typeof(bool), typeof(bool), typeof(bool)});
            if(ballShotMethod != null)
                ballShotMethod.MethodHandle.GetFunctionPointer();
            
            var playerInputsMethod = typeof(PlayerInputs).GetMethod("endTouch" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(playerInputsMethod != null)
                playerInputsMethod.MethodHandle.GetFunctionPointer();
            
            var playerDisableMethod = typeof(PlayerInputs).GetMethod("DisableLine" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(playerDisableMethod != null)
                playerDisableMethod.MethodHandle.GetFunctionPointer();

            var shootEnterMethod = typeof(GameplayManager).GetMethod("OnShootEnter" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(shootEnterMethod != null)
                shootEnterMethod.MethodHandle.GetFunctionPointer();

            var shootExecMethod = typeof(GameplayManager).GetMethod("OnShootExec" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(shootExecMethod != null)
                shootExecMethod.MethodHandle.GetFunctionPointer();

            var clampMethod = typeof(global::Soccer.Player.PlayerShots).GetMethod("clampDirection" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(clampMethod != null)
                clampMethod.MethodHandle.GetFunctionPointer();
            
            var targetsMethod = typeof(Targets.TargetsManager).GetMethod("GetAutoAimOffset" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(targetsMethod != null)
                targetsMethod.MethodHandle.GetFunctionPointer();
            
            var getShotsMethod = typeof(Player.ShotsUtils).GetMethod("GetShotHeight");
            if(getShotsMethod != null)
                 getShotsMethod.MethodHandle.GetFunctionPointer();

            yield return new WaitForEndOfFrame();

            var getAngleMethod = typeof(Player.ShotsUtils).GetMethod("GetExitAngles");
            if(getAngleMethod != null)
                getAngleMethod.MethodHandle.GetFunctionPointer();
            
            var getForceMethod = typeof(Player.ShotsUtils).GetMethod("GetLateralForce");
            if(getForceMethod != null)
                getForceMethod.MethodHandle.GetFunctionPointer();
            
            var crossMethod = typeof(Vector3).GetMethod("Cross");
            if(crossMethod != null)
                crossMethod.MethodHandle.GetFunctionPointer();
            
            var raycastMethod = typeof(Plane).GetMethod("Raycast" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(raycastMethod != null)
                raycastMethod.MethodHandle.GetFunctionPointer();
            
            var ThrowMethod = typeof(Ray).GetMethod("GetPoint" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(ThrowMethod != null)
                ThrowMethod.MethodHandle.GetFunctionPointer();
            
            var speedMethod = typeof(GameplayManager).GetMethod("calculateSpeed" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(speedMethod != null)
                 speedMethod.MethodHandle.GetFunctionPointer();
            
            var ToogleMethod = typeof(GameplayManager).GetMethod("ToggleTouchSpeed" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(ToogleMethod != null)
                ToogleMethod.MethodHandle.GetFunctionPointer();
            
            var playerPrepareMethod = typeof(global::Soccer.Player.PlayerShots).GetMethod("PrepareAnim" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(playerPrepareMethod != null)
                playerPrepareMethod.MethodHandle.GetFunctionPointer();
            
            var clampFloatMethod = typeof(Mathf).GetMethod("Clamp" , new System.Type[]{typeof (float), typeof(float), typeof(float)});
            if(clampFloatMethod != null)
                clampFloatMethod.MethodHandle.GetFunctionPointer();
            
            var absFloatMethod = typeof(Mathf).GetMethod("Abs" , new System.Type[]{typeof (float)});
            if(absFloatMethod != null)
                absFloatMethod.MethodHandle.GetFunctionPointer();

            yield return new WaitForEndOfFrame();

            var shotPosMethod = typeof(Player.LookAtShotPos).GetMethod("SetShotPos" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(shotPosMethod != null)
                shotPosMethod.MethodHandle.GetFunctionPointer();
            
            var deltaMethod = typeof(global::Soccer.Ball.BallPhysics).GetMethod("GetHistoryPositionInTime" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(deltaMethod != null)
                deltaMethod.MethodHandle.GetFunctionPointer();
            
            var posMethod = typeof(Camera).GetMethod("WorldToScreenPoint" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(posMethod != null)
                posMethod.MethodHandle.GetFunctionPointer();
            
            var screenMethod = typeof(Camera).GetMethod("ScreenPointToRay" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(screenMethod != null)
                screenMethod.MethodHandle.GetFunctionPointer();

            var touchSpeedMethod = typeof(Player.ShotsUtils).GetMethod("GetPerfectTouchSpeed" );
            if(touchSpeedMethod != null)
                touchSpeedMethod.MethodHandle.GetFunctionPointer();
            
            var throwMethod = typeof(global::Soccer.Ball.BallPhysics).GetMethod("calculateBestThrowSpeed" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(throwMethod != null)
                throwMethod.MethodHandle.GetFunctionPointer();
            
            var wallMethod = typeof(global::Soccer.Player.PlayerShots).GetMethod("CheckFutureWallCollsion" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(wallMethod != null)
                wallMethod.MethodHandle.GetFunctionPointer();
            
            var shotTakenMethod = typeof(ServerConnection).GetMethod("SendShotTaken" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(shotTakenMethod != null)
                shotTakenMethod.MethodHandle.GetFunctionPointer();
            
            var queueMethod = typeof(GameplayManager.StateData).GetMethod("ResetPlungeQueue" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(queueMethod != null)
                queueMethod.MethodHandle.GetFunctionPointer();
            
            var connectionMethod = typeof(ServerConnection).GetMethod("GetConnectionRTTEstimationMS" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(connectionMethod != null)
                connectionMethod.MethodHandle.GetFunctionPointer();
            
            yield return new WaitForEndOfFrame();

            var EndMethod = typeof(GameplayManager).GetMethod("OnEndTouch" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(EndMethod != null)
                EndMethod.MethodHandle.GetFunctionPointer();
            
            var nextMethod = typeof(global::Soccer.Player.PlayerShots).GetMethod("MoveToNextPosition" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(nextMethod != null)
                nextMethod.MethodHandle.GetFunctionPointer();
            
            var undoMethod = typeof(global::Soccer.Ball.BallPhysics).GetMethod("UndoShot" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(undoMethod != null)
                undoMethod.MethodHandle.GetFunctionPointer();
            
            var balls = typeof(global::Soccer.Ball.BallBonus).GetMethod("UpdateParams" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(balls != null)
                balls.MethodHandle.GetFunctionPointer();
            
            var statesMethod = typeof(GameplayManager).GetMethod("GetStateData" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(statesMethod != null)
                statesMethod.MethodHandle.GetFunctionPointer();
            
            var analyticsMethod = typeof(SoccerAnalyticsEvents).GetMethod("OnMatchShot" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(analyticsMethod != null)
                analyticsMethod.MethodHandle.GetFunctionPointer();
            
            var challengeMethod = typeof(CrossbarChallengeManager).GetMethod("OnShotStart" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(challengeMethod != null)
                challengeMethod.MethodHandle.GetFunctionPointer();
            
            var playersMethod = typeof(global::Soccer.Player.PlayerStats).GetMethod("AddShoot" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(playersMethod != null)
                playersMethod.MethodHandle.GetFunctionPointer();
            
            var ballShotsMethod = typeof(global::Soccer.Ball.BallSounds).GetMethod("OnShot" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(ballShotsMethod != null)
                ballShotsMethod.MethodHandle.GetFunctionPointer();
            
            var ballEffectsMethod = typeof(global::Soccer.Ball.BallEffects).GetMethod("OnShot" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(ballEffectsMethod != null)
                ballEffectsMethod.MethodHandle.GetFunctionPointer();

            yield return new WaitForEndOfFrame();

            var matchTimeMethod = typeof(GameplayManager).GetMethod("GetMatchTime" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(matchTimeMethod != null)
                matchTimeMethod.MethodHandle.GetFunctionPointer();
            
            var inverseMethod = typeof(Mathf).GetMethod("InverseLerp" , new System.Type[]{typeof (float), typeof(float), typeof(float)});
            if(inverseMethod != null)
                inverseMethod.MethodHandle.GetFunctionPointer();
            
            var clipMethod = typeof(GameAudioManager).GetMethod("Play3DSound" , new System.Type[]{typeof (UnityEngine.AudioSource), typeof(UnityEngine.AudioClip)});
            if(clipMethod != null)
                clipMethod.MethodHandle.GetFunctionPointer();
            
            var soundMethod = typeof(GameAudioManager).GetMethod("PlaySound" , new System.Type[]{typeof (string), typeof(bool)});
            if(soundMethod != null)
                soundMethod.MethodHandle.GetFunctionPointer();
            
            var managerMethod = typeof(Manager<GameplayManager>).GetMethod("Get");
            if(managerMethod != null)
                managerMethod.MethodHandle.GetFunctionPointer();
            
            var colorMethod = typeof(Material).GetMethod("SetColor" , new System.Type[]{typeof (string), typeof(Color)});
            if(colorMethod != null)
                colorMethod.MethodHandle.GetFunctionPointer();
            
            var playerShootMethod = typeof(global::Soccer.Player.PlayerShots).GetMethod("GetAnimDelay" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(playerShootMethod != null)
                playerShootMethod.MethodHandle.GetFunctionPointer();
            
            var animStateMethod = typeof(global::Soccer.Player.PlayerShots).GetMethod("PlayShot", new System.Type[]{typeof (GameplayManager.StateData)});
            if(animStateMethod != null)
                animStateMethod.MethodHandle.GetFunctionPointer();
            
            var animSpeedMethod = typeof(global::Soccer.Player.PlayerShots).GetMethod("PlayShot" , new System.Type[]{typeof (GameplayManager.StateData), typeof(float)});
            if(animSpeedMethod != null)
                animSpeedMethod.MethodHandle.GetFunctionPointer();

            var animMethod = typeof(Animator).GetMethod("Play" , new System.Type[]{typeof (string)});
            if(animMethod != null)
                animMethod.MethodHandle.GetFunctionPointer();

            yield return new WaitForEndOfFrame();
            
            var animUpdateMethod = typeof(Animator).GetMethod("Update" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(animUpdateMethod != null)
                animUpdateMethod.MethodHandle.GetFunctionPointer();
            
            var inputDisableMethod = typeof(PlayerInputs).GetMethod("DisableInputs" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(inputDisableMethod != null)
                inputDisableMethod.MethodHandle.GetFunctionPointer();
            
            var camManagerMethod = typeof(CameraManager).GetMethod("SetState" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(camManagerMethod != null)
                camManagerMethod.MethodHandle.GetFunctionPointer();
            
            var currentCamFovMethod = typeof(CameraManager).GetMethod("GetCurrentCamFovData" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(currentCamFovMethod != null)
                currentCamFovMethod.MethodHandle.GetFunctionPointer();
            
            var fastShootsMethod = typeof(global::Soccer.Player.PlayerShots).GetMethod("IsFastShot" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(fastShootsMethod != null)
                fastShootsMethod.MethodHandle.GetFunctionPointer();
            
            var FutureMethod = typeof(Targets.Bullseye).GetMethod("GetFutureWorldPosition" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(FutureMethod != null)
                FutureMethod.MethodHandle.GetFunctionPointer();
            
            var startMethod = typeof(MonoBehaviour).GetMethod("StartCoroutine" , new System.Type[]{typeof (IEnumerator)});
            if(startMethod != null)
                startMethod.MethodHandle.GetFunctionPointer();
            
            var SetColorMethod = typeof(LineRenderer).GetMethod("SetColors" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(SetColorMethod != null)
                SetColorMethod.MethodHandle.GetFunctionPointer();
            
            var setPositionMethod = typeof(LineRenderer).GetMethod("SetPosition" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(setPositionMethod != null)
                setPositionMethod.MethodHandle.GetFunctionPointer();
            
            var gameActiveMethod = typeof(GameObject).GetMethod("SetActive" , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if(gameActiveMethod != null)
                gameActiveMethod.MethodHandle.GetFunctionPointer();

            preJitCoroutine = null;
        }

        private void Start()
        {
            StartPreJit();
        }

		private void FixedUpdate()
		{
			if (!gameStarted)
				return;
            playerFsm.FixedUpdate ();
            otherPlayerFsm.FixedUpdate ();
		}


        private void Update()
        {
            AntiTimeCheatService.canChangeTimeScale = gameStarted;

            if (!gameStarted)
            {
                return;
            }

            if (stateData.gameType != GameType.MiniGame || !stateData.miniGameData.useFireRing)
            {
                stateData.ballBonus.UpdateBonusProgress(Soccer.fireModeConfigs[stateData.playerShots.ballFire - 1].decreaseMultiplier);
                stateData.otherBallBonus.UpdateBonusProgress(Soccer.fireModeConfigs[stateData.otherPlayerShots.ballFire - 1].decreaseMultiplier);
            }

            playerFsm.Update();
            otherPlayerFsm.Update();

            if (stateData.targetsManager != null)
            {
                stateData.targetsManager.UpdateTargets(stateData);
            }

            if (stateData.wallManager != null)
            {
                stateData.wallManager.UpdateWalls(stateData);
            }

            if (stateData.gameType == GameType.MiniGame && stateData.miniGameType != MiniGameType.LuckyShot)
            {
                checkMinigameEnded();
                if (stateData.miniGameData.useFireRing && stateData.miniGameData.fireRingConfig.moving)
                {
                    if (fireRingNextPos == Vector3.zero)
                    {
                        stateData.fireRing.position += stateData.fireRing.right * fireRingMaxDisplacement * 0.5f * fireRingDirection * -1f;
                        fireRingNextPos = stateData.fireRing.position + stateData.fireRing.right * fireRingMaxDisplacement * fireRingDirection;
                    }

                    stateData.fireRing.position = Vector3.MoveTowards(stateData.fireRing.position, fireRingNextPos, Time.deltaTime * fireRingMaxSpeed);

                    if (stateData.fireRing.position == fireRingNextPos)
                    {
                        fireRingDirection = fireRingDirection * -1;
                        fireRingNextPos = stateData.fireRing.position + stateData.fireRing.right * fireRingMaxDisplacement * fireRingDirection;
                    }
                }
            }

            if (stateData.isPractice && !stateData.playerShots.striker.gameObject.activeInHierarchy)
            {
                stateData.playerShots.striker.gameObject.SetActive(true);
            }
        }

        public void IngameElementsHandling(bool isInGame)
        {

            GoalNetPhysics netPhyscs = stateData.goalNet.GetComponent<GoalNetPhysics>();
            if (netPhyscs.inited && !isInGame)
            {
                netPhyscs.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                netPhyscs.transform.parent.gameObject.SetActive(true);
            }
        }

        #endregion

        public bool IsGameStarted()
        {
            return gameStarted;
        }

        public bool IsMinigameEnded()
        {
            return minigameEnded;
        }

        public float GetMatchTime()
		{
            if (frame != UnityEngine.Time.frameCount || stateData.matchTimeOffset != lastOffset)
            {
                lastMillisecs = (float)(stateData.matchTime.ElapsedMilliseconds * 0.001f) + stateData.matchTimeOffset;
                frame = UnityEngine.Time.frameCount;
                lastOffset = stateData.matchTimeOffset;
            }

            return lastMillisecs;
        }

        public void PauseMatchTime()
        {
            stateData.matchTime.Stop();
        }

        public void UnPauseMatchTime()
        {
            if (!stateData.matchTime.IsRunning)
            {
                stateData.matchTime.Start();
            }
        }

        public bool Rollback(BallPhysics ballPhysics, GoalkeeperBehaviour goalkeeper, float newMatchTime)
        {
            var deltaMatchTime = GetMatchTime() - newMatchTime;

            float f;
            if (ballPhysics.Rollback(deltaMatchTime, out f))
            {
                deltaMatchTime += f;

                stateData.matchTimeOffset -= deltaMatchTime;
                goalkeeper.OnRollback(deltaMatchTime);
                return true;
            }

            return false;
        }

        public void ReplayShoot(StateData data)
        {
            UseReplay = true;
            IsReplay = false;

            data.ballPhysics.ToggleCollision(false);

            UIFader.FadeInAndOut(0f, 0.05f, 0.15f, (bool scored)=> {

                data.otherGoalkeeperAI.OnReplay(data.ballPhysics.shotTime - data.ballPhysics.lastTimeOffset);
                data.otherGoalkeeperAI.replayShowCount++;

                data.inputLag = 0;
                data.inputLagAtStart = 0;
                data.timeMultiplier = 1;

                float deltaMatchTime = GetMatchTime() - ReplayShootMatchTime;

                stateData.matchTimeOffset -= deltaMatchTime;

                IsReplay = true;

                data.ballPhysics.clearTrail();

                playerFsm.State = State.PrepareShot;
                playerFsm.State = State.Shoot;
                if(!data.aiEnabled)
                    otherPlayerFsm.State = OtherState.WaitGoalkeeperData;

            },false);
                        
            SoccerAnalyticsEvents.Instance.OnMatchReplay();
        }
        
        public GoalkeeperBehaviour GetActiveGoalkeeper()
        {
            if (playerFsm.State == State.GoalkeeperPrepare ||
                playerFsm.State == State.GoalkeeperPlunge)
                return stateData.goalkeeper;

            if (otherPlayerFsm.State == OtherState.GoalkeeperThink ||
                otherPlayerFsm.State == OtherState.WaitGoalkeeperData ||
                otherPlayerFsm.State == OtherState.GoalkeeperPlunge)
                return stateData.otherGoalkeeper;

            return null;
        }

        public void OnPracticeChangeDistance()
        {
            stateData.ballPhysics.UndoShot();
            stateData.playerShots.MoveToNextDistance(stateData);

            playerFsm.State = State.PrepareShot;
        }

        public void OnPracticeChangePosition()
        {
            stateData.ballPhysics.UndoShot();
            stateData.playerShots.MoveToNextPosition(stateData, true);

            playerFsm.State = State.PrepareShot;
        }

        public void SetPlayerAtDistance(PlayerShots.Distance distance)
        {
            stateData.playerShots.MoveToSpecificDistance(stateData, distance);
        }

        public void SetPlayerAtPosition(PlayerShots.PositioningType position)
        {
            stateData.positioningType = position;
        }

        public void OnSpawnTargets()
        {
            if (stateData.miniGameType == MiniGameType.TargetShoting && stateData.miniGameData.useWind && stateData.ballPhysics.hasHitTarget)
            {
                NewWind();
            }
        }

        public void NewWind()
        {
            windForce = UnityEngine.Random.Range(stateData.miniGameData.windConfig.accelerationMin, stateData.miniGameData.windConfig.accelerationMax);
            stateData.ballPhysics.windAcceleration = windForce;
            Manager<GameplayManager>.Get().windAngle = Soccer.GetRandomWindDirection(
                    stateData.miniGameType == MiniGameType.BoxTakedown ? Soccer.WindDirectionCriteria.NoUpwards : Soccer.WindDirectionCriteria.All,
                    Manager<GameplayManager>.Get().windAngle);
            stateData.ballPhysics.windDir = Quaternion.Euler(0f, 0f, -Manager<GameplayManager>.Get().windAngle) * Vector3.right;
            UIRoot.Instance.IngamePage.UpdateWindUi(stateData.ballPhysics.windAcceleration, Manager<GameplayManager>.Get().windAngle, true);
        }

        public void StartGame(GameType type, GameStartFlags flags, TierData tierData)
        {
            StartPreJit();

            GraphicPerformanceManager.Instance.OnStartGame();

            cachedShootTaken = null;


            if (GameManager.isInCareerMode)
            {
                int configId = CareerManager.Instance.GetChapterUIData(GameManager.Instance.CurrentCareerStageData.chapterID).configurationId;

                StadiumPersonalization.StadiumConfiguration newConfiguration = Manager<StadiumPersonalization>.Get().GetStadiumConfiguration(configId);

                WeatherManager.Instance.SetWeatherType(newConfiguration.weatherCondition);
            }
            else if (Manager<SpecialEventsManager>.Get().HasActiveEvent() && GameManager.isInSpecialEventMode &&
                    WeatherManager.Instance.CareeWPS.ContainsKey(Manager<SpecialEventsManager>.Get().GetActiveEvent(false).thisEventId))
            {
                WeatherManager.Instance.SetWeatherType(WeatherManager.Instance.GetWeatherTypeFromRandomList(WeatherManager.Instance.CareeWPS[Manager<SpecialEventsManager>.Get().GetActiveEvent(false).thisEventId]));
            }
            else if (type == GameType.MiniGame && tierData.miniGameType == MiniGameType.LuckyShot)
            {
                if (WeatherManager.Instance.CareeWPS.ContainsKey(Manager<LuckyShotManager>.Get().CurrentLuckyShotData.stadiumId))
                {
                    WeatherManager.Instance.SetWeatherType(WeatherManager.Instance.GetWeatherTypeFromRandomList(WeatherManager.Instance.CareeWPS[Manager<LuckyShotManager>.Get().CurrentLuckyShotData.stadiumId]));
                }
            }
            else
            {
                WeatherManager.Instance.SetWeatherType(WeatherManager.WeatherFromString(nextGameWeather));

            }

            WeatherManager.Instance.SetupAutoConfigurableCharacters(false);
            WeatherManager.Instance.SetupAutoConfigurableBalls();

            UIRoot.Instance.IngamePage.ResetFeintsToggle();

            if (type == GameType.Targets)
                Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_ShootingRace, null);

            IsReplay = false;
            UseReplay = false;

            gameStarted = true;

            minigameEnded = false;

            toTheBitterEndOngoing = false;

            UIRoot.Instance.IngamePage.SetVisibleHitShotOppDest(false, 0);

            fireRingNextPos = Vector3.zero;

            if (SoccerPromotions.Instance != null)
                SoccerPromotions.Instance.LockUpdates();

#if !UNITY_EDITOR
            Manager<DevicePerformanceEvaluator>.Get().SetEvaluation(true);
#endif

            stateData.cameraManager.cam.enabled = true;
            stateData.cameraManager.SetState(CamStates.None);

            ServerConnection.Instance.isTimeOut = false;                                        

            foreach (GameObject g in disableObjectsInGame)
            {
                g.SetActive(false);
            }

            for (var p = PlayerShots.Distance.Near; p < PlayerShots.Distance.Count; ++p)
            {
                var positions = GameObject.FindGameObjectsWithTag("ShotStartPositions" + p);
                foreach(var position in positions)
                {
                    var group = position.GetComponent<ShootPositionsGroup>();
                    if (group.gameType != type)
                        continue;
                    var n = group.head;
                    do
                    {
                        n.ResetFlags();
                        n = n.next;
                    } while (n != group.head);
                }
            }

            if (!Manager<PlayerCustomizationDataHolder>.Get().PlayerDataReady())
            {
                // if we for some reason missed the data, reload it
                Manager<PlayerCustomizationDataHolder>.Get().ReadPlayerDataFromPrefs(true);
            }

            stateData.OnStartGame(type, flags, tierData);

            stateData.otherBallPhysics.UndoShot();
            stateData.ballPhysics.UndoShot();

            stateData.ResetPlungeQueue();

            if (stateData.isPractice)
            {
                stateData.ballBonus.ResetParams();
                stateData.otherBallBonus.ResetParams();
            }

            if (stateData.gameType == GameType.MiniGame)
            {
                if (stateData.miniGameType == MiniGameType.Goalkeeper)
                {
                    otherPlayerFsm.State = OtherState.Think;
                    playerFsm.State = State.GoalkeeperPrepare;
                    Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_Minigame_Goalkeeper, "GoalkeeperWait");
                    lastMinigameResult = 0;
                }
                else if (stateData.miniGameType == MiniGameType.TargetShoting)
                {
                    
                    otherPlayerFsm.State = OtherState.Disabled;
                    Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_Minigame_Striker, "PrepareShot");
                    playerFsm.State = State.PrepareShot;
                    lastMinigameResult = 0;
                }
                else if (stateData.miniGameType == MiniGameType.Crossbar)
                {
                    otherPlayerFsm.State = OtherState.Disabled;
                    Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_Minigame_Crossbar, "PrepareShot");
                    playerFsm.State = State.PrepareShot;
                    lastMinigameResult = 0;

                    Manager<CrossbarChallengeManager>.Get().Configure(stateData.miniGameData.crossbarChallengeConfig);
                    Manager<CrossbarChallengeManager>.Get().StartChallenge();

                    if (stateData.miniGameData.useWall)
                    {
                        stateData.wallManager.OnStartGame(stateData);
                        stateData.wallManager.ShowWall();
                    }
                    else
                    {
                        stateData.wallManager.HideWall();
                    }

                }
                else if (stateData.miniGameType == MiniGameType.BoxTakedown)
                {
                    otherPlayerFsm.State = OtherState.Disabled;
                    Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_Minigame_BoxTakedown, "PrepareShot");
                    playerFsm.State = State.PrepareShot;
                    lastMinigameResult = 0;

                    Manager<BoxTakedownChallengeManager>.Get().Configure(stateData.miniGameData);
                    Manager<BoxTakedownChallengeManager>.Get().StartChallenge();          
                }
                else if (stateData.miniGameType == MiniGameType.LuckyShot)
                {
                    otherPlayerFsm.State = OtherState.Disabled;
                    playerFsm.State = State.PrepareShot;
                    lastMinigameResult = 0;
                }

                if (stateData.miniGameType != MiniGameType.LuckyShot)
                {
                    ServerConnection.Instance.SetPendingMatch(ServerConnection.PendingMatch.Minigame);
                }
            }
            else if (type == GameType.Targets)
            {
                Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_ShootingRace, "PrepareShot");
                playerFsm.State = State.PrepareShot;

                if (stateData.otherPlayerActive)
                {
                    if (stateData.aiEnabled)
                    {
                        otherPlayerFsm.State = OtherState.Think;
                    }
                    else
                    {
                        otherPlayerFsm.State = OtherState.WaitShotData;
                    }
                }
                else
                {
                    otherPlayerFsm.State = OtherState.Disabled;
                }
            }
            else if (type == GameType.PenaltyKicks)
            {
                if ((flags & GameStartFlags.StartAsGoalkeeper) == GameStartFlags.StartAsGoalkeeper)
                {
                    if (stateData.aiEnabled)
                    {
                        otherPlayerFsm.State = OtherState.Think;
                    }
                    else
                    {
                        otherPlayerFsm.State = OtherState.WaitShotData;
                    }

                    Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Goalkeeper, "GoalkeeperWait");
                    playerFsm.State = State.GoalkeeperPrepare;

                }
                else
                {
                    Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Striker, "PrepareShot");
                    playerFsm.State = State.PrepareShot;

                    if (stateData.aiEnabled)
                    {
                        otherPlayerFsm.State = OtherState.GoalkeeperThink;
                    }
                    else {
                        stateData.plungeEnded = true;
                        stateData.ResetPlungeQueue();
                        otherPlayerFsm.State = OtherState.WaitGoalkeeperData;
                    }
                }

                if (stateData.useWall && GameManager.BotEnabled)
                {
                    Manager<WallManager>.Get().ResetWallCountInGK(stateData.randomSeed);
                    Manager<WallManager>.Get().Setup(stateData);
                    Manager<WallManager>.Get().ShowWallInGoalKeeper();
                }
            }

            

            GameplaySounds gameplaySounds = transform.GetComponent<GameplaySounds>();
            gameplaySounds.PlayAmbientSound();
            gameplaySounds.StartRandomSounds();

            SendStartMatchAchievementEvent();
        }

        //keep the minigame intro from changing the state to plunge
        public void ForcePrepareShot()
        {
            playerFsm.State = State.PrepareShot;
        }

        public void QuitGame(bool aborted = false)
        {
            if (aborted)
                AssetBundleDownloadsManager.ResumeAssetBundles();

            if (Manager<CrossbarChallengeManager>.Get().ChallengeOngoing())
            {
                Manager<CrossbarChallengeManager>.Get().EndChallenge();
            }

            if (Manager<BoxTakedownChallengeManager>.Get().ChallengeOngoing())
            {
                Manager<BoxTakedownChallengeManager>.Get().EndChallenge();
            }                        

            stateData.OnQuitGame();
            stateData.ballBonus.ResetParams();
            stateData.otherBallBonus.ResetParams();
            stateData.fireRing.gameObject.SetActive(false);

            stateData.ballPhysics.gameObject.SetActive(false);
            stateData.otherBallPhysics.gameObject.SetActive(false);

            GameplaySounds gameplaySounds = transform.GetComponent<GameplaySounds>();
            gameplaySounds.StopAmbientSound();
            gameplaySounds.StopRandomSounds();

            gameStarted = false;

            minigameEnded = true;

            stateData.goalkeeper.GKGraphics.gameObject.SetActive(false);
            stateData.playerShots.striker.gameObject.SetActive(false);
            stateData.otherPlayerShots.striker.gameObject.SetActive(false);
            if (meshRendererDeactivator != null)
            {
                meshRendererDeactivator.ActivateSet(0);
                meshRendererDeactivator.ActivateSet(1);
                meshRendererDeactivator = null;
            }

            if (stateData != null)
            {
                stateData.otherGoalkeeper.StopAllCoroutines();
                stateData.goalkeeper.StopAllCoroutines();
                stateData.playerShots.StopAllCoroutines();
                stateData.otherPlayerShots.StopAllCoroutines();

                if (moveOpponent != null)
                {
                    StopCoroutine(moveOpponent);
                    moveOpponent = null;
                }
            }

            stateData.otherGoalkeeperAI.EndPlunge(stateData);

            if (SoccerPromotions.Instance != null)
                SoccerPromotions.Instance.UnlockUpdates();

#if !UNITY_EDITOR
            Manager<DevicePerformanceEvaluator>.Get().SetEvaluation(false);
#endif
        }

        public StateData GetStateData()
        {
            return stateData;
        }

        public OtherState GetOtherPlayerState()
        {
            return otherPlayerFsm.State;
        }

        #region Event callbacks

        public void OnStartTouch()
        {
            if (stateData.swipeMode == 1)
                stateData.swipeStartTime = TimeManager.time;

            if (playerFsm.State == State.PrepareShot)
            {
                Manager<AppStateManager>.Get().ChangeMinorState("Swiping");
            }
        }

        public void OnExecTouch(bool good)
        {
            if(!stateData.playerInputs.isTouchingUI && good && !stateData.swipeStarted)
            {
                ServerConnection.Instance.SendStartShotAnimation();
            }

            if(!stateData.playerInputs.isTouchingUI && good)
                stateData.swipeStarted = true;

            if (stateData.swipeMode == 1)
            {
                if (stateData.animStartTime == 0f && stateData.swipeStartTime != 0f)
                {

                    if (TimeManager.time - stateData.swipeStartTime > 0.45f ||
                        stateData.playerInputs.GetCurrentTouchSpeed() > 10f)
                    {
                        stateData.animStartTime = TimeManager.time;
                        stateData.playerShots.PlayShotStartAnim();
                    }
                }

                stateData.playerShots.SetAnimSwipeSpeed(stateData.playerInputs.GetCurrentTouchSpeed());
            }
        }

        public void OnEndTouch(bool good)
        {
            if(!gameStarted)
                return;
            
            if (stateData.swipeMode == 1)
            {
                if (stateData.animStartTime == 0f && stateData.swipeStartTime != 0f)
                {
                    stateData.animStartTime = TimeManager.time;
                    stateData.playerShots.PlayShotStartAnim();
                }

                stateData.swipeEndTime = TimeManager.time;

            }

            if (good)
            {
                switch(playerFsm.State)
                {
                    case State.PrepareShot:
                        IsReplay = false;
                        UseReplay = false;
                        playerFsm.State = State.Shoot;
                        Manager<AppStateManager>.Get().ChangeMinorState("Shooting");
                        break;
                    
                    case State.GoalkeeperPrepare:

                        playerFsm.State = State.GoalkeeperPlunge;
                        Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Goalkeeper, "GoalkeeperPlunge");
                        break;
                        
                    case State.GoalkeeperPlunge:

                        playerFsm.State = State.GoalkeeperPlunge;
                        Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Goalkeeper, "GoalkeeperPlunge");
                        break;
                    
                    case State.WaitEndTurnGoalkeeper:
                        if(stateData.otherBallPhysics.physicsEnabled)
                        {

                                if(null == ServerConnection.Instance || !ServerConnection.Instance.isTimeOut)
                                {
                                    playerFsm.State = State.GoalkeeperPlunge;
                                    Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Goalkeeper, "GoalkeeperPlunge");
                                }

                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private IEnumerator OpponentShotDelayed(float delay)
        {
            while(delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
    
            otherPlayerFsm.State = OtherState.Shoot;
        }

        public void OnOpponentShot(shot_taken shootTaken)
        {
            if (stateData.gameType == GameType.Targets)
            {
                float shotEndTime = (float)shootTaken.timestamp + (float)shootTaken.input_lag + (float)shootTaken.flyingTime / (float)shootTaken.time_multiplier;
                float delay = Mathf.Max(0, shotEndTime - GetMatchTime());

                if (delay > shootTaken.flyingTime)
                {
                    float multiplier = 1;
                    float offset = 0;

                    stateData.opponentShotTimeMultiplier = multiplier;
                    stateData.opponentShotTimeOffset = offset;                    

                    stateData.otherPlayerShots.SetupLastShotFromNetwork(stateData, shootTaken);
                    stateData.otherPlayerShots.PrepareAnimFromNetwork(stateData, shootTaken.animation_id);
                    StartCoroutine(OpponentShotDelayed((float)(delay - shootTaken.flyingTime)));
                }
                else if (shotEndTime - GetMatchTime() > -0.4f)
                {
                    float multiplier = (float)shootTaken.flyingTime / delay;
                    float offset = 0;

                    if (multiplier > 1.25f)
                    {
                        offset = (float)shootTaken.flyingTime - delay * 1.25f;
                        multiplier = 1.25f;
                    }

                    stateData.opponentShotTimeMultiplier = multiplier;
                    stateData.opponentShotTimeOffset = offset;

                    stateData.otherPlayerShots.SetupLastShotFromNetwork(stateData, shootTaken);
                    stateData.otherPlayerShots.PrepareAnimFromNetwork(stateData, shootTaken.animation_id);
                    otherPlayerFsm.State = OtherState.Shoot;
                }
            }
            else
            {
                if(otherPlayerFsm.State != OtherState.WaitShotData)
                {
                    cachedShootTaken = shootTaken;

                    return;
                }

                cachedShootTaken = null;

                stateData.opponentShotTimeMultiplier = 1f;
                stateData.opponentShotTimeOffset = 0f;

                stateData.inputLag = stateData.inputLagAtStart = 0;

                stateData.matchTimeOffset = (float)(shootTaken.timestamp + shootTaken.input_lag - (stateData.matchTime.ElapsedMilliseconds * 0.001));

                stateData.otherPlayerShots.SetupLastShotFromNetwork(stateData, shootTaken);
                stateData.otherPlayerShots.PrepareAnimFromNetwork(stateData, shootTaken.animation_id);

                stateData.wallManager.wall.SmothOffsetToTime(GetMatchTime(), 4.0f);

                otherPlayerFsm.State = OtherState.Shoot;
                Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Goalkeeper, "GoalkeeperPrepare");
            }
            
        }

        public IEnumerator OnOpponentPlunge(goalkeeper_outcome data)
        {
            if(playerFsm.State == State.Shoot || playerFsm.State == State.WaitEndTurnStriker)
            {
                while(stateData.inputLag > 0f)
                    yield return null;

                stateData.otherRecivedShot = true;
                
                if(data.animation_id != -1 && stateData.otherGoalkeeper.GKGraphics.gameObject.activeInHierarchy)
                    stateData.EnqueuePlunge(data.animation_id, data.hitbox_id, Soccer.ToVector3(data.delta_movement), (float)data.speed,
                        data.mirrored, Soccer.ToVector3(data.target), data.ball_saved, (float)data.timestamp);
            }
        }
        
        public void OnOpponentShotOutcome(shot_outcome data)
        {
            var targetType = Soccer.ConvertTargetType(data.target_type);
            UIRoot.Instance.IngamePage.OnOpponentScoreChanged(targetType, data.total_points, data.shot_points);
        }

        #endregion

        #region Shooting race functions

        public void SwitchToStriker(bool newPos)
        {
            IsReplay = false;
            UseReplay = false;

            stateData.matchTimeOffset = 0;

            if (newPos)
            {
                stateData.playerShots.MoveToNextPosition(stateData, false);
                stateData.otherPlayerShots.MoveToNextPosition(stateData, false);
            }

            UIRoot.Instance.IngamePage.SetFeintToggleOnChangeTurn(true);

            Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Striker, "PrepareShot");
            playerFsm.State = State.PrepareShot;
   
            if (stateData.aiEnabled)
            {
                otherPlayerFsm.State = OtherState.GoalkeeperThink;
            }
            else
            {
                stateData.plungeEnded = true;
                stateData.ResetPlungeQueue();
                otherPlayerFsm.State = OtherState.WaitGoalkeeperData;
            }

            net.SetActive(true);

            if (stateData.useWall && GameManager.BotEnabled)
            {
                Manager<WallManager>.Get().ShowWallInGoalKeeper();
            }
        }

        public void SwitchToGoalkeeper(bool newPos)
        {
            stateData.matchTimeOffset = 0;

            if (newPos)
            {
                stateData.playerShots.MoveToNextPosition(stateData, false);
                stateData.otherPlayerShots.MoveToNextPosition(stateData, false);
            }

            UIRoot.Instance.IngamePage.SetFeintToggleOnChangeTurn(false);

            otherPlayerFsm.State = stateData.aiEnabled ? OtherState.Think : OtherState.WaitShotData;
            Manager<AppStateManager>.Get().ChangeState(StateManagement.State.Ingame_FreeKicks_Goalkeeper, "GoalkeeperWait");
            playerFsm.State = State.GoalkeeperPrepare;


            if (stateData.useWall && GameManager.BotEnabled)
            {
                Manager<WallManager>.Get().ShowWallInGoalKeeper();
            }
        }

        public void ChangeGoalMatsShooting()
        {
            ChangeGoalMaterials(shooterModeMats);
        }

        public void ChangeGoalMaterials(Material[] mat)
        {
            goal.Find("Goal").GetComponent<Renderer>().material = mat[0];
            goal.Find("Goal/GoalNet").GetComponent<Renderer>().material = mat[1];
        }

        public void OnOpponentLeaveReceived()
        { 
            if(gameStarted && !toTheBitterEndOngoing)
            {
                toTheBitterEndOngoing = true;
                UIRoot.Instance.RemoveWaitingMiniPanel();
                UIRoot.Instance.IngamePage.SetVisibleHitShotOppDest(true, 0);

                otherPlayerFsm.State = OtherState.Disabled;
                stateData.otherPlayerShots.striker.gameObject.SetActive(false);
                stateData.otherBallPhysics.UndoShot();

                if(stateData.otherPlayerBalls != null)
                {
                    for (int i = 0; i < stateData.otherPlayerBalls.Length; ++i)
                    {
                        stateData.otherPlayerBalls[i].SetActive(false);
                    }
                }

                UIRoot.Instance.IngamePage.ShowOpponentNotificationArea("gameend_opponent_left_descr");
            }
        }
        #endregion

        #region Penalties functions

        private void HandleAfterShotCrowd(StateData data)
        {
            if (data.ballPhysics.physicsEnabled)
            {
                if (data.ballPhysics.isGoal)
                    Manager<CrowdManager>.Get().OnPlayerScored();
                else if (data.ballPhysics.gkCollided)
                    Manager<CrowdManager>.Get().OnOpponentScored();
            }
            else if (data.otherBallPhysics.physicsEnabled)
            {
                if (data.otherBallPhysics.isGoal)
                    Manager<CrowdManager>.Get().OnOpponentScored();
                else if (data.otherBallPhysics.gkCollided)
                    Manager<CrowdManager>.Get().OnPlayerScored();
            }
        }

        #endregion 

        #region feedback

        private float GetGoalkeeperModeLagInput()
        {
            return ServerConnection.Instance.GetConnectionRTTTotalSumMS() * 1.35f + 0.08f;
        }

        public System.Collections.IEnumerator ShowGKMistakeFeedback(float time, string infoString)
        {

            if(UIRoot.Instance != null)
            {
                while(TimeManager.time < time)
                    yield return null;

                UIRoot.Instance.IngamePage.ShowGKMistakeNotice(infoString);
            }
        }
            

        public IEnumerator movePlayerTocorrectPosition(StateData data, float time)
        {
            yield return new WaitForSeconds(time);
            data.otherPlayerShots.PlaceStriker(false, data, true);
        }


        #endregion

        #region Ingame Graphic Functionalities

        private int cheatMode;
        public Text cheatText;

        public void ChangeCheatMode()
        {
            cheatMode = (cheatMode + 1) % 3;
            cheatText.text = cheatMode == (int)CheatModes.Both ? "Both"
                                : cheatMode == (int)CheatModes.GoalKeeper ? "GoalKeeper" : "Striker";
        }

        public void ChangeUseStriker()
        {
            stateData.useStriker = !stateData.useStriker;
            stateData.playerShots.striker.gameObject.SetActive(stateData.useStriker);
            stateData.otherPlayerShots.striker.gameObject.SetActive(stateData.useStriker);
            stateData.cameraManager.SetState(CamStates.PrepareStriker);
            stateData.playerShots.PlaceStriker(true, stateData, true);
        }

        public void RepositionBot(int times)
        {
            for (int i = 0; i < times; ++i)
            {
                stateData.otherPlayerShots.MoveToNextPosition(stateData, true);
            }

            stateData.otherPlayerShots.PlaceStriker(false, stateData, true);

            otherPlayerFsm.State = OtherState.Think;
        }


        public void SatisfyCheatMode()
        {
            if (cheatMode == (int)CheatModes.GoalKeeper)
            {
                otherPlayerFsm.State = OtherState.Think;
                playerFsm.State = State.GoalkeeperPrepare;
            }
            else if (cheatMode == (int)CheatModes.Striker)
            {
                otherPlayerFsm.State = OtherState.GoalkeeperThink;
                playerFsm.State = State.PrepareShot;
            }
        }

        public int checkStars(int score)
        {
            int amount = 0;

            CareerStageData stageData = GameManager.Instance.CurrentCareerStageData;

            if (stageData == null)
            {
                return 0;
            }

            if (stageData.StarsDataList.Count < 2)
            {
                return 0;
            }

            if (stateData.gameType == GameType.PenaltyKicks)
            {
                if (stageData.StarsDataList.Count > 2 && score <= stageData.StarsDataList[2].value)
                {
                    amount = 3;
                }
                else if (score <= stageData.StarsDataList[1].value)
                {
                    amount = 2;
                }
                else
                {
                    amount = 1;
                }

                return amount;
            }


            for (int i = 0; i < stageData.StarsDataList.Count; ++i)
            {
                int sValue = stageData.StarsDataList[i].value;
                if (sValue <= score)
                {
                    amount++;
                }
                else
                {
                    break;
                }
            }
            return amount;
        }

        private void checkMinigameEnded()
        {
            int win = checkStars(UIRoot.Instance.IngamePage.PlayerHits);

            lastMinigameResult = win;

            if (win >= 3)
            {
                ShowEndMinigame(win);
            }
            else
            {
                if (stateData.miniGameType == MiniGameType.TargetShoting || stateData.miniGameType == MiniGameType.Crossbar)
                {
                    if (stateData.miniGameData.useTimeLimit)
                    {
                        stateData.miniGameData.timeRemaining = stateData.miniGameData.timeLimit - (GetMatchTime() - stateData.miniGameData.timeOffset);
                        UIRoot.Instance.IngamePage.miniGamesTimeGroup.GetComponentInChildren<Text>().text = Mathf.Max(0f, Mathf.Ceil(stateData.miniGameData.timeRemaining)).ToString("F0");
                        UIRoot.Instance.IngamePage.miniGamesTimeGroup.transform.Find("TimeFilled").GetComponent<Image>().fillAmount = stateData.miniGameData.timeRemaining / stateData.miniGameData.timeLimit;

                        if (stateData.miniGameData.timeRemaining <= 0 && !stateData.ballPhysics.physicsEnabled && !stateData.swipeStarted)
                        {
                            stateData.playerInputs.inputsEnabled = false;
                            if (win > 0 && win < 3)
                            {
                                ShowEndMinigame(win);
                            }
                            else if (!UIRoot.Instance.continuePlayPanel.activeInHierarchy)
                            {
                                PauseMatchTime();
                                GameAudioManager.Instance.PlaySound("single_whistle", 0.4f);
                                GameAudioManager.Instance.PlayGoalPostExultSoundFK();
                                UIRoot.Instance.ShowContinuePlayPanel(UIContinuePlayPanel.LoseReason.TimeLimit);
                            }
                        }
                    }

                    if (stateData.miniGameData.useLifesLimit)
                    {
                        if (stateData.miniGameData.lifesRemaining == 0 && !stateData.ballPhysics.physicsEnabled && !stateData.swipeStarted)
                        {
                            stateData.playerInputs.inputsEnabled = false;
                            if (win > 0 && win < 3)
                            {
                                ShowEndMinigame(win);
                                return;
                            }

                            if (!UIRoot.Instance.continuePlayPanel.activeInHierarchy)
                            {
                                PauseMatchTime();
                                UIRoot.Instance.ShowContinuePlayPanel(UIContinuePlayPanel.LoseReason.LifeLimit);
                            }
                        }
                    }
                }
                else if (stateData.miniGameType == MiniGameType.Goalkeeper)
                {
                    if (stateData.miniGameData.redBlueConfig.shotCount <= 0 && !stateData.otherBallPhysics.physicsEnabled)
                    {
                        stateData.goalkeeperInputs.inputsEnabled = false;

                        if (win > 0)
                        {
                            ShowEndMinigame(win);
                            return;
                        }

                        if (UIRoot.Instance.continuePlayPanel.activeInHierarchy == false)
                        {
                            PauseMatchTime();
                            UIRoot.Instance.ShowContinuePlayPanel(UIContinuePlayPanel.LoseReason.LifeLimit);
                        }
                    }
                }
                else if (stateData.miniGameType == MiniGameType.BoxTakedown)
                {
                    if (stateData.miniGameData.useTimeLimit)
                    {
                        stateData.miniGameData.timeRemaining = stateData.miniGameData.timeLimit - (GetMatchTime() - stateData.miniGameData.timeOffset);
                        UIRoot.Instance.IngamePage.miniGamesTimeGroup.GetComponentInChildren<Text>().text = Mathf.Max(0f, Mathf.Ceil(stateData.miniGameData.timeRemaining)).ToString("F0");
                        UIRoot.Instance.IngamePage.miniGamesTimeGroup.transform.Find("TimeFilled").GetComponent<Image>().fillAmount = stateData.miniGameData.timeRemaining / stateData.miniGameData.timeLimit;

                        if (stateData.miniGameData.timeRemaining <= 0 && !stateData.ballPhysics.physicsEnabled && !stateData.swipeStarted)
                        {
                            stateData.playerInputs.DisableInputs();

                            if (win > 0 && win < 3)
                            {
                                ShowEndMinigame(win);
                                return;
                            }
                            if (!UIRoot.Instance.continuePlayPanel.activeInHierarchy)
                            {
                                PauseMatchTime();
                                GameAudioManager.Instance.PlaySound("single_whistle", 0.4f);
                                GameAudioManager.Instance.PlayGoalPostExultSoundFK();
                                UIRoot.Instance.ShowContinuePlayPanel(UIContinuePlayPanel.LoseReason.TimeLimit);
                            }
                        }
                    }
                }
            }

            return;
        }

        Coroutine showEndMinigameCoroutine;
        public void ShowEndMinigame(int playerWin)
        {                      
            if (showEndMinigameCoroutine != null)
            {
                StopCoroutine(showEndMinigameCoroutine);
            }
            showEndMinigameCoroutine = StartCoroutine(ShowEndMinigameCorutine(playerWin));
        }

        public IEnumerator ShowEndMinigameCorutine(int playerWin)
        {
            minigameEnded = true;
            ServerConnection.Instance.SetPendingMatch(ServerConnection.PendingMatch.Minigame);

            if (IsGameStarted())
            {
                if (playerWin == 3)
                {
                    gameStarted = false;

                    if (SoccerPromotions.Instance != null)
                        SoccerPromotions.Instance.UnlockUpdates();

                    Manager<DevicePerformanceEvaluator>.Get().SetEvaluation(false);
                    yield return new WaitForSeconds(1.2f);
                }

                while (stateData.ballPhysics.physicsEnabled)
                {                    
                    yield return null;
                }

                QuitGame();

                if (playerWin > 0)
                {
                    UIRoot.Instance.IngamePage.OpponentHits = 0;
                    ServerConnection.Instance.CurrentEndGameStatus.SetMatchWon(UIRoot.Instance.IngamePage.PlayerHits, 0);
                    if (GameManager.isInCareerMode)
                        GameManager.Instance.CurrentCareerStageData.starsWon = playerWin;
                }
                else
                {
                    ServerConnection.Instance.CurrentEndGameStatus.SetMatchLost(UIRoot.Instance.IngamePage.PlayerHits, 0);
                    if (GameManager.isInCareerMode)
                        GameManager.Instance.CurrentCareerStageData.starsWon = 0;
                }
                yield return GameManager.Instance.Reward();

                if (GameManager.isInCareerMode)
                {
                    ServerConnection.Instance.SendCareerSPEnded(playerWin, GameManager.Instance.CurrentCareerStageData.ID);
                
                    ServerConnection.Instance.RemovePendingMatch(ServerConnection.PendingMatch.Minigame);
                }
                
                UIManager.Instance.PopPopup();
                GameManager.Instance.OnChangingToPage("RewardPage", true);
                UIManager.Instance.GoToPage("RewardPage");
            }

            showEndMinigameCoroutine = null;
        }
        public void OnDisconnected()
        {
            if (showEndMinigameCoroutine != null)
            {
                StopCoroutine(showEndMinigameCoroutine);
                showEndMinigameCoroutine = null;
            }
        }
        #endregion

        #region Achievement
        /// <summary>
        /// Sends an AchievementEvent at the start of a match
        /// </summary>
        public void SendStartMatchAchievementEvent()
        {
            Dictionary<string, object> msg = new Dictionary<string, object>();

            msg.Add("tierNum", GameManager.Instance.CurrentTierId);
            msg.Add("tierMode", ((int)GameManager.Instance.CurrentGameplay));
            msg.Add("isFriendChallange", PlayWithFriendsManager.Instance.ChallengeActive);
            msg.Add("isInCareer", GameManager.isInCareerMode);

            AchievementsManager.Instance.AchievementEvent<match_start>(msg);
        }
        #endregion
    }
}
