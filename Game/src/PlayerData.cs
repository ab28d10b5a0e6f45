/*
 * Holds the signed-in player's profile, currencies, owned products and login details in one
 * MonoBehaviour reached through a static instance that Awake sets. Initialize takes a server
 * session state and runs realm, user, avatar and product setup in that order, then raises
 * dataPlayerReady; a disconnect clears the ready flags again. Later server updates arrive through
 * UpdateProduct, which overwrites currency, level, xp or owned items, while the career reward
 * counters keep uncollected rewards out of the shown balances. Several values persist in
 * PlayerPrefs: the last announced level per user, the last user id, the A/B group and the last
 * competition's leaderboards. Product kinds are told apart only by numeric id ranges in the
 * ProductIs helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Soccer;

public class PlayerData : MonoBehaviour {
	/// <summary>
	/// UserData is a struct, so any copy, such as the one passed in the OnPlayerAvatarReceived
	/// broadcast, does not see later changes; change it only through the userData field.
	/// </summary>
	public struct UserData{
		public OuLong hardCurrency;
		public OuLong softCurrency;
		/// <summary>
		/// Balance before the latest Add or Spend call; Initialize and UpdateProduct set it equal
		/// to the current balance, so no change shows after a sync.
		/// </summary>
		public OuLong prevHardCurrency;
		public OuLong prevSoftCurrency;
		/// <summary>
		/// Highest level already announced for this id, read from a PlayerPrefs key built from id;
		/// it defaults to 0, so a new id triggers every level from 1, and id must be set before
		/// level is assigned.
		/// </summary>
		public int SavedLevel {
			get {
				return PlayerPrefs.GetInt ("user_data_" + id + "_slv", 0);
			}
		}

		OInt _level;
		public int level {
			get{
				// A positive debug cheat level replaces the stored level in the getter only; the
				// setter still stores and announces the real value.
				if (UIDebugPage.ENABLE_DEBUG && UIDebugPage.DebugCheatLevel > 0) {
					return UIDebugPage.DebugCheatLevel;
				}
				return _level.Value;
			}
			set {
				// Fires one LevelUp trigger per level above SavedLevel, then stores the new level
				// as saved: saved 3 and new 6 fires 4, 5 and 6 and saves 6. Equal or lower levels
				// fire nothing, and without a trigger manager nothing is saved, so the triggers
				// fire on a later assignment.
				_level = (OInt)value;
				if (_level > (OInt)SavedLevel && Manager<ClientTriggersManager>.Get () != null) {
					// Do a trigger for each level until the saved level
					for (int cntLevel = SavedLevel + 1; (OInt)cntLevel <= _level; cntLevel++) {
						Manager<ClientTriggersManager>.Get ().Trigger (ClientTriggerEventType.LevelUp, true,
							new TypedParameter ("level", typeof(int), cntLevel));
					}
					// Save the last reached level, so that we don't do it again
					PlayerPrefs.SetInt ("user_data_" + id + "_slv", _level.Value);
					PlayerPrefs.Save ();
				}
			}
		}
		public string diplay_name;
		public string user_name;
		public string id;
		public ulong session_id;
		public int xp;
		public Sprite avatar;
		public int gamesWon;
		public int gamesPlayed;
		public int tournaments_played;
		public int tournaments_won;
		public string country_code;
		public ulong total_winnings;
		public int goals_scored;
		public int win_streak;
		public int best_win_streak;
		public string best_result_atkdef;
		public string best_result_shooting;
		public int loss_streak;
		public uint league;
		/// <summary>
		/// Maps product id to total purchased quantity; it is null until InitializeUserData creates
		/// it.
		/// </summary>
		public Dictionary<int, int> purchaseHistory;
		public string best_shots;
		public string best_ad;
		public int best_rank_global;
		public int best_rank_country;
	}
	/// <summary>
	/// Pairs a reward quantity with a flag that selects the hard or the soft balance.
	/// </summary>
	public class CurrencyPrize
	{
		public int		quantity;
		public bool		isHardCurrency;
	}
	/// <summary>
	/// id and quantity stay -1 until filled; isNew is kept in step with the new-items list further
	/// down.
	/// </summary>
	public class ProductInfo
	{
		public int		id = -1;
		public int		quantity = -1;
		public bool		isEquipped;
		public bool		isNew;
	}
	/// <summary>
	/// Of these fields, only realm and authentication_token are set in this class, by
	/// InitializeRealmData.
	/// </summary>
	public struct LoginData
	{
		public soccer.create_session.realm_enum		realm;
		public string		push_notification_token;
		public string		authentication_token;
		public string		alternate_token;
		public string		username;
		public string		password;
		public bool			offlineMode;
	}

    public static int MORE_UNLOCK_LEVEL = 2;

    private const int FACEBOOK_PICTURE_RESOLUTION = 161;

	/// <summary>
	/// Assigned in Awake; Instance is null before any Awake has run, and the last PlayerData to
	/// wake replaces an earlier one.
	/// </summary>
	protected static PlayerData instance;
	public static PlayerData Instance{get{ return instance; }}

	[HideInInspector]
	public float cachedExp;
	[HideInInspector]
	public float cachedXpToNextLevel;

    /// <summary>
    /// Estimates server time as the server time at the last sync plus the client UTC time passed
    /// since: synced at server 12:00:00 and read 30 seconds later gives 12:00:30. Before
    /// SyncClientAndServerTime runs, the fields hold default values.
    /// </summary>
    public DateTime currentServerDateTime
    {
        get { return serverDateTimeOnConnection + (DateTime.UtcNow - clientDateTimeOnConnection); }
    }
    /// <summary>
    /// Same estimate as currentServerDateTime, in Unix milliseconds.
    /// </summary>
    public double currentServerUnixTimestamp
    {
        get { return serverTimestampOnConnection + (GameUtils.GetUnixMillisecondsTimestampFromDateTime(DateTime.UtcNow) - clientTimestampOnConnection); }
    }

	public static int tempScoredBaskets = 0;
    public static int tempOpponentScoredBaskets = 0;
    public static bool hasToResetLocalProduct = false;

	/// <summary>
	/// Ranges are half-open: skills are 9000 to 9499 and their quantity ids 9500 to 9999. Special
	/// event tickets (50000 to 50999) lie inside the special event item range, so such an id
	/// matches both helpers.
	/// </summary>
	public static bool ProductIsSkill(int id) { return (id >= 9000 && id < 9500); }
	public static bool ProductIsSkillQuantity(int id) { return (id >= 9500 && id < 10000); }
	public static bool ProductIsBall(int id) { return (id >= 5000 && id < 6000); }
	public static bool ProductIsBallQuantity(int id) { return (id >= 6000 && id < 7000); }
	public static bool ProductIsCustomizationItem(int id) { return (id >= 0 && id < 5000); }
	public static bool ProductIsSoftCurrency(int id) { return (id == 8000); }
	public static bool ProductIsHardCurrency(int id) { return (id == 8001); }
	public static bool ProductIsPomItem(int id) { return (id >= 40000 && id < 50000); }
	public static bool ProductIsSpecialEventItem(int id) { return (id >= 50000 && id < 60000); }
	public static bool ProductIsSpecialEventTicket(int id) { return (id >= 50000 && id < 51000); }
	public static bool ProductIsCupItem(int id) { return (id >= 5000001 && id < 5100000); }
	public static bool ProductIsPromotion(int id) { return (id >= 60000 && id < 62000); }

    /// <summary>
    /// Each of these two matches a single id.
    /// </summary>
    public static bool ProductIsDailySpin(int id) { return (id == 99990); }
    public static bool ProductIsPremiumLuckyShot(int id) { return (id == 99991); }

	const string pprefs_key_abtest_btnorder = "ABTestButtonOrder";

	[HideInInspector]
	public bool			avatarReceived;
	[HideInInspector]
	public bool			dataPlayerReady;
	[HideInInspector]
	public bool			userInfoReady;
	
	/// <summary>
	/// Tier list from the session's tier_population; GetTierInfo searches it by id.
	/// </summary>
	List<soccer.tier_info> 		tiersInfo;

	public int		ABTestGroup = 0;
	/// <summary>
	/// Both clocks captured by SyncClientAndServerTime; the current-time properties derive from
	/// their difference.
	/// </summary>
	public DateTime serverDateTimeOnConnection;
	public DateTime clientDateTimeOnConnection;
    public double serverTimestampOnConnection;
    public double clientTimestampOnConnection;

	/// <summary>
	/// Counters filled from the session products; the Update methods clamp them at zero, the Set
	/// methods assign as given.
	/// </summary>
	int dailySpinOwned;
	int premiumLuckyShotOwned;

	public UserData			userData;
	public LoginData		loginData;	
	/// <summary>
	/// Career rewards the server has already counted but the client has not collected;
	/// UpdateProduct subtracts them from the server's currency totals.
	/// </summary>
	private int cashRewardStillToBeCollected;
	private int coinsRewardStillToBeCollected;

	/// <summary>
	/// Both dictionaries are keyed by product id and replaced whole in InitializeAllProducts, so
	/// references taken from them earlier go stale.
	/// </summary>
	Dictionary<int, ProductInfo> 	productsOwned = new Dictionary<int, ProductInfo>();
	Dictionary<int, ProductInfo> 	bagsOwned = new Dictionary<int, ProductInfo>();

	UIManager uiManager;

	/// <summary>
	/// Restores the stored A/B button-order group, or 0 if none was saved.
	/// </summary>
	void Awake()
	{
		instance = this;
		ABTestGroup = PlayerPrefs.GetInt(pprefs_key_abtest_btnorder, 0);
	}

	/// <summary>
	/// Order matters: InitializeRealmData sets loginData.realm and InitializeUserData sets
	/// userData.id, both of which InitializeAvatar reads, and products must be loaded before cups
	/// are marked downloadable. The reward counters reset first so a previous session's pending
	/// rewards do not lower the new balances; avatarReceived becomes true only later, in the image
	/// callbacks.
	/// </summary>
	public void Initialize(soccer.session_state data)
	{
		coinsRewardStillToBeCollected = 0;
		cashRewardStillToBeCollected = 0;
		uiManager = Manager<UIManager>.Get();
		avatarReceived = false;
		userInfoReady = false;

		InitializeRealmData (ref data);
		InitializeUserData (ref data);
		InitializeAvatar (ref data);
		InitializeAllProducts (ref data);
        if (Manager<SpecialEventsManager>.Get() != null)
        {
            Manager<SpecialEventsManager>.Get().SetOwnedCupsAsDownlodable();
        }

		dataPlayerReady = true;
	}

	void InitializeAvatar(ref soccer.session_state data)
	{
		// Get Picture
		string avatarUrl = ServerConnection.Instance.GetAvatarUrl(userData.id, ServerConnection.AvatarUrlSizeTier.Default);
		// Guest accounts always use the default avatar URL instead of the per-user one.
		if (loginData.realm == soccer.create_session.realm_enum.GUEST) {
			avatarUrl = ServerConnection.Instance.GetDefaultAvatarUrl();
		}

		// The fetch ends in OnImageReceived, or in OnImageReceivedFailed, which falls back to the
		// default avatar.
		SpriteCacheManager.Instance.GetSpriteFromCache(avatarUrl, SpriteCacheManager.PERMANENT_CATEGORY, OnImageReceived, OnImageReceivedFailed);
	}

	void InitializeUserData(ref soccer.session_state data)
	{
		// Current and previous balances start equal, so no currency change shows at login.
		userData.hardCurrency = userData.prevHardCurrency = (OuLong)data.user_bucks;
		userData.softCurrency = userData.prevSoftCurrency = (OuLong)data.user_coins;
        string user_display_name = data.user_display_name;
        // Names that are not guest names are cut with GameUtils.GetSubstringBeforeLastOcurrenceOf
        // at the configured separator; user_name below keeps the full server name.
        if (!data.user_display_name.StartsWith(ServerConnection.Instance.guestPrefix))
        {
            string split = ConfigurationManager.Instance.GetUsernameLimitCharacters();
            user_display_name = GameUtils.GetSubstringBeforeLastOcurrenceOf(user_display_name, split);
        }
        userData.diplay_name = user_display_name;
		userData.user_name = data.user_display_name;
		userData.id = data.user_id;
		SetPPUserDataId(data.user_id);
		userData.xp = data.user_xp;
		// Set after id so the SavedLevel key belongs to this user; the setter may fire LevelUp
		// triggers here.
		userData.level = data.user_level;
		userData.avatar = null;
		userData.session_id = data.session_id;
		userData.country_code = data.country_code;
		Manager<UserPlayerPrefsHandler>.Get().ReloadNewItemsList();

		tiersInfo = data.tier_population;

		// Fill purchase history
		userData.purchaseHistory = new Dictionary<int, int>();
		int numProducts = data.purchase_history.Count;
		for (int i = 0; i < numProducts; i++) {
			soccer.product_info productInfo = data.purchase_history[i];
			if (!userData.purchaseHistory.ContainsKey(productInfo.id)) {
				userData.purchaseHistory.Add(productInfo.id, 0);
			}

			userData.purchaseHistory[productInfo.id] += productInfo.quantity;
		}

        ServerConnection.Instance.GetUserInfo();
	}

	/// <summary>
	/// Returns 0 when the history is not yet built or the id was never bought.
	/// </summary>
	public uint GetPurchaseHistory(int productId) {
		if (userData.purchaseHistory != null && userData.purchaseHistory.ContainsKey(productId)) {
			return (uint)userData.purchaseHistory[productId];
		}

		return 0;
	}

	/// <summary>
	/// Needs purchaseHistory to exist, so call it only after Initialize; a new id starts at 0
	/// before the quantity is added.
	/// </summary>
	public void UpdatePurchaseHistory(int productId, int quantity) {
		if (!userData.purchaseHistory.ContainsKey(productId)) {
			userData.purchaseHistory.Add(productId, 0);
		}

		userData.purchaseHistory[productId] += quantity;
	}

    /// <summary>
    /// Subtracts half the round-trip time to estimate the server clock at arrival: a timestamp of
    /// 1,000,000 ms with an RTT of 200 ms is stored as 999,900 ms.
    /// </summary>
    public void SyncClientAndServerTime(ulong serverTimestamp)
    {
        serverTimestamp -= ((ulong)(ServerConnection.Instance.GetRTT() * 0.5f));

        serverDateTimeOnConnection = GameUtils.GetDateTimeFromUnixMillisecondsTimestamp(serverTimestamp);
        // Rebuilt from the DateTime so the millisecond and DateTime forms of the server time
        // agree.
        serverTimestampOnConnection = GameUtils.GetUnixMillisecondsTimestampFromDateTime(serverDateTimeOnConnection);
        clientDateTimeOnConnection = DateTime.UtcNow;
        clientTimestampOnConnection = GameUtils.GetUnixMillisecondsTimestampFromDateTime(DateTime.UtcNow);
    }

	/// <summary>
	/// Runs only when the session carries a token. The realm comes from PlayerPrefs, and Enum.Parse
	/// throws if the stored string is empty or not a realm name, so a realm must have been saved at
	/// login.
	/// </summary>
	void InitializeRealmData(ref soccer.session_state data)
	{
		if (data.authentication_token != string.Empty)
		{
			string lastUsedRealmStr = PlayerPrefs.GetString(ServerConnection.realmID, string.Empty);
			soccer.create_session.realm_enum lastUsedRealm = (soccer.create_session.realm_enum)Enum.Parse(typeof(soccer.create_session.realm_enum), lastUsedRealmStr);

			// Stores the token under the guest key or the Facebook key, depending on the stored
			// realm.
			if (lastUsedRealm == soccer.create_session.realm_enum.GUEST) {
				PlayerPrefs.SetString(ServerConnection.tokenGuestID, data.authentication_token);
			} else {
				PlayerPrefs.SetString(ServerConnection.tokenFBID, data.authentication_token);
			}

			loginData.realm = lastUsedRealm;
			loginData.authentication_token = data.authentication_token;
		}
	}
		
	public int GetDailySpinLeft()
	{
		return dailySpinOwned;
    }

    public int GetPremiumLuckyShotOwned()
    {
        return premiumLuckyShotOwned;
	}

	/// <summary>
	/// A new id is added with the given quantity; for an existing id the quantity is added to the
	/// stored entry and the new ProductInfo is discarded.
	/// </summary>
	public void UpdateBagsOwned(int id, int quantity)
	{
		ProductInfo product = new ProductInfo ();
		product.id = id;
		product.quantity = quantity;
		product.isNew = false;
		product.isEquipped = false;

		if (!bagsOwned.ContainsKey (id)) {
			bagsOwned.Add(product.id, product);
		} else {
			bagsOwned[id].quantity += quantity;
		}
	}

	/// <summary>
	/// Clamps at zero: 2 owned plus -5 gives 0, not -3.
	/// </summary>
	public void UpdateDailySpinOwned(int quantity)
	{
		dailySpinOwned += quantity;
		if (dailySpinOwned < 0) {
			dailySpinOwned = 0;
		}
	}

	/// <summary>
	/// Assigns without clamping, unlike UpdateDailySpinOwned.
	/// </summary>
	public void SetDailySpinOwned(int quantity)
	{
		dailySpinOwned = quantity;
	}

    public void UpdateLuckyShotOwned(int quantity)
    {
        premiumLuckyShotOwned += quantity;
        if (premiumLuckyShotOwned < 0)
        {
            premiumLuckyShotOwned = 0;
        }
	}

    public void SetPremiumLuckyShotOwned(int quantity)
    {
        premiumLuckyShotOwned = quantity;
	}

	/// <summary>
	/// Clears only the ready flags; products and currencies stay until the next Initialize.
	/// </summary>
	public void OnClientDisconnectReceived(soccer.disconnect disconnectData)
	{
		avatarReceived = false;
		dataPlayerReady = false;
		userInfoReady = false;
	}

	/// <summary>
	/// Wraps the whole texture in a sprite pivoted at its center. A null texture leaves the avatar
	/// unchanged but still marks it received and broadcasts, so listeners are still notified.
	/// </summary>
	void OnImageReceived(Texture2D tex, string url) {
		if (tex != null) {
			userData.avatar = Sprite.Create (
				tex, 
				new Rect(0.0f, 0.0f, (float)tex.width, (float)tex.height), 
				new Vector2(0.5f, 0.5f));
		}

		avatarReceived = true;
		// The broadcast carries a copy of userData taken at this moment.
		uiManager.BroadcastMessage("OnPlayerAvatarReceived", userData, SendMessageOptions.DontRequireReceiver);
	}

	void OnImageReceived(Sprite sprite, string url) {
		userData.avatar = sprite;

		avatarReceived = true;
		uiManager.BroadcastMessage("OnPlayerAvatarReceived", userData, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// If the failed URL was the default one and UIData exists, the built-in default sprite is
	/// used; otherwise it requests the default URL through the cache with the same callbacks.
	/// </summary>
	void OnImageReceivedFailed(string url) {
		if (url == ServerConnection.Instance.GetDefaultAvatarUrl() && Manager<UIData>.Get() != null) {
			OnImageReceived (Manager<UIData>.Get().DefaultAvatarSprite, url);
		} else {
			SpriteCacheManager.Instance.GetSpriteFromCache(ServerConnection.Instance.GetDefaultAvatarUrl(), SpriteCacheManager.PERMANENT_CATEGORY, OnImageReceived, OnImageReceivedFailed);
		}
	}

	/// <summary>
	/// Builds the server's user_data from userData plus the current ball, career stage, stars and
	/// achievements; display_name gets the untrimmed user_name. It needs a BallsManager with a
	/// current ball.
	/// </summary>
	public soccer.user_data GetAsUser_data()
	{
		soccer.user_data user = new soccer.user_data();
		user.equipped_ball_level = Manager<BallsManager>.Get().CurrentBall.Level;
		user.equipped_ball = Manager<BallsManager>.Get().CurrentBall.BallData.id.ToString();
		user.career_stage = CareerManager.Instance.GetCurrentStageId();
		user.latest_achievements = AchievementsManager.Instance.GetLatestAchievements().ToString();

		user.best_shots = userData.best_shots;
		user.best_ad = userData.best_ad;
		user.best_win_streak = userData.best_win_streak;
		user.league = userData.league;
		user.xp = userData.xp;
		user.loss_streak = userData.loss_streak;
		user.win_streak = userData.win_streak;
		user.goals_scored = userData.goals_scored;
		user.total_winnings = userData.total_winnings;
		user.country_code = userData.country_code;
		user.tournaments_won = userData.tournaments_won;
		user.tournaments_played = userData.tournaments_played;
		user.games_won = userData.gamesWon;
		user.games_played = userData.gamesPlayed;
		user.level = userData.level;
		user.display_name = userData.user_name;
		user.user_id = userData.id;
		user.best_rank_country = userData.best_rank_country;
		user.best_rank_global = userData.best_rank_global;
		user.career_stars = CareerManager.Instance.GetPlayerStars();

		// Only products in the cup id range are sent, with their owned quantities.
		foreach (var cups in productsOwned)
		{
			if (ProductIsCupItem(cups.Key))
			{
				var product = new soccer.product_info();
				product.id = cups.Value.id;
				product.quantity = cups.Value.quantity;
				user.cups.Add(product);
			}
		}

		return user;
	}

	/// <summary>
	/// Saves the group at once so Awake restores it on the next launch.
	/// </summary>
	public void SetABTestButtonOrder(int group)
	{
		ABTestGroup = group;
		PlayerPrefs.SetInt(pprefs_key_abtest_btnorder, group);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Same skill and ball setup that opens InitializeAllProducts, without loading any owned
	/// products.
	/// </summary>
	public void initializeForOffline()
	{
		SkillsManager.Instance.Initialize (ConfigurationManager.Instance.getSkillList ());
        ConfigurationManager.Instance.InitializeBallmanager();
	}

	/// <summary>
	/// Rebuilds every owned-product store from the session list, each entry going to one place by
	/// id range. Listed kinds go to productsOwned, keeping the first of any duplicate id; skills
	/// and balls go to their managers; daily spin and lucky shot set their counters. Every product
	/// that is neither a skill nor a ball is then checked against the configuration for the
	/// "type_bag" type.
	/// </summary>
	public void InitializeAllProducts(ref soccer.session_state sessionData)
	{
		SkillsManager.Instance.Initialize (ConfigurationManager.Instance.getSkillList ());
		ConfigurationManager.Instance.InitializeBallmanager();

		List<soccer.product_info> products = sessionData.products;

		productsOwned = new Dictionary<int, ProductInfo>();
		bagsOwned = new Dictionary<int, ProductInfo>();

		dailySpinOwned = 0;
        premiumLuckyShotOwned = 0;
		
		for (int i = 0; i < products.Count; i++)
		{
			soccer.product_info productInfoServer = products [i];
			
			ProductInfo product = new ProductInfo ();
			product.id = productInfoServer.id;
			product.quantity = productInfoServer.quantity;
			
			product.isEquipped = false;
			product.isNew = false;
			
			if (ProductIsCustomizationItem (product.id) || 
				ProductIsPomItem (product.id) ||
				ProductIsCupItem (product.id) 
				|| ProductIsPromotion (product.id)
				|| ProductIsSpecialEventTicket (product.id)
                || CareerManager.Instance.IsEndlessInfiniteMatchesProductId(product.id)
			) {
				if (!productsOwned.ContainsKey (product.id)) {
					productsOwned.Add (product.id, product);
				}
			}
			else if (ProductIsSkill(product.id))
			{
				Skill skill = SkillsManager.Instance.GetSkill(product.id);
				// For a known skill, the product's quantity is its level, clamped to 1..MaxLevel:
				// 0 gives 1 and 9 with MaxLevel 5 gives 5. The stack count comes from the entry
				// whose id equals QuantityId, the last such entry winning.
				int level = skill != null ? Mathf.Clamp(product.quantity, 1, skill.SkillData.MaxLevel) : product.quantity;
				int quantity = 0;
				if(skill != null) 
				{			
					for(int j = 0; j < products.Count; j++) 
					{
						soccer.product_info productInfo = products[j];
						
						if(productInfo.id == skill.SkillData.QuantityId)
						{							
							quantity = productInfo.quantity;
						}
					}
					
					SkillsManager.Instance.UpdateSkillQuantity(product.id, quantity, level);
				}
				// Skills and balls skip the bag check below.
				continue;
			}
			else if(ProductIsBall(product.id))
			{
				BallObj ball = Manager<BallsManager>.Get().GetBall (product.id);
				// Balls use the quantity as their level without clamping, and look up the stack
				// count the same way skills do.
				int level = product.quantity;
				int quantity = 0;
				if(ball != null) 
				{			
					for(int j = 0; j < products.Count; j++) 
					{
						soccer.product_info productInfo = products[j];
						
						if(productInfo.id == ball.BallData.QuantityId)
						{							
							quantity = productInfo.quantity;
						}
					}
					
					Manager<BallsManager>.Get().UpdateBallQuantity(product.id, level, quantity);
				}
				continue;
			}
			else if (ProductIsDailySpin (product.id)) 
			{
				dailySpinOwned = product.quantity;
			}
            else if (ProductIsPremiumLuckyShot(product.id))
            {
                premiumLuckyShotOwned = product.quantity;
			}
			
			// Daily spin and lucky shot entries reach this check too. bagsOwned.Add throws if a
			// bag id appears twice in the session list.
			ProductData backInfo = ConfigurationManager.Instance.GetProductInfo(product.id);
			if (backInfo != null && backInfo.productType == "type_bag") {
				bagsOwned.Add(product.id, product);
			}
		}		
	}

	/// <summary>
	/// Takes a snapshot of xp and xp-to-next-level that later changes to userData.xp do not touch.
	/// </summary>
	public void CacheExpData() 
	{
		cachedExp = userData.xp;
		cachedXpToNextLevel = ConfigurationManager.Instance.GetXPToNextLevel();
	}

	/// <summary>
	/// Brings bagsOwned in line with the server list: owned bags missing from data are removed and
	/// changed quantities are copied, while ids only in data are not added. Owning {10:2, 11:1}
	/// with data [{10:5}] leaves {10:5}. The changes are gathered first and applied after the loop,
	/// because removing entries while enumerating the dictionary throws.
	/// </summary>
	public void UpdateBags(List<soccer.product_info> data)
	{
		List <int> idsToRemove = new List<int>();
		List<soccer.product_info> productsToUpdate = new List<soccer.product_info>();
		foreach(var item in bagsOwned)
		{
			var id = item.Key;
			var isRemove = true;

			for (int i = 0; i < data.Count; i++) {
				bool isSameId = data[i].id == id;
				if (isSameId)
				{
					isRemove = false;
					bool isDifferentQty = data[i].quantity != item.Value.quantity;
					if (isDifferentQty)
					{
						productsToUpdate.Add(data[i]);
					}
				}
			}
			if (isRemove) { idsToRemove.Add(item.Key); }
		}
		for (int i = 0; i < productsToUpdate.Count; i++) {
			var pp = bagsOwned[productsToUpdate[i].id];
			pp.quantity = productsToUpdate[i].quantity;
		}
		for (int i = 0; i < idsToRemove.Count; i++) {
			var removeTest = bagsOwned.ContainsKey(idsToRemove[i]);
			if (removeTest)
			{
				var pp = bagsOwned[idsToRemove[i]];
				bagsOwned.Remove(idsToRemove[i]);
			}
		}
	}

	/// <summary>
	/// Returns null for an id that is not owned.
	/// </summary>
	public ProductInfo GetProductInfo(int id) 
	{
		if (productsOwned == null) {
			return null;
		}

		ProductInfo info = null;
		productsOwned.TryGetValue (id, out info);

		return info;
	}

	public ProductInfo GetBagsInfo(int id) 
	{
		if (bagsOwned == null) {
			return null;
		}

		ProductInfo info = null;
		bagsOwned.TryGetValue (id, out info);
		
		return info;		
	}

	public bool OwnProduct(int productId)
	{
		return productsOwned.ContainsKey (productId);
	}

	/// <summary>
	/// Does nothing for a product that is not owned.
	/// </summary>
	public void IncreaseProductQuantity(int productId, int increase)
	{
		if (OwnProduct (productId)) {
			productsOwned[productId].quantity += increase;
		}
	}

	/// <summary>
	/// Matches on the tier's id field, not its position, and falls back to the first tier when
	/// nothing matches; an empty list throws.
	/// </summary>
	public soccer.tier_info GetTierInfo(int tierIndex) 
	{
		for (int i = 0; i < tiersInfo.Count; i++) {
			if (tiersInfo[i].id == tierIndex) {
				return tiersInfo[i];
			}
		}
		return tiersInfo[0];
	}
	
	/// <summary>
	/// Soft currency is not clamped, unlike hard currency below.
	/// </summary>
	public void AddSoftCurrency(int quantity)
	{
		userData.prevSoftCurrency = userData.softCurrency;
		userData.softCurrency += (OuLong)(ulong)quantity;
	}
	
	public void SpendSoftCurrency(int quantity)
	{
		userData.prevSoftCurrency = userData.softCurrency;
		userData.softCurrency -= (OuLong)(ulong)quantity;
	}

	public void AddHardCurrency(int quantity)
	{
		userData.prevHardCurrency = userData.hardCurrency;
        userData.hardCurrency += (OuLong)(ulong)quantity;
        // Keeps the hard balance within 0..int.MaxValue after the change.
        userData.hardCurrency = (OuLong)userData.hardCurrency.GetClamped (0, (uint)int.MaxValue);
	}
	
	public void SpendHardCurrency(int quantity)
	{
		userData.prevHardCurrency = userData.hardCurrency;
        userData.hardCurrency -= (OuLong)(ulong)quantity;
        userData.hardCurrency = (OuLong)userData.hardCurrency.GetClamped(0, (uint)int.MaxValue);
    }

	/// <summary>
	/// Applies one server update given as a final amount. Currency becomes that amount minus
	/// uncollected career rewards: 500 coins with 100 pending shows 400, with the previous value
	/// also set to 400. Level goes through the setter, so LevelUp triggers can fire, and level and
	/// xp changes ask the UI to rebuild its user panel.
	/// </summary>
	public void UpdateProduct(string productId, soccer.user_info_update.type_enum type, int finalAmount)
	{
		switch (type)
		{
			case soccer.user_info_update.type_enum.CURRENCY_TYPE_SOFT:
                Instance.userData.softCurrency = Instance.userData.prevSoftCurrency = (OuLong)(ulong)(finalAmount - coinsRewardStillToBeCollected);
				break;
			case soccer.user_info_update.type_enum.CURRENCY_TYPE_HARD:
                    Instance.userData.hardCurrency = Instance.userData.prevHardCurrency = (OuLong)(ulong)(finalAmount - cashRewardStillToBeCollected);
				break;
			case soccer.user_info_update.type_enum.LEVEL:
				Instance.userData.level = finalAmount;
				uiManager.BroadcastMessage ("SetupUserPanel", SendMessageOptions.DontRequireReceiver);
				break;
			case soccer.user_info_update.type_enum.EXPERIENCE:
				Instance.userData.xp = finalAmount;
				uiManager.BroadcastMessage ("SetupUserPanel", SendMessageOptions.DontRequireReceiver);
				break;
			case soccer.user_info_update.type_enum.ADD_ITEM:
				ProductData productInfo = ConfigurationManager.Instance.GetProductInfo (productId);

				// Packs are skipped because their contents arrive as separate updates.
				if (!ConfigurationManager.Instance.IsPackPurchase(productId)) // If its a pack, it will be received individually
				{
					if (productInfo != null && ProductIsSpecialEventTicket(productInfo.productId))
					{
						// Do nothing, the final amount of the item is for the SE shop.
					}
					else if (productInfo != null)
					{
						if (productsOwned.ContainsKey(productInfo.productId))
						{
							// A configured item already owned takes finalAmount as its quantity; a
							// new one starts at quantity 1 and is marked new.
							productsOwned[productInfo.productId].quantity = finalAmount;
						}
						else
						{
							ProductInfo product = new ProductInfo ();
							product.id = productInfo.productId;
							product.quantity = 1;
							product.isEquipped = false;
							product.isNew = true;
							productsOwned.Add(product.id, product);
						}
					}
					else if (ProductIsSkillQuantity(int.Parse(productId)))
					{
						// Skill info
						int stackAmount = Soccer.SkillsManager.Instance.GetSkillByQuantityId(int.Parse(productId)) == null ? 0 : Soccer.SkillsManager.Instance.GetSkillByQuantityId(int.Parse(productId)).Quantity;
						Soccer.SkillsManager.Instance.UpdateSkillQuantityByQuantityId(int.Parse(productId), stackAmount + finalAmount);
					}
					else if (ProductIsBallQuantity(int.Parse(productId)))
					{
						// Ball info
						int stackAmount = Manager<BallsManager>.Get ().GetBallByQuantityId(int.Parse(productId)) == null ? 0 : Manager<BallsManager>.Get ().GetBallByQuantityId(int.Parse(productId)).Quantity;
						Manager<BallsManager>.Get().UpdateBallQuantityByQuantityId(int.Parse(productId), stackAmount + finalAmount);
					}
					else
					{
						// Any other id is added once with quantity 1; an owned pom, cup, promotion
						// or special event item gains 1, and other owned items stay unchanged.
						int id = int.Parse(productId);
						if (!productsOwned.ContainsKey (id))
						{
							ProductInfo product = new ProductInfo ();
							product.id = id;
							product.quantity = 1;
							product.isEquipped = false;
							product.isNew = true;
							productsOwned.Add(product.id, product);
						}
						else if (ProductIsPomItem(id) || ProductIsCupItem(id) || ProductIsPromotion(id) || ProductIsSpecialEventItem(id))
						{
							productsOwned[id].quantity += 1;
						}
					}
				}
		
				break;
		}
	}

	/// <summary>
	/// Hard currency is affordable when the amount does not exceed the balance. Soft currency also
	/// passes when GameUtils.IsCurrencyOver reports true for the balance. Any other currency type
	/// returns false.
	/// </summary>
	public bool CanAfford(CostData.CurrencyType currencyType, int amount)
	{
		if (currencyType == CostData.CurrencyType.HardCurrency)
		{
			return (OuLong)(ulong)amount <= userData.hardCurrency;
		}
		else if (currencyType == CostData.CurrencyType.SoftCurrency)
		{
			return GameUtils.IsCurrencyOver(userData.softCurrency.Value) || (OuLong)(ulong)amount <= userData.softCurrency;
		}

		return false;
	}

	#region competition

	/// <summary>
	/// Stores competitionId - 1 as the key that GetCompetitionResult compares against, so saving
	/// with id 8 is matched by a later request for 7.
	/// </summary>
	public void SaveCompetitionResult(uint competitionId, soccer.leaderboard_result_info_list leaderboardResultInfoList)
	{
		PlayerPrefs.SetInt("leaderboard_compid", (int)competitionId - 1) ;

		List<soccer.leaderboard_result> resultList = leaderboardResultInfoList.leaderboards;
		int l = resultList.Count;
		for (int iResult = 0; iResult < l; iResult ++) 
		{
			soccer.leaderboard_result.result_type type = resultList[iResult].type;
			string allTopPlayersStr = string.Empty;

			List<soccer.leaderboard_entry> topPlayers = resultList[iResult].top_players;
			int m = topPlayers.Count;
			for (int iTopPlayer = 0; iTopPlayer < m; iTopPlayer ++) 
			{
				soccer.leaderboard_entry entry = topPlayers[iTopPlayer];
				// Each entry is eight fields joined by "|" and ending in "|##|";
				// FillLeaderboardEntries reads them back by position 0 to 7, so both orders must
				// match.
				string playerDataStr = entry.country_code + "|"
					+ entry.display_name + "|"
					+ entry.facebook_id + "|"
					+ entry.league + "|"
					+ entry.level + "|"
					+ entry.rank + "|"
					+ entry.user_id + "|"
					+ entry.winnings + "|##|";
				allTopPlayersStr += playerDataStr;
			}
			// One string per result type; country and league results also store their country or
			// league for GetCompetitionResult to return.
			PlayerPrefs.SetString("leaderboard_tp_" + type, allTopPlayersStr) ;

			if (type == soccer.leaderboard_result.result_type.COUNTRY) {
				PlayerPrefs.SetString("leaderboard_country", resultList[iResult].country) ;
			}else if (type == soccer.leaderboard_result.result_type.LEAGUE) {
				PlayerPrefs.SetString("leaderboard_league", resultList[iResult].league.ToString ()) ;
			}
		}
	}

	/// <summary>
	/// Appends to the given list without clearing it; a non-numeric league, level, rank or winnings
	/// field makes Parse throw.
	/// </summary>
	void FillLeaderboardEntries(string[] entriesStr, ref List<soccer.leaderboard_entry> leaderboardEntryList)
	{
		int l = entriesStr.Length;
		for (int iEntry = 0; iEntry < l; iEntry ++) 
		{
			string entryStr = entriesStr[iEntry];
			string[] entrySplitted = entryStr.Split('|');
			
			soccer.leaderboard_entry entry = new soccer.leaderboard_entry();
			
			entry.country_code = entrySplitted[0];
			entry.display_name = entrySplitted[1];
			entry.facebook_id = entrySplitted[2];
			entry.league = uint.Parse(entrySplitted[3]);
			entry.level = int.Parse(entrySplitted[4]);
			entry.rank = uint.Parse(entrySplitted[5]);
			entry.user_id = entrySplitted[6];
			entry.winnings = ulong.Parse(entrySplitted[7]);
			
			leaderboardEntryList.Add (entry);
		}
	}

	/// <summary>
	/// Returns false and leaves both outputs alone when the saved competition id differs.
	/// RemoveEmptyEntries drops the empty piece after the last "|##|". aux is set only for country
	/// and league results.
	/// </summary>
	public bool GetCompetitionResult(int competitionId, soccer.leaderboard_result.result_type type, ref List<soccer.leaderboard_entry> leaderboardEntryList, ref string aux)
	{
		int prevCompetitionId = PlayerPrefs.GetInt("leaderboard_compid", -1) ;
		if (competitionId != prevCompetitionId) {
			return false;
		}
		string topPlayersString = PlayerPrefs.GetString("leaderboard_tp_" + type, string.Empty);
		string[] entriesStr = topPlayersString.Split(new string[]{"|##|"}, System.StringSplitOptions.RemoveEmptyEntries);
		FillLeaderboardEntries (entriesStr, ref leaderboardEntryList);

		if (type == soccer.leaderboard_result.result_type.COUNTRY) {
			aux = PlayerPrefs.GetString("leaderboard_country", string.Empty) ;
		}else if (type == soccer.leaderboard_result.result_type.LEAGUE) {
			aux = PlayerPrefs.GetString("leaderboard_league", string.Empty) ;
		}
		
		return true;
	}
	#endregion competition

    #region career
    /// <summary>
    /// The server has granted a reward the client has not shown yet; UpdateProduct subtracts this
    /// total from server currency amounts.
    /// </summary>
    public void OnCareerServerRewardReceived(bool isHardCurrency, int amount)
    {
        if (isHardCurrency)
        {
            cashRewardStillToBeCollected += amount;
        }
        else
        {
            coinsRewardStillToBeCollected += amount;
        }
    }

    /// <summary>
    /// Reduces the pending total once the client shows the reward, never below zero: 100 pending
    /// and 150 collected gives 0.
    /// </summary>
    public void OnCareerClientRewardCollected(bool isHardCurrency, int amount)
    {
        if (isHardCurrency)
        {
            cashRewardStillToBeCollected -= amount;
            if (cashRewardStillToBeCollected < 0)
            {
                cashRewardStillToBeCollected = 0;
            }
        }
        else
        {
            coinsRewardStillToBeCollected -= amount;
            if (coinsRewardStillToBeCollected < 0)
            {
                coinsRewardStillToBeCollected = 0;
            }
        }
    }
    #endregion

	#region SET_USER_DATA_FROM_DEVICE

	/// <summary>
	/// Remembers the last user id and saves it at once.
	/// </summary>
	void SetPPUserDataId(string userId)
	{
		PlayerPrefs.SetString("last_user_id", userId);
		PlayerPrefs.Save();
	}

	public string GetPPUserDataId()
	{
		return PlayerPrefs.GetString("last_user_id", string.Empty);
	}

	//Check the bool that says if it is new or not
	List<int>					isNewItems = new List<int>();

	/// <summary>
	/// Marks only owned items not already listed, keeping the isNew flag and the list in step.
	/// </summary>
	public void OnNewItem(int equipId)
	{
		// Only owned items that are not already listed get marked.
		if (((isNewItems!=null) && (isNewItems.Contains(equipId) == false)) && productsOwned.ContainsKey (equipId))
		{
			productsOwned[equipId].isNew = true;
			isNewItems.Add(equipId);
		}
	}

	/// <summary>
	/// The id must still be in productsOwned, or the indexer throws.
	/// </summary>
	public void UpdateNewItems(int equipId)
	{
		if( (isNewItems!=null) && isNewItems.Contains (equipId) ) {
			productsOwned[equipId].isNew = false;
			isNewItems.Remove (equipId);
		}
	}

	/// <summary>
	/// Joins the list with commas: [12, 40] gives "12,40", and an empty list gives "-1".
	/// </summary>
	public string SetupNewItemsString()
	{
		if (isNewItems == null) {
			return string.Empty;
		}
		string info = string.Empty;
		for(int i = 0; i<isNewItems.Count; i++) {
			info += isNewItems[i];
			info += ",";
		}
		if (info.Length > 0) {
			info = info.Remove (info.Length - 1, 1);
		}
		if (info == string.Empty) {
			info = "-1";
		}
		return info;
	}

	/// <summary>
	/// Replaces the list from a comma-separated string. Ids not in productsOwned are dropped, so
	/// products must be loaded first; "-1" is kept only if productsOwned has that key, and a
	/// non-numeric piece makes int.Parse throw.
	/// </summary>
	public void ReadNewItemsString(string newItemsData)
	{
		isNewItems = new List<int>();
		if (newItemsData.Length > 0) {
			string[] split = newItemsData.Split (','); 
			for(int i = 0; i<split.Length;i++)
			{
				int id = int.Parse(split[i]);
				if (productsOwned.ContainsKey(id))
				{
					productsOwned[id].isNew = true;
					isNewItems.Add(id);
				}
			}
		}
	}

	public string SetupEquippedDataString()
	{
		string info = string.Empty;

		if (info.Length > 0) {
			info = info.Remove (info.Length - 1, 1);
		}
		return info;
	}
	#endregion
}

/// <summary>
/// Product record used by the configuration: productId is the numeric id checked by the ProductIs
/// helpers, and id is the string form.
/// </summary>
public class ProductData { 
	
	public int		amount;
	public string	currency;
	public string	id;
	public int		price;
	public int		productId;
	public string	productType;
	public string	purchaseType;
    public string promotionType;
	public string	shopSection;
    public int previousPrice;
    public int previousAmount;
	public int freePercentage;


    /// <summary>
    /// Copies every field into clone, creating it when null; ref lets the caller receive the new
    /// instance.
    /// </summary>
    public void Clone(ref ProductData clone)
    {
        if (clone == null)
        {
            clone = new ProductData();
        }
        
        clone.amount = amount;
        clone.currency = currency;
        clone.id = id;
        clone.price = price;
        clone.productId = productId;
        clone.productType = productType;
        clone.purchaseType = purchaseType;
        clone.promotionType = promotionType;
        clone.shopSection = shopSection;
    	clone.previousPrice = previousPrice;
    	clone.previousAmount = previousAmount;
		clone.freePercentage = freePercentage;

    }
	
	public void PrintDatas() {		
	}
}
