using UnityEngine;
using UnityEngine.UI;
#if !UNITY_WEBGL
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.Security;
using ProtoBuf;
using ProtoBuf.Meta;
using System.Net.NetworkInformation;
using System;
using System.Security.Cryptography.X509Certificates;
using Ionic.Zlib;
using System.Xml.Linq;
using Soccer.Wall;


[AddComponentMenu("Basketball Stars/ServerConnection")]
public partial class ServerConnection : MonoBehaviour
{
    public string guestPrefix = "Guest";
    public string profileAvatarUrl = "/v1/user/";
    private bool DownloadConfigFilesActive = true;

    private const int PLATFORM_IOS = 0;
    private const int PLATFORM_ANDROID = 1;
    private const int PLATFORM_WEB = 2;
    private const int PLATFORM_AMAZON = 3;

    [NonSerialized]
    public float timeoutTime = 4;

    [NonSerialized]
    public bool isLoggingIn = true;
    ClientState state;
    bool serverReachable = true;

    private const bool kUseSSL = true;

    public ServerData.ServerCategory defaultServerCategory;
    public List<ServerData> serverDataList;
    Dictionary<ServerData.ServerCategory, ServerData> serverDataDictionary;

    private string updatedStatData = "none";

    public bool keepReconnectionOnShop = false;
    public bool keepReconnectionOnSpinAndWin = false;
    public bool isLoggingOut = false;
    public uint CompetitionId;

    [NonSerialized]
    public ServerData currentServerData;
    [NonSerialized]
    public string currentServerID;
    private string rndNumbReceived = string.Empty;
    private string prevUserId = string.Empty;

    public TaskExecutorScript TaskExecutorScriptRef;

    [NonSerialized]
    public bool isTimeOut;

    /// <summary>
    /// Indicate shots taken timeout arrived for player
    /// </summary>
    [NonSerialized]
    public bool shotsTimeoutArrivedPlayer;

    /// <summary>
    /// Indicate shots taken timeout arrived for opponent
    /// </summary>
    [NonSerialized]
    public bool shotsTimeoutArrivedOpponent;

    /// <summary>
    /// Indicate if the country code detection is processing
    /// </summary>
    [NonSerialized]
    public bool waitingLoginCountryCode;

    [NonSerialized]
    public bool isTimeoutExpired;

    [NonSerialized]
    public bool OpponentDisconnect;

    soccer.shot_taken pooledShot;
    float pooledShotRtt;

    UIManager uiMng;
    UILoadingPopup loadingPopup;
    UIMatchMakingPage uiMatchMakingPage;

    GameObject playerRef;

    LevelManager levelManager;

    object clientLock = new object();

    string currentHostId = "crnt_hst_id";
    string botMatchDataId = "bt_mt_dt_id";
    string minigameDataId = "mg_dt_id";

    bool shotOutcomeAlreadySent;
    bool playOfflineActive;
    bool multiplayerMatchWillStart;
    bool multiplayerMatchActive;
    bool connectedToServer;
    bool tryingConnecting;
    bool matchEnded;
    bool waitingForResults;
    bool extraTimeWindow;
    bool isInExtraTime;
    bool turnEndSent;
    bool aiTurnEndSent;
    bool ignoreNextExtraTimeMessage;
    bool unityAdsNewFlowEnabled;


    System.Guid meGuid;
    System.Guid oppGuid;
    float lastRTT_LERP;
    float lastRTT_Raw;
    float lastOpponentRTT_LERP = -1f;
    float lastOpponentRTT_Raw = -1f;
    float lerpRTTFactor = 0.5f;

    const float frequencyRTTTime = 1f; // How often to send ping heartbeat
    const int kPacketCompressTreshold = 80;
    const float kPingInterval = 30.0f;

    private Text tfDebug;

    bool threadLooping = true;
    protected TcpClient client;
    protected SslStream stream;
    protected BinaryReader reader;
    protected BinaryWriter writer;

    Thread networkThread;
    Coroutine ping_coroutine;
    Coroutine endTurn_coroutine;
    Coroutine watingForMatching_coroutine;
    Coroutine watingForSessionState_coroutine;

    private float waitingForMatchingTimer = -1f;

    private float timeMinimized = -1f;
    private bool resumeArrived = true;

    private bool rematchNegotiationReceived = false;
    private bool rematchNegotiationRequested = false;

    private int totalSendBytes;
    private float bpsTimer;
    private int lastSentCalculation;
    private int lastSentCalculationAvgTotal;
    private int totalSentTotal;
    private int totalSeconds;

    protected long endTurnTime = -1;
    protected float minWaitTime = 0.5f;

    private soccer.free_coins_bonus freeCoinsBonusData;
    private float freeCoinsBonusDataReceiveTime = -1f;

    private float freeSpinDataReceiveTime = -1f;
    private float freeSpinSecsUntilNext = -1f;

    private float competitionDataReceiveTime = -1f;
    private float competitionSecsUntilNext = -1f;

    private bool sessionStateArrived;
    private bool connectionHasFailed;

    private bool isWaitingForReconnection;
    private int retryReconnections = 4;
    private float retryTimer = 0.5f;

    private string retryFbToken = string.Empty;
    private bool canShowWelcomeBackBonus = true;

    /// <summary>
    /// The motivation behind the ques. Used for analytics.
    /// </summary>
    [NonSerialized]
    public string motivation = string.Empty;

    private string botMatchId = string.Empty;

    private Coroutine gameResultsDelayedCoroutine;
    private float lastApplicationPauseTime = -1;
    private float pauseLengthForNewSession = 300f;

    /// <summary>
    /// Contain what happen at game end
    /// </summary>
    [NonSerialized]
    public EndGameResult CurrentEndGameStatus = EndGameResult.None;

    public bool configurationNeedUpdate = false;
    public bool isUpdatingGuest = false;

    [NonSerialized]
    public bool exceptionCatched;

    private bool isInterstitialActive;

    [NonSerialized]
    public bool problemsWithNetwork;

    private OpponentConnectionState opponentConnectionState;

    private soccer.chat_message_notification chatMsgOutsideReward = null;
    private float chatMsgOutsideRewardTime = -1;

    private bool firstTimeWalls = true;
    private bool botShotTheBall;

    private bool sessionStateHasBeenReceived = false;
    private bool playerDataHasBeenReceived = false;

    private float matchDuration = 0f;

    // turn based
    protected float waitTimeForTurn = 0f;

    public float turnTimer = -1;

    private float fakeTurnTimer = -1;

    private float secondPassedDelayed = -1f;

    private float turnTimeoutGracePeriod = 1f;

    private Coroutine StartTurnReceivedDelayedCoroutine;


    [NonSerialized]
    public bool SkipFade = false;

    private System.DateTime lastPingSent = System.DateTime.MinValue;

    private int currentTurn = 0;
    private const float default_timeout = 10;

    private bool turnTimerActive = false;
    private float turnTime = 0;
    private bool updateData;

    private string currentUrl;
    Action<Texture2D, string> currentCallback;
    Action<string> currentFailedCallback;

    private List<UrlRequest> urlsQueue;


    private bool canLoginToServer = true;
    private int pingId_RTT = 0;
    private int pingResponseNotArrived = 0;
    private bool isUpgradingToFB;

    [NonSerialized]
    public bool retryConnection = false;
    public bool threadEndWhenInPause = false;

    private GameObject refereeBall;
    private string refereeShotOwner;

    public soccer.friends_activity FriendsActivityData;
    private WallData wallData;

    #region Property
    public bool CanAiShotForExtraTime
    {
        get
        {
            bool goodPartOfTurnPassed = TurnManager.Instance.RemainingTime > 0.5f;
            return !this.extraTimeWindow && goodPartOfTurnPassed;
        }
    }

    public ClientState CurrentState
    {
        get { return state; }
        set
        {
            state = value;
        }
    }
    public bool TurnEnded
    {
        get { return turnEndSent; }
        set { turnEndSent = value; }
    }

    public bool AITurnEnded
    {
        get { return aiTurnEndSent; }
        set { aiTurnEndSent = value; }
    }

    public bool IsMatchEnded
    {
        get { return matchEnded; }
    }

    public bool IsTimeExpired
    {
        get { return waitingForResults; }
    }

    public bool IsOffline
    {
        get { return playOfflineActive; }
    }

    public bool IsExtraTime
    {
        get { return isInExtraTime; }
    }

    public soccer.free_coins_bonus FreeCoinsBonusData
    {
        get
        {
            return freeCoinsBonusData;
        }
    }

    public float FreeCoinsBonusDataReceiveTime
    {
        get { return freeCoinsBonusDataReceiveTime; }
    }

    public float FreeSpinDataReceiveTime
    {
        get { return freeSpinDataReceiveTime; }
    }

    public float FreeSpinSecsUntilNext
    {
        get { return freeSpinSecsUntilNext; }
    }

    public float CompetitionDataReceiveTime
    {
        get { return competitionDataReceiveTime; }
    }

    public float CompetitionSecsUntilNext
    {
        get { return competitionSecsUntilNext; }
    }

    public bool ClientIsConnected
    {
        get
        {
            return ClientIsConnectedSafe();
        }
    }

    public bool UnityAdsNewFlowEanbled
    {
        get
        {
            return unityAdsNewFlowEnabled;
        }
    }

    #endregion

    private void Update()
    {
        if (IsMultiplayerMatchPlaying() )
        {
            this.UpdateTurnTimer();
        }
    }

    public void EndGame()
    {
        SendEndGame();

        if ((GameManager.BotEnabled && GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick) ||
           GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Tutorial)
        {
            this.EndTurnTimer();
        }

        StopAllCoroutines();
        ping_coroutine = StartCoroutine(ComputeRTTLoop());
    }

    public bool CanSendRequest()
    {
        return ClientIsConnectedSafe();
    }


    public void SendRequest(soccer.req r, bool isBot = false, bool avoidFakeServer = false)
    {
        if (!this.sessionStateArrived && r.type != soccer.req.type_enum.session_token_request)
        {
            return;
        }

        if (!ClientIsConnectedSafe() || exceptionCatched)
        {
            CatchExceptionEvent("Server connection lost", r.type.ToString());
            return;
        }

        if (GameManager.BotEnabled && !avoidFakeServer)
        {
            FakeServer.Instance.ReceiveMessages(r, isBot);
            return;
        }
        else
        {
            try
            {
                soccer.envelope envelope = AddEnvelope(r);
                basketballDTO.SerializeWithLengthPrefix(stream, envelope, typeof(soccer.envelope), PrefixStyle.Fixed32BigEndian, 0);
                stream.Flush();
            }
            catch (IOException)
            {
            }
            catch (System.Exception)
            {
            }
        }
    }

    private List<IConnectionStateListener> allConnectionStateListener;

    public void Subscribe(IConnectionStateListener connectionStateListener)
    {
        if (allConnectionStateListener == null)
        {
            allConnectionStateListener = new List<IConnectionStateListener>();
        }
        if (!allConnectionStateListener.Contains(connectionStateListener))
        {
            allConnectionStateListener.Add(connectionStateListener);
        }
    }

    public void Unsubscribe(IConnectionStateListener connectionStateListener)
    {
        if (allConnectionStateListener == null)
        {
            allConnectionStateListener = new List<IConnectionStateListener>();
        }
        else if (allConnectionStateListener.Contains(connectionStateListener))
        {
            allConnectionStateListener.Remove(connectionStateListener);
        }

    }

    private soccer.envelope AddEnvelope(soccer.req request)
    {
        MemoryStream strm = new MemoryStream();
        basketballDTO.Serialize(strm, request);

        long size = strm.Position;
        strm.Seek(0, SeekOrigin.Begin);

        byte[] buffer = new byte[size];
        int reads = strm.Read(buffer, 0, (int)size); // read the precompacted content

        if (buffer.Length > kPacketCompressTreshold)
        {
            byte[] compressed = ZlibStream.CompressBuffer(buffer);

            return new soccer.envelope()
            {
                compression_type = soccer.envelope.compression_type_enum.ZLIB,
                compressed_data = compressed,
                uncompressed_size = reads,
            };
        }

        return new soccer.envelope()
        {
            compression_type = soccer.envelope.compression_type_enum.NONE,
            uncompressed_data = request
        };
    }

    private soccer.req RemoveEnvelope(soccer.envelope envelope)
    {
        if (envelope.compression_type == soccer.envelope.compression_type_enum.NONE)
        {
            return envelope.uncompressed_data;
        }
        else
        {
            byte[] value = ZlibStream.UncompressBuffer(envelope.compressed_data);

            soccer.req v = new soccer.req();
            MemoryStream strm = new MemoryStream();
            strm.Write(value, 0, value.Length);
            strm.Seek(0, SeekOrigin.Begin);
            basketballDTO.Deserialize(strm, v, typeof(soccer.req));

            return v;
        }
    }

    private void Awake()
    {
        if (allConnectionStateListener == null)
        {
            allConnectionStateListener = new List<IConnectionStateListener>();
        }

        if (PluginsUtils.IsDevelopmentBuild())
        {
            CLIENT_VERSION = CLIENT_VERSION_ANDROID;
        }
        else
        {
            CLIENT_VERSION = Int32.Parse(PluginsUtils.GetVersionCode());
        }

        string token = PlayerPrefs.GetString("token_id", string.Empty);
        string realm = PlayerPrefs.GetString(realmID, string.Empty);
        if (token != string.Empty && realm != string.Empty)
        {
            soccer.create_session.realm_enum realmEnum = (soccer.create_session.realm_enum)Enum.Parse(typeof(soccer.create_session.realm_enum), realm);
            if (realmEnum == soccer.create_session.realm_enum.GUEST)
            {
                PlayerPrefs.SetString(tokenGuestID, token);
            }
            else
            {
                PlayerPrefs.SetString(tokenFBID, token);
            }
            PlayerPrefs.DeleteKey("token_id");
        }


        ServerConnection.Instance = this;
        GameObject.DontDestroyOnLoad(this.gameObject);

        this.serverDataDictionary = new Dictionary<ServerData.ServerCategory, ServerData>();
        this.serverDataDictionary.Add(ServerData.ServerCategory.Local, serverDataList[0]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.Development, serverDataList[1]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.Staging, serverDataList[2]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.Live, serverDataList[3]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.Test, serverDataList[4]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.Jaldetec, serverDataList[5]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.NVirginia, serverDataList[6]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.Gentile, serverDataList[7]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.Dalmenex, serverDataList[8]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.Lorledor, serverDataList[9]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.Renvedex, serverDataList[10]);
        this.serverDataDictionary.Add(ServerData.ServerCategory.Dev_db_nv, serverDataList[11]);

        BuildConfigurationHandling.SetupConfigs();

        defaultServerCategory = (ServerData.ServerCategory)Enum.Parse(typeof(ServerData.ServerCategory), BuildConfigurationHandling.ServerData.GetCurrentKey());
        currentServerData = serverDataDictionary[(ServerData.ServerCategory)Enum.Parse(typeof(ServerData.ServerCategory), PlayerPrefs.GetString(currentHostId, defaultServerCategory.ToString()))];

        this.ResetLastRequest();

        CurrentState = ClientState.Offline;
    }

    public void StartServer()
    {
        CurrentState = ClientState.Connecting;

        if (ping_coroutine != null)
        {
            StopCoroutine(ping_coroutine);
        }

        FindReferences();

        GameManager.Instance.ResetGameplay();

        connectionHasFailed = false;

        if (networkThread == null)
        {
            networkThread = new Thread(() =>
            {
                readExceptionOccurred = false;
                this.Connect();


                bool connectionIsSUccesSafe = ClientIsConnectedSafe();
                TaskExecutorScriptRef.ScheduleTask(new Task(() =>
                {
                    if (connectionIsSUccesSafe)
                    {
                        ClientConnectedCallback();
                    }
                    else
                    {
                        OnConnectionFailed();
                    }

                }));



                while (threadLooping && ClientIsConnectedSafe())
                {
                    try
                    {
                        soccer.envelope envelope = null;
                        if (ClientIsConnectedSafe())
                        {
                            envelope = new soccer.envelope();
                            basketballDTO.DeserializeWithLengthPrefix(stream, envelope, typeof(soccer.envelope), PrefixStyle.Fixed32BigEndian, 0);
                        }

                        if (envelope != null)
                        {
                            soccer.req response = RemoveEnvelope(envelope);

                            Task task = null;

                            if (response != null)
                            {
                                //Process StatData
                                if ((response.stat_data != "none") && (response.type == soccer.req.type_enum.game_starting ||
                                                                             response.type == soccer.req.type_enum.bot_match_start_response ||
                                                                             response.type == soccer.req.type_enum.get_referee_result ||
                                                                            response.type == soccer.req.type_enum.turn_start))
                                {
                                    task = new Task(() =>
                                    {
                                        UpdateStatData(response.stat_data);
                                    });

                                    TaskExecutorScriptRef.ScheduleTask(task);
                                }

                                switch (response.type)
                                {
                                    case global::soccer.req.type_enum.ping_response:
                                        task = new Task(() =>
                                        {

                                            UpdateRTT(response.pang_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.session_state_data:
                                        meGuid = new System.Guid(response.session_state_data.user_id);
                                        task = new Task(() =>
                                        {
                                            SessionStateReceived(response.session_state_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.server_time_response:
                                        task = new Task(() =>
                                        {
                                            ServerTimeReceived(response.server_timestamp);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.enter_game_queue_response:
                                        task = new Task(() =>
                                        {
                                            EnterGameQueueResultReceived(response.enter_game_queue_response_data, response.user_info_request_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.game_starting:
                                        task = new Task(() =>
                                        {
                                            GameStartingReceived(response.game_starting_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.game_started:
                                        task = new Task(() =>
                                        {
                                            GameStartedReceived(response.game_started_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.disconnect:
                                        task = new Task(() =>
                                        {
                                            ClientDisconnectReceived(response.disconnect_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.shot_taken:
                                        if (IsMultiplayerMatchPlaying())
                                        {
                                            task = new Task(() =>
                                            {
                                                OpponentShot(response.shot_taken_data, (float)response.rtt_data);
                                            });
                                        }
                                        else if (multiplayerMatchWillStart)
                                        {
                                            pooledShot = response.shot_taken_data;
                                            pooledShotRtt = (float)response.rtt_data;
                                        }
                                        break;
                                    case global::soccer.req.type_enum.shot_outcome:
                                        if (IsMultiplayerMatchPlaying() || CurrentState == ClientState.Playing)
                                        {
                                            task = new Task(() =>
                                            {
                                                OpponentShotOutcome(response.shot_outcome_data, (float)response.rtt_data);
                                            });
                                        }
                                        break;
                                    case global::soccer.req.type_enum.turn_start:
                                        if (CurrentState == ClientState.Playing)
                                        {
                                            task = new Task(() =>
                                            {
                                                this.StartTurnReceived(response.turn_start_data, (float)response.rtt_data, false);
                                            });
                                        }
                                        break;
                                    case global::soccer.req.type_enum.turn_time_out:
                                        if (IsMultiplayerMatchPlaying())
                                        {
                                            task = new Task(() =>
                                            {
                                                this.TurnTimeoutReceived(response.turn_timeout_data);

                                            });
                                        }
                                        break;
                                    case global::soccer.req.type_enum.extra_time_state_change:
                                        if (IsMultiplayerMatchPlaying())
                                        {
                                            task = new Task(() =>
                                            {
                                                this.ExtraTimeReceived(response.extra_time_data);

                                            });
                                        }
                                        break;
                                    case global::soccer.req.type_enum.time_out:
                                        if (IsMultiplayerMatchPlaying())
                                        {
                                            task = new Task(() =>
                                            {
                                                this.TimeOutReceived(response.time_out_data);
                                            });

                                        }
                                        break;
                                    case global::soccer.req.type_enum.game_ended:
                                        task = new Task(() =>
                                        {
                                            GameEndedReceived(response.game_ended_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.bot_match_start_response:
                                        task = new Task(() =>
                                        {
                                            BotMatchStartResponse(response.bot_match_start_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.bot_match_reward_response:
                                        task = new Task(() =>
                                        {
                                            BotMatchRewardResponse(response.bot_match_reward_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.career_status_update:
                                        task = new Task(() =>
                                        {
                                            CareerStatusUpdateReceived(response.career_status_update_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.career_reward:
                                        task = new Task(() =>
                                        {
                                            CareerRewardReceived(response.career_reward_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.career_friend_progress:
                                        task = new Task(() =>
                                        {
                                            CareerFriendProgressReceived(response.career_friends_progress_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.user_info_response:
                                        task = new Task(() =>
                                        {
                                            UserInfoReceived(response.user_info_response_data, response.user_info_request_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.get_leaderboard_response:
                                        task = new Task(() =>
                                        {
                                            LeaderboardReceived(response.get_leaderboard_response_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.user_info_update:
                                        task = new Task(() =>
                                        {
                                            UserInfoUpdated(response.user_info_update_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.get_friend_response:
                                        task = new Task(() =>
                                        {
                                            PlayWithFriendsManager.Instance.FriendsResponseReceived(response.get_friend_response_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.new_referee_data:
                                        task = new Task(() =>
                                        {
                                            this.RefereeRequestReceived(response.referee_request_data);
                                        });

                                        break;
                                    case global::soccer.req.type_enum.new_referee_goalkeeper_data:
                                        task = new Task(() =>
                                        {
                                            this.RefereeRequestGoalkeeperReceived(response.referee_request_goalkeeper_data);
                                        });
                                        break;

                                    case global::soccer.req.type_enum.friend_online_response:
                                        task = new Task(() =>
                                        {
                                            FriendOnlineInfoReceived(response.friend_online_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.friends_activity_response:
                                        task = new Task(() =>
                                        {
                                            FriendsActivityReceived(response.friends_activity_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.collect_free_coins_response:
                                        task = new Task(() =>
                                        {
                                            ReceiveFreeCoinsResponse(response.collect_free_coins_response_data);
                                        });
                                        break;
                                    case ((global::soccer.req.type_enum.bag_response)):

                                        task = new Task(() =>
                                        {
                                            ReceiveBagResponse(response.bag_response_data);
                                        });
                                        break;
                                    case ((global::soccer.req.type_enum.spin_response)):

                                        task = new Task(() =>
                                        {
                                            SpinResponse(response.spin_response_data);
                                        });
                                        break;
                                    case ((global::soccer.req.type_enum.daily_bonus_trigger_event)):
                                        task = new Task(() =>
                                        {
                                            DailyBonusTriggerEvent();
                                        });
                                        break;
                                    case global::soccer.req.type_enum.user_configuration_changed:
                                        task = new Task(() =>
                                        {
                                            ConfigurationChangedReceived(response.configuration_changed_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.multi_server_upgrade_guest_response:
                                        task = new Task(() =>
                                        {
                                            UpgradeGuestResponse(response.upgrade_guest_response_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.solid_network_info:
                                        task = new Task(() =>
                                        {
                                            MinimizeGameReceived(response.minimize_game_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.chat_message_notification:
                                        task = new Task(() =>
                                        {
                                            OnChatReceived(response.chat_message_notification_data, false);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.purchase_product_response:
                                        task = new Task(() =>
                                        {
                                            PurchaseProductResponse(response.purchase_product_response_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.opaque_content_purchase_response:
                                        task = new Task(() =>
                                        {
                                            PurchaseOtherResponse(response.purchase_other_response_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.validate_transaction_response:
                                        task = new Task(() =>
                                        {
                                            ReceiveValidateTransactionResult(response.validate_transaction_response_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.match_request:
                                        task = new Task(() =>
                                        {
                                            MatchRequestReceived(response.match_request_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.match_request_declined:
                                        task = new Task(() =>
                                        {
                                            RematchDeclinedReceived(response.match_request_declined_data);
                                        });
                                        break;

                                    case global::soccer.req.type_enum.gift_action_response:
                                        task = new Task(() =>
                                        {
                                            GiftingManager.Instance.GiftResponseReceived(response.gift_action_response_data);
                                        });
                                        break;

                                    case global::soccer.req.type_enum.gift_action_request:
                                        task = new Task(() =>
                                        {
                                            GiftingManager.Instance.OnGiftReceived(response.gift_action_request_data);
                                        });
                                        break;

                                    case global::soccer.req.type_enum.update_state:
                                        task = new Task(() =>
                                        {
                                            UpdateStateReceived(response.update_state_data);
                                        });
                                        break;

                                    case global::soccer.req.type_enum.update_client_state:
                                        task = new Task(() =>
                                        {
                                            UpdateClientStateReceived(response.update_client_state_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.goalkeeper_outcome:
                                        task = new Task(() =>
                                        {
                                            OpponentPlunge(response.goalkeeper_outcome_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.lucky_ball_event:
                                        task = new Task(() =>
                                        {
                                            LuckyBallEventReceived(response.lucky_ball_data.is_player);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.start_timed_bag_for_slot_response:
                                        task = new Task(() =>
                                        {
                                            ReceivedStartTimedBagResponse(response.start_timed_bag_for_slot_response_field);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.open_timed_bag_for_slot_response:
                                        task = new Task(() =>
                                        {
                                            ReceivedOpenReadyTimedBagResponse(response.open_timed_bag_for_slot_response_field);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.open_timed_bag_for_product_response:
                                        task = new Task(() =>
                                        {
                                            ReceivedOpenWaitingTimedBagResponse(response.open_timed_bag_for_product_response_field);
                                        });

                                        break;

                                    case global::soccer.req.type_enum.shop_card_update:
                                        task = new Task(() =>
                                        {
                                            this.ReceivedShopCardsUpdate(response.shop_card_data);
                                        });

                                        break;
                                    case global::soccer.req.type_enum.solid_data:
                                        task = new Task(() =>
                                        {
                                        });
                                        break;
                                    case global::soccer.req.type_enum.new_achievement_response:
                                        task = new Task(() =>
                                        {
                                            NewAchievementResponseReceived(response.new_achievement_response_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.achievement_reward_response:
                                        task = new Task(() =>
                                        {
                                            RewardAchievementResponseReceived(response.achievement_reward_response_data);
                                        });

                                        break;
                                    case global::soccer.req.type_enum.opponent_left:
                                        task = new Task(() =>
                                        {
                                            OpponentLeaveReceived();
                                        });
                                        break;
                                    case soccer.req.type_enum.cup_event_status_update:
                                        task = new Task(() =>
                                        {
                                            OnSpecialEventUpdate(response.cup_event_status_update_data);
                                        });
                                        break;

                                    case soccer.req.type_enum.seasonal_leaderboard_result:
                                        task = new Task(() =>
                                        {
                                            SpecialEventAwardResponse(response.seasonal_leaderboard_result_data);
                                        });
                                        break;

                                    case ((global::soccer.req.type_enum.bag_for_seasonal_leaderboard_award)):
                                        task = new Task(() =>
                                        {
                                            OnSpecialEventReward(response.bag_response_data);
                                        });
                                        break;

                                    case soccer.req.type_enum.seasonal_leaderboard_response:
                                        task = new Task(() =>
                                        {
                                            SeasonalLeaderboardResponse(response.seasonal_leaderboard_response_data);
                                        });
                                        break;

                                    case soccer.req.type_enum.seasonal_leaderboard_country_response:
                                        task = new Task(() =>
                                        {
                                            SeasonalLeaderboardTopContributorsResponse(response.seasonal_leaderboard_country_response_data);
                                        });
                                        break;

                                    case global::soccer.req.type_enum.video_ads_reset_progressive_response:
                                        task = new Task(() =>
                                        {
                                            OnVideoAdsResetProgressiveResponse(response.video_ads_reset_progressive_response_data);
                                        });
                                        break;

                                    case global::soccer.req.type_enum.video_ads_response:
                                        task = new Task(() =>
                                        {
                                            OnVideoAdsResponse(response.video_ads_response_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.video_ads_token_response:
                                        task = new Task(() =>
                                        {
                                            OnVideoAdsTokenResponse(response.video_ads_token_response_data);
                                        });
                                        break;
                                    case global::soccer.req.type_enum.client_trigger_response:
                                        task = new Task(() =>
                                        {
                                            this.OnTriggerResponse(response.client_trigger_response_data);

                                        });
                                        break;
                                    case global::soccer.req.type_enum.minigame_response:
                                        task = new Task(() =>
                                        {
                                            this.ReceiveMinigameResponse(response.minigame_response_data);

                                        });
                                        break;
                                    case global::soccer.req.type_enum.lucky_shot_update_response:
                                        task = new Task(() =>
                                        {
                                            this.ReceiveLuckyShotUpdateResponse(response.lucky_shot_update_response_data);

                                        });
                                        break;
                                    default:
                                        break;
                                }
                            }
                            if (task != null)
                            {
                                TaskExecutorScriptRef.ScheduleTask(task);
                            }
                        }

                    }
                    catch (ObjectDisposedException)
                    {
                    }
                    catch (IOException)
                    {
                    }
                    catch (System.Exception e)
                    {
                        readExceptionOccurred = true;
                        Task task = new Task(() =>
                        {
                            CatchExceptionEvent("2 -> message" + e.Message, "writing stream");
                        });
                        TaskExecutorScriptRef.ScheduleTask(task);
                    }

                }

                if (client != null)
                {

                    Close(false);
                }

                TaskExecutorScriptRef.ScheduleTask(new Task(OnThreadEnded));


            });
            networkThread.IsBackground = true;
            networkThread.Start();
        }
        else
        {
            threadLooping = false;
        }
    }

    private void OnTriggerResponse(soccer.client_trigger_response client_trigger_response_data)
    {
        if (Manager<ClientTriggersManager>.Get() != null)
        {
            Manager<ClientTriggersManager>.Get().ReceiveAckFromServer(client_trigger_response_data.uid);
        }
    }

    private void ServerTimeReceived(ulong server_timestamp)
    {
        if (server_timestamp > 0)
        {
            PlayerData.Instance.SyncClientAndServerTime(server_timestamp);
        }
    }

    public void DisconnectFromServer()
    {
        Close(true);
        tryingConnecting = false;
    }


    private static Task mq;
    private static Task mr;
}


#endif
