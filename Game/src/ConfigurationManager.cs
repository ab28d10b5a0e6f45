/*
 * Decides at startup which configuration files the game runs on, gets them into memory and hands
 * the parsed result to the other managers. Start runs LoadLatestVersionFile. That coroutine
 * compares a remote version number with the one saved in PlayerPrefs, then either asks
 * ConfigurationDownloader for a new set, reuses the files already in persistentDataPath, or first
 * writes the built-in TextAssets there. ConfigurationDownloader reports each loaded file through
 * events, and the handlers set a done flag and an error flag for each file. Once every done flag
 * is set, CheckAndGoToParsing either falls back to the built-in files or runs ProcessConfigFile,
 * which parses, notifies managers, stores the version and sets dataReady.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml.Serialization;
using DALTETEC.JSON;
using UnityEngine;
using UnityEngine.Networking;
using Soccer;



public partial class ConfigurationManager : MonoBehaviour {
	/// <summary>
	/// Version number of the built-in configuration files. Remote versions below it are raised to
	/// it, and LoadLatestVersionFile uses it as the saved version when PlayerPrefs holds none.
	/// </summary>
	const int DEFAULT_LATEST = 32;
    /// <summary>
    /// Version assigned on a local server. That path then calls ProceedWithoutDownloading(true),
    /// which sets the version back to DEFAULT_LATEST.
    /// </summary>
    const int DEFAULT_LATEST_LOCAL = 1001;
    const bool ALWAYS_USE_BUILT_IN_FILES = false;
    const bool LOCAL_SERVER_ALWAYS_USE_BUILT_IN_FILES = true;
	const bool SHOW_UPDATE_CONFIG_GFX = true;

	/// <summary>
	/// File names under Application.persistentDataPath. CheckMissingFiles checks all four, but
	/// LoadConfigFilesInRAM requests every one except LOCALIZATION_FILE.
	/// </summary>
	const string VALUE_MAP_FILE = "ValueMap.json";
	const string GAME_CONFIG_FILE = "GameConfiguration.json";
	const string LOCALIZATION_FILE = "translations.xml";
	const string TREAT_AB_TEST_FILE = "TreatABTestConfiguration.xml";

    /// <summary>
    /// Fetched from the configuration base URL by LoadServerDownInfoFile and never written to disk.
    /// </summary>
    const string SERVER_DOWN_INFO_FILE = "ServerDownInfo.json";

    /// <summary>
    /// PlayerPrefs key holding the version last parsed by ProcessConfigFile, or the value set by
    /// OverrideUsedConfigurationVersion.
    /// </summary>
    private string latestVersionId = "k_lstvrs_cnf";

	/// <summary>
	/// Raw A/B test text, filled by OnOnTextFileLoaded and returned unchanged by
	/// GetTreatABTestRawTextData.
	/// </summary>
	private string treatABTestString = string.Empty;

	/// <summary>
	/// Name of the remote file holding the latest version number. It is read again from
	/// BuildConfigurationHandling on every CheckConfigurationFile call.
	/// </summary>
	private string currentLatestFile;
	/// <summary>
	/// Built-in copies that ProceedWithoutDownloading(true) writes to disk. All four must be
	/// assigned, because their bytes are read without a null check.
	/// </summary>
	public TextAsset testConfigurationFile;
	public TextAsset testValueMapFile;
	public TextAsset testLocalizationFile;
	public TextAsset testTreatABTestConfigFile;

    [System.NonSerialized]
    public ServerDownInfo serverDownInfo;

    private WWW valueMapRequest;
	private WWW configRequest;
	private WWW localizationRequest;
	private WWW treatABTestConfigRequest;
	/// <summary>
	/// oldConfigVersion keeps the previous value when a remote version is read. latestConfigVersion
	/// is the value ProcessConfigFile stores under latestVersionId.
	/// </summary>
	int oldConfigVersion = DEFAULT_LATEST;
	int latestConfigVersion = DEFAULT_LATEST;
	/// <summary>
	/// Top-level "valueMap" and "gameConfig" dictionaries of the JSON files, null until the
	/// matching load succeeds. ParseClientEventTriggers reads latestConfiguration without a null
	/// check, so the game config must be loaded first.
	/// </summary>
	private Dictionary<string, object> latestValueMap;
	private Dictionary<string, object> latestConfiguration;

	/// <summary>
	/// Cleared in Start and set only at the end of ProcessConfigFile, so polling it tells whether a
	/// full parse has finished.
	/// </summary>
	[HideInInspector]
	public bool dataReady = false;
	[HideInInspector]
	public bool abTestedDataReady = false;

	/// <summary>
	/// Each file has two flags. The done flag means a load attempt has reported back, successful or
	/// not. The error flag means it failed or lacked the expected content. CheckAndGoToParsing
	/// waits for every done flag, then checks every error flag.
	/// </summary>
	private bool valueMapDownloaded = false;
	private bool gameConfigDownloaded = false;
	private bool localizationDownloaded = false;
	private bool treatABTestConfigDownloaded = false;
	/// <summary>
	/// Tells ProcessConfigFile that a new or rewritten set is being parsed, which restarts the game
	/// and is passed to SoccerPromotions. It is cleared after each parse.
	/// </summary>
	private bool newDownload = false;
	private bool valueMapError = false;
	private bool gameConfigError = false;
	private bool localizationError = false;
	private bool treatABTestConfigError = false;

	private Dictionary<string, Dictionary<string, object>> promoDictionary;

	Dictionary<string, object> generalDictionary;
	Dictionary<string, object> socialDictionary;
	Dictionary<int, Dictionary<string, object>> progressDictionary;
	Dictionary<int, Dictionary<string, object>> leaguesDictionary;
	Dictionary<string, Dictionary<string, object>> leaderboardPrizeDictionary;
	Dictionary<string, ProductData> productsDictionary;
	Dictionary<int, OtherProductData> otherProductsDictionary;
	Dictionary<int, OtherProductData> otherProductsDictionaryByProductId;
	private Dictionary<string, string> careerSnapsPackages;
	List<ShopSectionData> shopSectionsList;
	Dictionary<int, BallJsonData> ballsJsonsDictionary;
	Dictionary<int, CharacterCustomizationJsonData> customItemDict;
	Dictionary<int, CustomizationItemGroupJsonData> cusomItemGroupDict;
	Dictionary<int, CustomizationItemTypeJsonData> customItemTypeDict;
	Dictionary<int, CustomizationBotConfiguration> botConfigurationData;
	Dictionary<int, BagData> bagsDictionary;
	Dictionary<int, TimedBagData> timedBagsDictionary;
	Dictionary<string, object> creditsDictionary;
	Dictionary<VideoAdsData.VideoAdsType, VideoAdsData> videoAdsDatas;
	Dictionary<string, Dictionary<string, string>> languageDictionary;
	private List<Achievement> parsedAchiList;
	private Dictionary<int, SpecialEventDescription> eventsData;
	private Dictionary<int, LuckyShotData> luckyShotDataById;
	private Dictionary<int, LuckyShotPrize> luckyShotPrizeById;
	private Dictionary<string, CupTypeDescription> cupTypesData;
	private List<Skill> skillList;

	private List<string> extraProductsList;
	private Dictionary<string, Dictionary<string, object>> extraProductsDictionary;
	private Dictionary<Soccer.Targets.TargetType, TargetData> targetsDictionary;

	private List<int> versionMatrixList;
	/// <summary>
	/// Recreated empty at the start of every ProcessConfigFile. Its count after the parsers decides
	/// between LoadRequest and SetNoNewRequests.
	/// </summary>
	private List<string> customizationAssetBundlePackNames;

	public UIShower updateConfigGfx;

    List<SpinAndWinData.SpinPrize> spinPrizes;
    List<SpinAndWinData.SpinPrize> spinPrizesFree;
    Dictionary<int, SpinAndWinData.SpinPrizeProbability> spinPrizeProbabilities;
    Dictionary<int, SpinAndWinData.SpinPrizeProbability> spinPrizeProbabilitiesFree;
    int spinPrizeMaxCat;
    int spinPrizeFreeMaxCat;

    /// <summary>
    /// Inspector list of promo systems. Awake moves it into m_kPromoSystems and drops the array, so
    /// it must be non-null, and each PromoSystemID must be unique or Dictionary.Add throws.
    /// </summary>
    [SerializeField]
    private PromoSystemData[] PromoSystems = null;
    /// <summary>
    /// Keyed by PromoSystemID. Each entry's file on disk is PromoTextAsset.name plus ".xml", and
    /// its Downloaded and Error flags take part in the same readiness checks as the fixed files.
    /// </summary>
    private Dictionary<string, PromoSystemData>     m_kPromoSystems = new Dictionary<string, PromoSystemData>();
    
	/// <summary>
	/// Assigned in Start, so Instance stays null until this component's Start has run.
	/// </summary>
	protected static ConfigurationManager instance;

	/// <summary>
	/// Penalty kicks use the FK height (0.36 by default); every other game type uses the SR height
	/// (0.53 by default).
	/// </summary>
	public float GetParsedHeightForDirectShot(Soccer.GameplayManager.GameType gameType) {
		if (gameType ==  Soccer.GameplayManager.GameType.PenaltyKicks) {
			return heightForDirectShotFK;
		} else {
			return heightForDirectShotSR;
		}
	}

	public Dictionary<int, TierData> tiersData;
	private float heightForDirectShotSR = 0.53f;
	private float heightForDirectShotFK = 0.36f;

	private int promotionPopupCooldownTime;

	private float maxTimeForLoadInRam;

    private int? getMaxPingInactivityTime = null;
    private int? getMinPingInactivityTime = null;

    private int wheelItemOnFirstSectionRandomMin = 2;
    private int wheelItemOnFirstSectionRandomMax = 3;
    private int wheelItemOnFirstSectionFreeRandomMin = 2;
    private int wheelItemOnFirstSectionFreeRandomMax = 3;

    #region  Bot replay chance parameters

    private float botReplayChanceBase = -1;
    private float botReplayChanceIncremented = -1;
    private int maxConcurrentImageRequests = -1;

    #endregion

    #region Incremental Price configuration
    Dictionary<int, Dictionary<string, List<IncrementalPriceData>>> incrementalPriceDatas = new Dictionary<int, Dictionary<string, List<IncrementalPriceData>>>();
    #endregion

    #region SeasonalCountryLeaderboard
    private List<string> seasonalCountryLeaderboard;
    #endregion

    #region AISkills parameters
    private Dictionary<string, AISkillsStrikerSR> AISkillsStrikerSR_Dictionary;
    private Dictionary<string, AISkillsStrikerFK> AISkillsStrikerFK_Dictionary;
    private Dictionary<string, AISkillsGoalkeeper> AISkillsGoalkeeper_Dictionary;
    #endregion

    #region LagParams
    /// <summary>
    /// Lag tuning values. Awake fills in defaults with every feature disabled, and
    /// ProcessConfigFile later calls ParseLagParams.
    /// </summary>
    [Serializable]
    public struct LagParamsStruct
    {
        // InputLag

        public bool InputLagEnabled;
        public float InputLagMaxRTT;
        public float InputLagMinRTT;

        // BallInputLag AD

        public bool BallInputLagAttackerDefenderEnabled;
        public float BallInputLagAttackerDefenderThreshold;
        public float BallInputLagAttackerDefenderBigThreshold;
        public float BallInputLagAttackerDefenderFactor;
        public float BallInputLagAttackerDefenderBigFactor;

        // BallInputLag Shooting

        public bool BallInputLagShootingEnabled;
        public float BallInputLagShootingLastShotWindow;
        public float BallInputLagShootingRTTLerpedAvg;
        public float BallInputLagShootingFactor;

        // StealInputLag

        public bool StealInputLagEnabled;
        public float StealInputLagThreshold;
        public float StealInputLagFactor;
    }
    public LagParamsStruct LagParams;
    #endregion

    public bool DisableCameraFix;

	/// <summary>
	/// Awake runs before Start. The downloader handlers are therefore attached before
	/// LoadLatestVersionFile can start any load, so no load result goes unheard.
	/// </summary>
	void Awake () {
        Manager<ConfigurationDownloader>.Get().OnUpdateSuccess += OnOnUpdateSuccess;
        Manager<ConfigurationDownloader>.Get().OnUpdateFailed += OnOnUpdateFailed;
        Manager<ConfigurationDownloader>.Get().OnJsonFileLoaded += OnOnJsonFileLoaded;
        Manager<ConfigurationDownloader>.Get().OnTextFileLoaded += OnOnTextFileLoaded;

        for (int n = 0; n < PromoSystems.Length; ++n)
        {
            m_kPromoSystems.Add(PromoSystems[n].PromoSystemID, PromoSystems[n]);
        }
        // The dictionary now holds the same PromoSystemData references, so the serialized array is
        // released.
        Array.Clear(PromoSystems, 0, PromoSystems.Length);
        PromoSystems = null;

        LagParams = new LagParamsStruct();
        LagParams.InputLagEnabled = false;
        LagParams.InputLagMaxRTT = 320f;
        LagParams.InputLagMinRTT = 300f;

        LagParams.BallInputLagAttackerDefenderEnabled = false;
        LagParams.BallInputLagAttackerDefenderThreshold = 250f;
        LagParams.BallInputLagAttackerDefenderBigThreshold = 350f;
        LagParams.BallInputLagAttackerDefenderFactor = 0.85f;
        LagParams.BallInputLagAttackerDefenderBigFactor = 0.835f;

        LagParams.BallInputLagShootingEnabled = false;
        LagParams.BallInputLagShootingLastShotWindow = 2.5f;
        LagParams.BallInputLagShootingRTTLerpedAvg = 220f;
        LagParams.BallInputLagShootingFactor = 1.12f;

        LagParams.StealInputLagEnabled = false;
        LagParams.StealInputLagThreshold = 300f;
        LagParams.StealInputLagFactor = 0.1f;
    }

    // Use this for initialization
    void Start () {
		// Read here and again in CheckConfigurationFile, so a later check picks up a changed file
		// name.
		currentLatestFile = BuildConfigurationHandling.LatestFileNameData.GetCurrentValue ();

		// Must be set before InitializeConfigurationFile, which calls through Instance.
		instance = this;

		dataReady = false;
		abTestedDataReady = false;

		InitializeConfigurationFile ();
	}

	/// <summary>
	/// Public entry that reruns the whole check. It goes through Instance, so it throws a
	/// NullReferenceException if called before any Start has set it.
	/// </summary>
	public void InitializeConfigurationFile() {
		Instance.CheckConfigurationFile ();
	}

    public bool CheckMissingFiles()
    {
        // Returns true as soon as one of the four fixed files or one promo XML is absent from
        // persistentDataPath. Only existence is checked, not content.
        bool result = false;
        List<string> fileNames = new List<string>()
        {
            VALUE_MAP_FILE,
            GAME_CONFIG_FILE,
            LOCALIZATION_FILE,
            TREAT_AB_TEST_FILE
        };
        foreach (var sys in m_kPromoSystems)
        {
            fileNames.Add(sys.Value.PromoTextAsset.name + ".xml");
        }
        foreach (var fileName in fileNames)
        {
            if (!CheckFileDownloaded(fileName))
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public bool CheckFileDownloaded(string fileName)
    {
        string filePath = Path.Combine(Application.persistentDataPath, fileName);
        return File.Exists(filePath);
    }

    public void CheckExistOnDrive(TextAsset asset, string filename)
    {
        // Writes the asset's bytes only when no file of that name exists yet, so an existing file
        // is never overwritten.
        FileInfo fi = new FileInfo(Path.Combine(Application.persistentDataPath, filename));
        if (fi != null && !fi.Exists)
        {
            SaveFile(asset.bytes, filename);
        }
    }

    /// <summary>
    /// Starts the version check as a coroutine. Results arrive later through the downloader events,
    /// not as a return value.
    /// </summary>
    public void CheckConfigurationFile() {

		currentLatestFile = BuildConfigurationHandling.LatestFileNameData.GetCurrentValue ();
		StartCoroutine(LoadLatestVersionFile ());
	}
		
	/// <summary>
	/// Takes one of three paths. A local server, or a failed or non-numeric remote version, goes to
	/// ProceedWithoutDownloading. A newer remote version or missing files start a full download. An
	/// unchanged version reuses the saved files.
	/// </summary>
	IEnumerator LoadLatestVersionFile () {
        // Local servers skip the remote check and always rewrite the built-in files.
        if (IsLocalServer(ServerConnection.Instance.currentServerData.category))
        {
            latestConfigVersion = DEFAULT_LATEST_LOCAL;
            newDownload = true;
            ProceedWithoutDownloading(true);
            yield break;
        }

        // The remote "latest" file must hold only an integer. Any other content is handled like
        // a failed request, so the saved files are used.
        WWW latestRequest = new WWW (BuildConfigurationHandling.ConfigurationData.GetCurrentValue() + "/" + currentLatestFile);
		IsUploadingConfig = true;
		yield return latestRequest;
		// The saved version, or DEFAULT_LATEST when nothing has been stored yet.
		int latestDownloadedVersion = PlayerPrefs.GetInt(latestVersionId, DEFAULT_LATEST);
		int parsedLatestVersion;
		if (latestRequest.error == null && int.TryParse (latestRequest.text, out parsedLatestVersion)) {
			oldConfigVersion = latestConfigVersion;
			latestConfigVersion = parsedLatestVersion;
			// Computed before the clamp below. Example: saved 40 and remote 45 give true, and
			// version 45 is downloaded. Saved 40 and remote 20 give false, and the version is
			// raised to 32.
			bool isNewerVersion = latestDownloadedVersion < latestConfigVersion;
			bool filesMissing = CheckMissingFiles();
			if (DEFAULT_LATEST > latestConfigVersion) {
				latestConfigVersion = DEFAULT_LATEST;
			}
			// Missing files at the floor version are restored from the built-in assets instead of
			// downloaded. Example: nothing saved (read as 32), remote 30 raised to 32, no files on
			// disk, so the built-ins are written.
			if (filesMissing && latestConfigVersion == DEFAULT_LATEST) {
				newDownload = true;
				ProceedWithoutDownloading(true);
			}
			else if (isNewerVersion || filesMissing) {
				// For a new set, the waiting panel and update graphic are shown and the five
				// download managers' manifests are invalidated. All done flags are reset so
				// CheckAndGoToParsing waits for every file of the new set. The outcome arrives
				// through OnOnUpdateSuccess or OnOnUpdateFailed.
				if (UIRoot.Instance != null)
					UIRoot.Instance.ShowWaitingPanel(LocalizationManager.Instance.GetLocaleString("update_config_file"), true, 0);
				CustomizationDownloadsManager.Get().InvalidateManifest();
				TiersAndStadiumsDownloadsManager.Get().InvalidateManifest();
                CareerSnapsDownloadsManager.Get().InvalidateManifest();
                SpecialEventsDownloadsManager.Get().InvalidateManifest();
                OfficialKitsDownloadsManager.Get().InvalidateManifest();

                IsUploadingConfig = true;
				ResetFilesDownloadState ();
				if (updateConfigGfx != null) {
					updateConfigGfx.Show();
				}
				newDownload = true;
				Manager<ConfigurationDownloader>.Get().DownloadNewConfiguration(latestConfigVersion);
				
			}
			else {
                // Same version as saved: the stored version is kept and the files on disk are
                // reused without being rewritten.
                latestConfigVersion = latestDownloadedVersion;
                newDownload = false;
				ProceedWithoutDownloading (false);
                if (UIRoot.Instance != null)
					UIRoot.Instance.RemoveWaitingPanel ();
            }
            
		} else {
			// Failed request or non-integer text. The built-ins are written only when the saved
			// version is below 32. With nothing saved, the default 0 counts as below, so a first
			// run without network still gets files on disk.
			latestConfigVersion = latestDownloadedVersion;
			bool forceSaveFile = PlayerPrefs.GetInt(latestVersionId, 0) < DEFAULT_LATEST;
			newDownload = forceSaveFile;
			ProceedWithoutDownloading(forceSaveFile);
			if (UIRoot.Instance != null)
				UIRoot.Instance.RemoveWaitingPanel ();
		}
	}

    /// <summary>
    /// Clears every done and error flag, each promo system's included, so readiness is judged anew
    /// for the next round of loads.
    /// </summary>
    private void ResetFilesDownloadState()
    {
        valueMapDownloaded = false;
        valueMapError = false;
        gameConfigDownloaded = false;
        gameConfigError = false;
        localizationDownloaded = false;
        localizationError = false;
        treatABTestConfigDownloaded = false;
        treatABTestConfigError = false;
        foreach (var sys in m_kPromoSystems)
        {
            sys.Value.Downloaded = false;
            sys.Value.Error = false;
        }
    }

    /// <summary>
    /// With forceSaveFile, the built-in assets overwrite the files on disk and the version becomes
    /// DEFAULT_LATEST. Loading into memory is skipped only when every file has already reported in
    /// without errors.
    /// </summary>
    private void ProceedWithoutDownloading(bool forceSaveFile)
    {
        if (forceSaveFile)
        {
            SaveFile(testValueMapFile.bytes, VALUE_MAP_FILE);
            SaveFile(testConfigurationFile.bytes, GAME_CONFIG_FILE);
            SaveFile(testLocalizationFile.bytes, LOCALIZATION_FILE);
            SaveFile(testTreatABTestConfigFile.bytes, TREAT_AB_TEST_FILE);
            foreach (var sys in m_kPromoSystems)
            {
                SaveFile(sys.Value.PromoTextAsset.bytes, sys.Value.PromoTextAsset.name + ".xml");
            }
            this.latestConfigVersion = DEFAULT_LATEST;
        }
        IsUploadingConfig = false;
        if (!ConfigurationFilesAreReady() || AreThereErrorsInConfigurationFiles())
        {
            LoadConfigFilesInRAM();
        }
    }

    private void LoadConfigFilesInRAM()
    {
        // The localization file isn't requested here, so its flag is set directly; otherwise
        // ConfigurationFilesAreReady could never become true.
        localizationDownloaded = true;
        // The first argument comes back as the id in the event args. Text results are matched by
        // it in OnOnTextFileLoaded, JSON results by file name.
        Manager<ConfigurationDownloader>.Get().LoadJsonConfigurationFile("valueMap", VALUE_MAP_FILE);
        Manager<ConfigurationDownloader>.Get().LoadJsonConfigurationFile("gameConfig", GAME_CONFIG_FILE);
        Manager<ConfigurationDownloader>.Get().LoadTextConfigurationFile("abTest", TREAT_AB_TEST_FILE);
        foreach(var sys in m_kPromoSystems)
        {
            Manager<ConfigurationDownloader>.Get().LoadTextConfigurationFile(sys.Value.PromoSystemID, sys.Value.PromoTextAsset.name + ".xml");
        }
    }

	/// <summary>
	/// A finished download is loaded through the same LoadConfigFilesInRAM path as saved files.
	/// </summary>
	void OnOnUpdateSuccess (object sender, EventArgs e)
	{
        if (updateConfigGfx != null)
        {
            updateConfigGfx.Hide();
        }
		LoadConfigFilesInRAM();
	}

	/// <summary>
	/// On a failed download the built-in assets are written and loaded, replacing whatever set was
	/// on disk.
	/// </summary>
	void OnOnUpdateFailed (object sender, EventArgs e)
	{
		if (updateConfigGfx != null) {
			updateConfigGfx.Hide();
		}
        ProceedWithoutDownloading(true);
	}

    void OnOnJsonFileLoaded(object sender, ConfigurationDownloader.OnJsonFileLoadedEventArgs e)
    {
		// The done flag is set and an error assumed until the content proves valid. A failed load,
		// or a file without a dictionary under "valueMap", stays in error.
		if (e.fileName.Equals(VALUE_MAP_FILE))
        {
			valueMapDownloaded = true;
			valueMapError = true;
			if (e.success)
            {
				latestValueMap = e.fileContent.ContainsKey("valueMap") ? e.fileContent["valueMap"] as Dictionary<string, object> : null;
                if (latestValueMap != null)
                    valueMapError = false;
            }
        }
        else if (e.fileName.Equals(GAME_CONFIG_FILE))
        {
			// Same rule as the value map, using the "gameConfig" key.
			gameConfigDownloaded = true;
			gameConfigError = true;
			if (e.success)
            {
				latestConfiguration = e.fileContent.ContainsKey("gameConfig") ? e.fileContent["gameConfig"] as Dictionary<string, object> : null;
                if (latestConfiguration != null)
                    gameConfigError = false;
            }
        }
        // Runs after every JSON event, including unknown file names. It does nothing until all
        // files have reported.
        CheckAndGoToParsing();
	}

    void OnOnTextFileLoaded(object sender, ConfigurationDownloader.OnTextFileLoadedEventArgs e)
    {
        // Ids sent by LoadConfigFilesInRAM are PromoSystemIDs, the keys of m_kPromoSystems.
        if (IsPromo(e.id))
        {
            if (e.success)
            {
				m_kPromoSystems[e.id].LatestDataString = e.fileContent;
				m_kPromoSystems[e.id].Downloaded = true;
				m_kPromoSystems[e.id].Error = false;
			}
            else
            {
				// A failed load still counts as done, so the round can finish and the error path
				// in CheckAndGoToParsing takes over.
				m_kPromoSystems[e.id].Downloaded = true;
				m_kPromoSystems[e.id].Error = true;
			}
        }
        else if (e.id.Equals("abTest"))
        {
			if (e.success)
            {
				treatABTestString = e.fileContent;
				treatABTestConfigDownloaded = true;
				treatABTestConfigError = false;
			}
            else
            {
				treatABTestConfigDownloaded = true;
				treatABTestConfigError = true;
			}
        }
        CheckAndGoToParsing();
    }

    /// <summary>
    /// Always replaces serverDownInfo with a new object, even when the request fails. A caller can
    /// yield on this coroutine and read the field afterwards.
    /// </summary>
    public IEnumerator LoadServerDownInfoFile()
    {
        string fileURL = BuildConfigurationHandling.ConfigurationData.GetCurrentValue() + "/" + SERVER_DOWN_INFO_FILE;
        WWW latestRequest = new WWW(fileURL);
        yield return latestRequest;

        serverDownInfo = new ServerDownInfo();
        if (latestRequest.error == null && !String.IsNullOrEmpty(latestRequest.text))
        {
            // Text that doesn't deserialize to a JSON object becomes an empty dictionary, so every
            // value below takes its default.
            Dictionary<string, object> content = Json.Deserialize(latestRequest.text) as Dictionary<string, object> ?? new Dictionary<string, object>();
            object section;
            Dictionary<string, object> titles = content.TryGetValue("title", out section) ? section as Dictionary<string, object> : null;
            Dictionary<string, object> subtitles = content.TryGetValue("subtitle", out section) ? section as Dictionary<string, object> : null;
            Dictionary<string, object> settings = content.TryGetValue("settings", out section) ? section as Dictionary<string, object> : null;
            // Language id used to pick texts; it is "en" when no LocalizationManager exists.
            string savedLangId = "en";
            if (LocalizationManager.Instance != null)
            {
                savedLangId = LocalizationManager.Instance.SavedLangId;
            }

            // Text fallback order: saved language, then "en", then the localized network error
            // string, then a fixed English text. Example: saved "fr" with titles holding only "en"
            // yields the "en" title.
            if (titles != null && titles.ContainsKey(savedLangId))
            {
                serverDownInfo.title = titles[savedLangId] as string;
            }
            else if (titles != null && titles.ContainsKey("en"))
            {
                serverDownInfo.title = titles["en"] as string;
            }
            else
            {
                if (LocalizationManager.Instance != null)
                {
                    serverDownInfo.title = LocalizationManager.Instance.GetLocaleString("network_error_title");
                }
                else
                {
                    serverDownInfo.title = "Can't connect";
                }
            }

            if (subtitles != null && subtitles.ContainsKey(savedLangId))
            {
                serverDownInfo.subtitle = subtitles[savedLangId] as string;
            }
            else if (subtitles != null && subtitles.ContainsKey("en"))
            {
                serverDownInfo.subtitle = subtitles["en"] as string;
            }
            else
            {
                if (LocalizationManager.Instance != null)
                {
                    serverDownInfo.subtitle = LocalizationManager.Instance.GetLocaleString("network_error_descr");
                }
                else
                {
                    serverDownInfo.subtitle = "Please check your internet connection and try again.";
                }
            }

            // Missing settings default to canRetry and canContinue true and endTimestamp -1. The
            // unboxing casts need the parser to have produced exactly bool and long; any other
            // type throws InvalidCastException.
            if (settings != null && settings.ContainsKey("canRetry"))
            {
                serverDownInfo.canRetry = (bool)settings["canRetry"];
            }
            else
            {
                serverDownInfo.canRetry = true;
            }

            if (settings != null && settings.ContainsKey("canContinue"))
            {
                serverDownInfo.canContinue = (bool)settings["canContinue"];
            }
            else
            {
                serverDownInfo.canContinue = true;
            }

            if (settings != null && settings.ContainsKey("endTimestamp"))
            {
                serverDownInfo.endTimestamp = (long)settings["endTimestamp"];
            }
            else
            {
                serverDownInfo.endTimestamp = -1;
            }
        } else
        {
            // Failed or empty response: the same defaults as a file whose sections are all
            // missing.
            if (LocalizationManager.Instance != null)
            {
                serverDownInfo.title = LocalizationManager.Instance.GetLocaleString("network_error_title");
            }
            else
            {
                serverDownInfo.title = "Can't connect";
            }
            if (LocalizationManager.Instance != null)
            {
                serverDownInfo.subtitle = LocalizationManager.Instance.GetLocaleString("network_error_descr");
            }
            else
            {
                serverDownInfo.subtitle = "Please check your internet connection and try again.";
            }

            serverDownInfo.canRetry = true;
            serverDownInfo.canContinue = true;
            serverDownInfo.endTimestamp = -1;
        }
        // A fixed half-second delay before the coroutine ends, so a caller yielding on it waits at
        // least that long after the response.
        yield return new WaitForSeconds(0.5f);
    }
    
	/// <summary>
	/// True when the name matches any promo system's file name (asset name plus ".xml") or its ID.
	/// </summary>
	private bool IsPromo(string strPromoSystem)
    {
        foreach(var sys in m_kPromoSystems)
        {
            if (sys.Value.PromoTextAsset.name + ".xml" == strPromoSystem || sys.Value.PromoSystemID == strPromoSystem)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when every promo system has reported, and also when there are none.
    /// </summary>
    private bool DownloadedAllPromoSystems()
    {
        foreach(var sys in m_kPromoSystems)
        {
            if (!sys.Value.Downloaded)
            {
                return false;
            }
        }
        return true;
    }

    private bool ThereArePromoErrors()
    {
        foreach(var sys in m_kPromoSystems)
        {
            if (sys.Value.Error)
            {
                return true;
            }
        }
        return false;
    }

	public int GetPromotionPopUpCooldownTime() {
		return promotionPopupCooldownTime;
	}

	private void ParsePromotionPopupCooldownTime () {
		// Convert.ToInt32 accepts a boxed long, double or numeric string; a null value gives 0.
		promotionPopupCooldownTime = Convert.ToInt32(ExtractValue("promotionPopUpCooldownTime", generalDictionary));
	}

	public void ParseClientEventTriggers() {
		// Leaves trigger data unchanged when the key, the ClientTriggersManager or a list value is
		// missing.
		if (latestConfiguration.ContainsKey ("clientTriggers") == false || Manager<ClientTriggersManager>.Get () == null) {
			return;
		}
		List<object> list = latestConfiguration ["clientTriggers"] as List<object>;
		if (list == null) {
			return;
		}
		List<ClientTriggerDescription> triggersList = new List<ClientTriggerDescription>();
		for (int i = 0; i < list.Count; ++i) {
			var dictionary = list[i] as Dictionary<string , object>;
			// Entries lacking "active" default to false and are skipped.
			if (!ExtractBoolFromDictionary("active", dictionary, false)) {
				continue;
			}
            ClientTriggerDescription triggerToAdd = new ClientTriggerDescription(ExtractIntFromDictionary("id", dictionary, -1),
                                                                                 ExtractEnumFromDictionary<ClientTriggerEventType>("eventType", dictionary, ClientTriggerEventType.None, StringFormatExtraction.None),
				                                                                 ExtractBoolFromDictionary("isSingle", dictionary, false),
				                                                                 ExtractStringFromDictionary("parameters", dictionary, string.Empty));

			// A missing or negative "id" (default -1) drops the entry. Example: an active entry
			// with no "id" is not passed on.
			if (triggerToAdd.id >= 0) {
				triggersList.Add(triggerToAdd);
			}
		}
		// The manager receives the whole filtered list in one call, possibly empty.
		Manager<ClientTriggersManager>.Get().SetData (triggersList);
	}

	public string GetTreatABTestRawTextData() {
		return treatABTestString;
	}

	/// <summary>
	/// Gate after each load event: nothing happens until every file has reported. Any error resets
	/// the flags and reloads from the built-in assets; otherwise the loaded data is parsed.
	/// </summary>
	void CheckAndGoToParsing() {
        if (!ConfigurationFilesAreReady())
            return;
        
        if (AreThereErrorsInConfigurationFiles()) 
        {
			ResetFilesDownloadState();
			ProceedWithoutDownloading(true);
        }
        else 
        {
            ProcessConfigFile();
        }
    }

    private bool ConfigurationFilesAreReady()
    {
		// Promo systems are included, so each one added to the inspector list is one more file the
		// round must wait for.
		return gameConfigDownloaded && valueMapDownloaded && localizationDownloaded && DownloadedAllPromoSystems() && treatABTestConfigDownloaded;
    }

    private bool AreThereErrorsInConfigurationFiles()
    {
		return valueMapError || gameConfigError || localizationError || ThereArePromoErrors() || treatABTestConfigError;
    }

    /// <summary>
    /// Texts are reloaded first, then each parser runs on the loaded data, then the managers
    /// present are notified. A manager that is null is skipped and gets nothing this round.
    /// </summary>
    void ProcessConfigFile() {
		
		LocalizationManager.Instance.ReloadTexts ();
		customizationAssetBundlePackNames = new List<string>();
		ParseVersionMatrix ();
		ParseGeneralList ();
		ParseSocialList ();
		ParseProgressionList ();
		ParseLeagueData ();
		ParseLeaderboardPrizes ();
		ParseSpinPrizes ();
        ParseSpinPrizesProbability();
		ParseCostAndWinningsList();
		ParseOtherProductsList();
		ParseProductsList ();
		ParseExtraProductslList ();
		ParseBallPropertiesList ();
        ParseCustomItemsModifiers();
        ParseCustomizationList ();
        ParseOfficialKits ();
        ParseBagsList ();
		ParseLanguages();
        ParseCredits ();
        ParseVideoAds();
		ParseLagParams();
        ParseSkills();
        ParseIncrementalPrices();
        ParseTargets();
        ParseShopSections();
        ParseAISkills();
        ParseFakeUser();
        ParseWeatherFallbacks();
        ParsePom();
        ParseGdprParams();
        ParseBotChat();
        ParseMaxTimeToWaitForLoadInRamOfItems();
		ParsePromotionPopupCooldownTime();
        ParseCareerSnapsPackages();
		// A non-empty list requests those packs; otherwise the customization downloader is told no
		// request is coming.
		if (customizationAssetBundlePackNames.Count > 0) {
			CustomizationDownloadsManager.Get().LoadRequest(customizationAssetBundlePackNames);
		}
		else {
			CustomizationDownloadsManager.Get().SetNoNewRequests();
		}
		if (CareerManager.Instance != null) {
			ParseCareer();
		}
		if (Manager<LevelPerceptionManager>.Get() != null) {
			Manager<LevelPerceptionManager>.Get ().LoadConfigFromFile ();
		}
		if (SoccerPromotions.Instance != null) {
			SoccerPromotions.Instance.OnConfigDataParsed (newDownload);
		}
		if (GiftingManager.Instance != null) {
			GiftingManager.Instance.OnConfigDataParsed ();
		}
		if (SoccerInApps.Instance != null) {
			SoccerInApps.Instance.OnConfigDataParsed ();
		}
		if (SoccerFacebook.Instance != null) {
			SoccerFacebook.Instance.OnConfigDataParsed ();
		}
        if (SkillsManager.Instance != null) {
            SkillsManager.Instance.OnConfigDataParsed();
        }
		if (CareerManager.Instance != null) {
			CareerManager.Instance.OnConfigDataParsed ();
		}
		if (PlayWithFriendsManager.Instance != null) {
			PlayWithFriendsManager.Instance.OnConfigDataParsed ();
		}
		if (SoccerRateIt.Instance != null) {
			SoccerRateIt.Instance.OnConfigDataParsed ();
		}
		if (Manager<StadiumPersonalization>.Get() != null)
        {
			Manager<StadiumPersonalization>.Get().OnConfigDataParsed(ParseStadiumConfigs());
		}
        ParseSpecialEvents();
        ParseLuckyShotData();
        ParseLuckyShotPrize();
        ParsePromoData();
        ParsePromoExtraData();
        // The version is saved only after every parser and notification above has run. An
        // exception earlier leaves the old version stored, so the next check compares against it.
        PlayerPrefs.SetInt(latestVersionId, latestConfigVersion);
		PlayerPrefs.Save();

		// Only a new or rewritten set restarts the game, and only when UIRoot exists; reusing
		// saved files just sets dataReady.
		if (newDownload) {
			IsUploadingConfig = false;
			if (UIRoot.Instance != null) {
				ServerConnection.Instance.RestartGame();
				UIRoot.Instance.OnConfigDataParsed();
			}
		} 
		newDownload = false;
		dataReady = true;
	}

	string LoadFile(string fileName) {
		string filePath = Path.Combine(Application.persistentDataPath, fileName);
		// Returns an empty string when the file is absent; otherwise the whole file is read as
		// text.
		if (!File.Exists(filePath))
			return String.Empty;
		
		StreamReader reader = new StreamReader(filePath);
		string fileContent = String.Empty;
		using (reader)
		{
			fileContent = reader.ReadToEnd();
		}
		reader.Close();
		return fileContent;
	}


    private void SaveFile(byte[] fileBytes, string fileName)
    {
		// FileMode.Create truncates an existing file, so the written bytes fully replace the old
		// content.
		using (FileStream fs = new FileStream(System.IO.Path.Combine(Application.persistentDataPath, fileName), FileMode.Create)) {
			fs.Seek (0, SeekOrigin.Begin);
			fs.Write (fileBytes, 0, fileBytes.Length);
			fs.Flush ();
        }
	}

	public int GetUsedConfigurationVersion() {
		// Returns 0 when nothing is stored, unlike LoadLatestVersionFile, which treats an empty
		// key as DEFAULT_LATEST.
		return PlayerPrefs.GetInt(latestVersionId, 0);
	}

	/// <summary>
	/// The next version check compares against this value. Example: setting 0 makes a remote
	/// version of 45 count as newer and start a download.
	/// </summary>
	public void OverrideUsedConfigurationVersion(int value) {
		PlayerPrefs.SetInt(latestVersionId, value);
		PlayerPrefs.Save();
	}

	public BagData GetBagInfo(int productId) {
		// Returns null for unknown ids. It throws if bagsDictionary is still null.
		if (bagsDictionary.ContainsKey(productId)) {
			return bagsDictionary[productId];
		}
		return null;
	}

	public static ConfigurationManager Instance {
		get {
			return instance;
		}
	}

	public List<Achievement> GetParsedAchiList() {
		// Parses on the first call and caches the list; later calls return the same list.
		if (parsedAchiList == null) {
			ParseAchievementsList();
		}
		return parsedAchiList;
	}

	/// <summary>
	/// Returns the stored dictionary as-is, null until it has been filled.
	/// </summary>
	public Dictionary<int, SpecialEventDescription> GetParsedSpecialEventsData() {
		return eventsData;
	}
	public Dictionary<string, CupTypeDescription> GetParsedCupTypesData() {
		return cupTypesData;
	}
}
