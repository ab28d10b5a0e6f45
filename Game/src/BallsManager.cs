/*
 * Tracks the game's ball catalogue and the player's owned balls: initialize builds lookup tables
 * from ball JSON data, keeping only balls the running client version supports, and the lookups
 * fall back to a per-category default ball when an ID is unknown. Quantity, level and upgrade
 * results update a BallObj, recompute its skills, push them to SkillsManager when it is the
 * equipped ball, and refresh bonuses. Equipping sets CurrentBall and saves the choice to the
 * server. It also picks random balls for bots by tier weights, and as a download listener it
 * re-equips the current ball after new content arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using soccer;
using Soccer;

public class BallsManager : Manager<BallsManager>, AssetBundleDownloadsManager.IListener
{   
    /// <summary>
    /// Per-category UI styling; Serializable so it can be filled in Unity's inspector.
    /// </summary>
    [Serializable]
    public struct UIBallCategoryData
    {
        public BallJsonData.BallCategory category;
        public Color outlineColor;
        public Color barsColor;
        public Color gradientColor;
        public Color skillBarColor;
        public Color skillBarOutlineColor;
        public Color skillBarItemColor;
        public Color skillBarItemActiveColor;
        public Color skillBarItemUpgradeColor;
		public Color backgroundColor;
		public Color expOutlineColor;
		public Color nameColor;
        public Sprite backgroundIcon;
        public Sprite addedBgSprite;
        public Sprite disabledIcon;
        public bool showExtraBackground;
        public bool showSkillOutline;
    }

    /// <summary>
    /// Set by SendUpgradeBall and cleared by OnUpgradeBallResults whatever the result, so it is
    /// true only while an upgrade reply is pending.
    /// </summary>
    public bool waitingUpdateData;

    /// <summary>
    /// All ball definitions by ID, including those gated by client version; the two BallObj tables
    /// and usableBallsJsonsDictionary hold only balls the client supports.
    /// </summary>
    Dictionary<int, BallJsonData> ballsJsonsDictionary;
    Dictionary<int, BallJsonData> usableBallsJsonsDictionary;
    Dictionary<int, BallObj> ballsByQuantityIdDictionary; 
    Dictionary<int, BallObj> ballsDictionary; 
    
    public BallObj CurrentBall; 

    /// <summary>
    /// Public, so Unity can override these defaults from the inspector; getBallFallbackId maps
    /// categories to them.
    /// </summary>
    public int kFallbackCommonBallID = 5000;
    public int kFallbackPremiumBallID = 5006;
    public int kFallbackVipBallID = 5011;
    public int kFallbackLegendBallID = 5011;

    /// <summary>
    /// Set when a download batch finishes and read in OnUpdateContentAllowed.
    /// </summary>
    bool ShouldUpdateContent;

    public BallsManager() { }

    /// <summary>
    /// Must run before any lookup, since every table but ballsJsonsDictionary is created only here.
    /// Each usable ball gets one BallObj, shared by ballsDictionary and
    /// ballsByQuantityIdDictionary, so an update through either key changes both. Dictionary.Add
    /// throws on a repeated key, so QuantityId must be unique among usable balls.
    /// </summary>
    public void initialize(Dictionary<int, BallJsonData> _ballsJsonsDictionary)
    {
        ballsJsonsDictionary = new Dictionary<int, BallJsonData>();
        usableBallsJsonsDictionary = new Dictionary<int, BallJsonData>();
        ballsByQuantityIdDictionary = new Dictionary<int, BallObj>();
        ballsDictionary = new Dictionary<int, BallObj>();
        // The passed dictionary is stored as is, so IsInitialized reports false if it is null.
        ballsJsonsDictionary = _ballsJsonsDictionary;

        int currentClientVersion = ConfigurationManager.Instance.GetClientVersionId(ServerConnection.CLIENT_VERSION);

        foreach (KeyValuePair<int, BallJsonData> entry in ballsJsonsDictionary)
        {
            BallObj curreballObj = new BallObj(entry.Value, 0, 0);

            // Balls whose MinClientVersion is above the client's are left out of the usable tables
            // and only logged; lookups for them fall back to their category default.
            if (currentClientVersion >= entry.Value.MinClientVersion)
            {
                ballsDictionary.Add(entry.Key, curreballObj);
                ballsByQuantityIdDictionary.Add(entry.Value.QuantityId, curreballObj);
                usableBallsJsonsDictionary.Add(entry.Key, entry.Value);
            }
            else
            {
                Debug.LogError("ball not in version "+entry.Key+" name"+curreballObj.BallData.BallName);
            }
        }

        if (Manager<BallsBonuses>.Get() != null)
        {
            ConfigurationManager.Instance.ParseBallsBonusDictionary();
        }

        // Guarded so that calling initialize again does not subscribe twice.
        if(!CustomizationDownloadsManager.Get().IsSubscribed(this))
        {
            CustomizationDownloadsManager.Get().Subscribe(this);
        }
    }

    public void UpdateBallQuantity(int ID, int level, int quantity)
    {
        BallObj ball = GetBall(ID);

        if (ball != null)
        {
            // PrevQuantity keeps the old count before the new one is stored.
            ball.PrevQuantity = ball.Quantity;
            ball.Quantity = quantity;
            ball.Level = level;
        }

        ball.updateSkillValues();
        updatePlayerBallStats(ball);

        if (Manager<BallsBonuses>.Get() != null)
        {
            Manager<BallsBonuses>.Get().UpdateBonuses();
        }
    }

    public void UpdateBallQuantityByQuantityId(int ID, int quantity)
    {
        BallObj ball = GetBallByQuantityId(ID);

        if (ball != null)
        {
            // A ball becomes level 1 once it has any quantity: quantity 1 always sets level 1, and
            // quantity 3 on a level 0 ball sets level 1, but quantity 3 on a level 2 ball keeps
            // level 2.
            if (quantity == 1 || (quantity > 0 && ball.Level == 0))
            {
                ball.Level = 1;
            }

            ball.PrevQuantity = ball.Quantity;
            ball.Quantity = quantity;
        }
        else
        {   
            string s = "[BALLS ] UpdateBallQuantity failed --> BALL not found " + ID;
            var disclaimerSt = RichTextTag.AddRichTextTags(s, RichTextTag.Color(Color.red));
            Debug.Log(disclaimerSt);
        }

        ball.updateSkillValues();
        updatePlayerBallStats(ball);

        if (Manager<BallsBonuses>.Get() != null)
        {
            Manager<BallsBonuses>.Get().UpdateBonuses();
        }
    }

    public bool IsInitialized()
    {
        return (ballsJsonsDictionary != null);
    }

    public BallJsonData GetBallJsonData(int ballId)
    {
        BallJsonData ball = null;

        // Unknown IDs resolve to the entry keyed 5000 in the full table, so callers always get
        // data back when that entry exists.
        if (ballsJsonsDictionary.ContainsKey(ballId))
        {
            ball = ballsJsonsDictionary[ballId];
        }
        else
        {
            ball = ballsJsonsDictionary[5000];
        }

        return ball;
    }

    public BallJsonData GetUsableBallJsonData(int ballId)
    {
        BallJsonData ball = null;

        // IDs that are unknown or gated by version go to the category fallback, read from the full
        // table's data.
        if (usableBallsJsonsDictionary.ContainsKey(ballId))
        {
            ball = usableBallsJsonsDictionary[ballId];
        }
        else
        {
            BallJsonData data = GetBallJsonData(ballId);
            int fallbackId = getBallFallbackId(data.category);
            ball = usableBallsJsonsDictionary[fallbackId];
        }

        return ball;
    }

    public BallObj GetBall(int ballId)
    {
        BallObj ball = null;
        
        // Unknown IDs take two hops: GetBallJsonData finds the category (or the entry keyed 5000),
        // then getBallFallbackId picks the ball to return.
        if (ballsDictionary != null && ballsDictionary.ContainsKey(ballId))
        {
            ball = ballsDictionary[ballId];
        }
        else
        {   
            BallJsonData data = GetBallJsonData(ballId);

            int fallbackId = getBallFallbackId(data.category);
            ball = ballsDictionary[fallbackId];    
        }
        return ball;
    }

    public bool IsBallQuantityId(int ballQuantityId)
    {
        return ballsByQuantityIdDictionary.ContainsKey(ballQuantityId) && ballsByQuantityIdDictionary[ballQuantityId] != null;
    }

    public BallObj GetBallByQuantityId(int ballQuantityId)
    {
        BallObj ball = null;

        // Unknown quantity IDs return the ball stored under quantity ID 6000.
        if (ballsByQuantityIdDictionary.ContainsKey(ballQuantityId))
        {
            ball = ballsByQuantityIdDictionary[ballQuantityId];
        }
        else
        {
            ball = ballsByQuantityIdDictionary[6000];
        }

        return ball;
    }

    /// <summary>
    /// Categories other than these four return 5000; VIP and legendary share the same default ID.
    /// </summary>
    public int getBallFallbackId(BallJsonData.BallCategory category)
    {
        int id = 5000;// common id 
        if (category == BallJsonData.BallCategory.common)
        {
            id = kFallbackCommonBallID;
        }

        if (category == BallJsonData.BallCategory.premium)
        {
            id = kFallbackPremiumBallID;
        }

        if (category == BallJsonData.BallCategory.vip)
        {
            id = kFallbackVipBallID;
        }

        if (category == BallJsonData.BallCategory.legendary)
        {
            id = kFallbackLegendBallID;
        }

        return id;
    }

    public List<BallObj> GetBallListByCategory(BallJsonData.BallCategory cat)
    {
        List<BallObj> ret = new List<BallObj>();

        // Scans every usable ball, in dictionary order.
        foreach (BallObj entry in ballsDictionary.Values.ToList())
        {
            if (entry.BallData.category == cat)
            {
                ret.Add(entry);
            }
        }

        return ret;
    }

    public List<BallObj> GetBallList()
    {
        return ballsDictionary.Values.ToList();
    }

    /// <summary>
    /// "Collected" here means Level above 0, while GetCollectedBallsCount uses IsOwned.
    /// </summary>
    public List<BallObj> GetCollectedBallsOfCategory(BallJsonData.BallCategory cat)
    {
        List<BallObj> list = GetBallListByCategory(cat);
        List<BallObj> ret = new List<BallObj>();

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Level > 0)
            {
                ret.Add(list[i]);
            }
        }

        return ret;
    }
    
    public int GetCollectedBallsCount()
    {   
        int count = 0;
        foreach (BallObj item in ballsDictionary.Values.ToList())
        {
            if (item.IsOwned())
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Sums the levels gained above level 1 by owned balls; owned balls at levels 3 and 1 give 2 +
    /// 0 = 2.
    /// </summary>
    public int GetBallUpgradeCountByCategory(BallJsonData.BallCategory cat)
    {
        List<BallObj> list = GetBallListByCategory(cat);
        int ret = 0;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Level > 1 && list[i].IsOwned())
                ret += list[i].Level - 1;
        }

        return ret;
    }

    public int GetPossibleBallUpgradeCount()
    {   
        int count = 0;
        foreach (BallObj item in ballsDictionary.Values.ToList())
        {
            if (item.CanLevelUp())
            {
                count++;
            }
        }
        return count;
    }

    public List<int> GetBallIds()
    {
        return usableBallsJsonsDictionary.Keys.ToList();
    }


    ///// *** --- CHANGE BALL --- *** //// 
    public void updatePlayerBallStats(BallObj balldata)
    {
        if (CurrentBall == null || CurrentBall.ID == balldata.ID)
        {
            SkillsManager.Instance.UpdatePlayerSkill(balldata);
        }
    }

    ////// *********** --- SEND/RECEIVE --- **************** //////

    public void SendUpgradeBall(BallObj ball)
    {
        // The ball ID travels as the second argument; OnUpgradeBallResults parses purchase_id back
        // as a ball ID.
        ServerConnection.Instance.PurchaseOtherProduct("" + ball.BallData.UpgradePurchaseId, "" + ball.ID); // IMPORTANT
        waitingUpdateData = true;
    }

    /// <summary>
    /// On success, charges the upgrade's currency locally, raises the level and refreshes skills,
    /// bonuses, deals and achievements; either way, the UI is told to update and the pending flag
    /// is cleared.
    /// </summary>
    public void OnUpgradeBallResults(purchase_other_result data)
    {
        if (data.result == purchase_other_result.result_enum.SUCCESS)
        {
            // Update Local Ball Data
            BallObj ball = GetBall(int.Parse(data.purchase_id));

            if (ball.CostType == CostData.CurrencyType.SoftCurrency)
            {
                PlayerData.Instance.SpendSoftCurrency(ball.UpgradeCost);
            }
            else if (ball.CostType == CostData.CurrencyType.HardCurrency)
            {
                PlayerData.Instance.SpendHardCurrency(ball.UpgradeCost);
            }

            ball.Level++;
            ball.updateSkillValues();

            updatePlayerBallStats(ball);

            if (Manager<BallsBonuses>.Get() != null)
            {
                Manager<BallsBonuses>.Get().UpdateBonuses();
            }
            Manager<DealsManager>.Get().RequestCardUpdate(ball);

            SendBallUpgradeAchievementEvent(ball);
        }
        else
        {
            OnUpgradeBallError(int.Parse(data.purchase_id));
        }

        // DontRequireReceiver keeps objects without an UpdateInterface method from logging errors.
        UIManager.Instance.BroadcastMessage("UpdateInterface", SendMessageOptions.DontRequireReceiver);
        waitingUpdateData = false;
    }


    public void OnUpgradeBallError(int skillId)
    {
        UIRoot.Instance.RemoveWaitingPanel();
    }
    // *** ** *** OFFLINE *** ** *** \\
    public void print()
    {
    }

    /// <summary>
    /// Re-applies the equipped ball's look without sending anything to the server.
    /// </summary>
    public void RefreshPlayerBall()
    {
        if (CurrentBall == null) return;
        int ballId = CurrentBall.ID;
        BallsCustomizationDataManager.Get().EquipPlayerBall(ballId);
    }

    public void onEquipBall(BallObj ball)
    {
		CurrentBall = ball;
		int ballId = ball.ID;

		BallsCustomizationDataManager.Get().EquipPlayerBall (ballId);
		PlayerCustomizationDataHolder.Get().SetDataCSV((int)CATEGORY.Balls, ""+ballId);
		PlayerCustomizationDataHolder.Get().SendPlayerDataToServer();
    }

	/// <summary>
	/// Goes through GetBall, so an unknown ID equips and saves the category fallback ball's ID.
	/// </summary>
	public void onEquipBall(int ballId)
	{
		BallObj ball = GetBall(ballId);
		CurrentBall = ball;
		int b = ball.ID;

		BallsCustomizationDataManager.Get().EquipPlayerBall (b);
		PlayerCustomizationDataHolder.Get().SetDataCSV((int)CATEGORY.Balls, ""+b);
		PlayerCustomizationDataHolder.Get().SendPlayerDataToServer();
	}

    /// <summary>
    /// Splits usable balls into tiers, turns the bot config into tier weights shifted toward rarer
    /// tiers as skill rises, then draws a tier and a random ball in it.
    /// </summary>
    public int ChooseBallForBot(int botLevel, CustomizationBotConfiguration botConfig, Soccer.Soccer.AISkillLevel skillLevel)
    {
        List<BallJsonData> common = new List<BallJsonData>();
        List<BallJsonData> premium = new List<BallJsonData>();
        List<BallJsonData> vip = new List<BallJsonData>();
        List<BallJsonData> legendary = new List<BallJsonData>();

        foreach (KeyValuePair<int, BallObj> entry in ballsDictionary)
        {
            if (entry.Value.BallData.category == BallJsonData.BallCategory.legendary)
            {
                legendary.Add(entry.Value.BallData);
                continue;
            }
            if (entry.Value.BallData.category == BallJsonData.BallCategory.vip)
            {
                vip.Add(entry.Value.BallData);
                continue;
            }
            if (entry.Value.BallData.category == BallJsonData.BallCategory.premium)
            {
                premium.Add(entry.Value.BallData);
                continue;
            }

            common.Add(entry.Value.BallData);
        }
        
        float commonPercentage;
        float premiumPercentage = botConfig.premiumPercentage / 100.0f;
        float vipPercentage = botConfig.vipPercentage / 100.0f;

        // Common gets whatever premium and VIP leave, so configs of 20 and 10 give 0.7, 0.2 and
        // 0.1.
        commonPercentage = 1.0f - premiumPercentage - vipPercentage;

        float legendaryPercentage = 0.0f;
        float skillFactor = 0.0f;
        // Skill moves a share of the common weight elsewhere: for medium with common 0.7,
        // skillFactor is 0.7 * 0.45 = 0.315. Skill levels not listed keep a factor of 0.
        if (skillLevel == Soccer.Soccer.AISkillLevel.easy)
        {
            skillFactor = commonPercentage * 0.25f;
        }
        else if (skillLevel == Soccer.Soccer.AISkillLevel.medium)
        {
            skillFactor = commonPercentage * 0.45f;
        }
        else if (skillLevel == Soccer.Soccer.AISkillLevel.hard)
        {
            skillFactor = commonPercentage * 0.7f;
        }
        else if (skillLevel == Soccer.Soccer.AISkillLevel.very_hard)
        {
            skillFactor = commonPercentage * 0.85f;
        }
        else if (skillLevel == Soccer.Soccer.AISkillLevel.ultra_hard)
        {
            skillFactor = commonPercentage * 1.0f;
        }

        commonPercentage -= skillFactor;

        // The shifted share is split 50/40/10 across premium, VIP and legendary; a part whose tier
        // has no weight goes to the next lower tier that has some. With the example, premium
        // becomes 0.3575, VIP 0.226 + 0.0315 = 0.2575, and common 0.385.
        if (premiumPercentage > 0.0f)
            premiumPercentage += skillFactor * 0.5f;
        else
            commonPercentage += skillFactor * 0.5f;

        if (vipPercentage > 0.0f)
            vipPercentage += skillFactor * 0.4f;
        else if (premiumPercentage > 0.0f)
            premiumPercentage += skillFactor * 0.4f;
        else
            commonPercentage += skillFactor * 0.4f;

        // legendaryPercentage starts at 0 here, so this 10% part lands on the highest lower tier
        // with weight.
        if (legendaryPercentage > 0.0f)
            legendaryPercentage += skillFactor * 0.1f;
        else if (vipPercentage > 0.0f)
            vipPercentage += skillFactor * 0.1f;
        else if (premiumPercentage > 0.0f)
            premiumPercentage += skillFactor * 0.1f;
        else
            commonPercentage += skillFactor * 0.1f;

        // Tiers with no usable balls lose their weight, so the draw below never indexes an empty
        // tier that has weight.
        if (common.Count == 0)
            commonPercentage = 0;

        if (premium.Count == 0)
            premiumPercentage = 0;

        if (vip.Count == 0)
            vipPercentage = 0;

        if (legendary.Count == 0)
            legendaryPercentage = 0;

        int count = 0;
        float total = 0;

        if (commonPercentage > 0.0f)
        {
            count++;
            total += commonPercentage;
        }
        if (premiumPercentage > 0.0f)
        {
            count++;
            total += premiumPercentage;
        }
        if (vipPercentage > 0.0f)
        {
            count++;
            total += vipPercentage;
        }
        if (legendaryPercentage > 0.0f)
        {
            count++;
            total += legendaryPercentage;
        }

        // With nothing left to pick from, the bot gets ID 5000.
        if (total <= 0.0f)
            return 5000;

        // Normalising makes the weights sum to 1; the example already sums to 1, so it is
        // unchanged.
        if (commonPercentage > 0.0f)
        {
            commonPercentage /= total;
        }
        if (premiumPercentage > 0.0f)
        {
            premiumPercentage /= total;
        }
        if (vipPercentage > 0.0f)
        {
            vipPercentage /= total;
        }
        if (legendaryPercentage > 0.0f)
        {
            legendaryPercentage /= total;
        }

        float value = UnityEngine.Random.value;

        // Checks tiers from rarest down against cumulative weights: with the example, a value
        // below 0.2575 picks VIP, below 0.615 premium, and anything else common.
        if (value < legendaryPercentage)
        {
            return legendary[UnityEngine.Random.Range(0, legendary.Count)].id;
        }
        else if (value < legendaryPercentage + vipPercentage)
        {
            return vip[UnityEngine.Random.Range(0, vip.Count)].id;
        }
        else if (value < legendaryPercentage + vipPercentage + premiumPercentage)
        {
            
            return premium[UnityEngine.Random.Range(0, premium.Count)].id;
        }

        return common[UnityEngine.Random.Range(0, common.Count)].id;
    }

    /// <summary>
    /// Builds the ball_upgrade achievement payload from the upgraded ball plus per-category upgrade
    /// totals from GetBallUpgradeCountByCategory.
    /// </summary>
    public void SendBallUpgradeAchievementEvent(BallObj ball)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("ballId", ball.BallData.id);
        dict.Add("ballType", (int)ball.BallData.category);
        dict.Add("ballLevel", ball.getCurrentLevel());
        dict.Add("upgradeCost", ball.UpgradeCost);

        dict.Add("commonBallUpgradeCount", Manager<BallsManager>.Get().GetBallUpgradeCountByCategory(BallJsonData.BallCategory.common));
        dict.Add("premiumBallUpgradeCount", Manager<BallsManager>.Get().GetBallUpgradeCountByCategory(BallJsonData.BallCategory.premium));
        dict.Add("vipBallUpgradeCount", Manager<BallsManager>.Get().GetBallUpgradeCountByCategory(BallJsonData.BallCategory.vip));

        AchievementsManager.Instance.AchievementEvent<ball_upgrade>(dict);
    }

    /// <summary>
    /// Priority reported to the downloads manager as a listener.
    /// </summary>
    public int GetPriority()
    {
        return 2;
    }

    public void OnRequestReceived() { }
    public void OnPackageDownloadStarted(string packageName) { }
    public void OnPackageDownloadEnded(string packageName, string error) { }
    public void OnPackageLoadFromCacheStarted(string packageName) { }
    public void OnPackageLoadFromCacheEnded(string packageName) { }
    public void OnPackageLoadInRAMStarted(string packageName) { }
    public void OnPackageLoadInRAMEnded(string packageName) { }
    public void OnPackageUnloadFromRAM(string packageName) { }
    /// <summary>
    /// Only remembers that a batch finished; the ball is refreshed later in OnUpdateContentAllowed.
    /// </summary>
    public void OnCurrentRequestsCompleted(bool newContentDownloaded) { ShouldUpdateContent = true; }

    public void OnUpdateContentAllowed()
    {
        if (ShouldUpdateContent)
        {
            RefreshPlayerBall();
        }
    }
}
