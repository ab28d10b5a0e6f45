/*
 * Turns configuration that has already been loaded into keyed dictionaries (general, progress,
 * leagues, leaderboard prizes, products, promos, bags, credits, languages) into typed values the
 * game can read. Most getters fetch a raw object with ExtractValue and convert it with Convert,
 * catching any exception and falling back to a hard-coded default. A few values are read once and
 * kept in fields after the first call. ParseGeneralList fills generalDictionary from
 * latestConfiguration and pushes several values into static fields of other classes, so it has to
 * run before any getter that reads generalDictionary. Leaderboard helpers build dictionary keys
 * from a board name plus a prize step. Product lookups adjust prices using the player's purchase
 * history.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Soccer;
using UnityEngine.UI;
using Ionic.Zip;

public partial class ConfigurationManager : MonoBehaviour
{
    #region Bags helpers
    /// <summary>
    /// Scans every bag entry instead of stopping at the first hit, so when several bags share a
    /// category the last one enumerated is returned. Returns null if no bag matches.
    /// </summary>
    public BagData GetBagInfo(BagData.BagCategory bagCategory)
    {
        BagData bagInfo = null;
        foreach (var bagInfoEntry in bagsDictionary)
        {
            if (bagInfoEntry.Value.category == bagCategory)
            {
                bagInfo = bagInfoEntry.Value;
            }
        }
        return bagInfo;
    }

    /// <summary>
    /// Returns null rather than throwing when the id is unknown.
    /// </summary>
    public TimedBagData GetTimedBagInfo(int bagId)
    {
        if (timedBagsDictionary.ContainsKey(bagId))
        {
            return timedBagsDictionary[bagId];
        }
        return null;
    }

    /// <summary>
    /// A timed bag with the given category must exist. If none matches, timedBagInfo stays null and
    /// reading ItemNumber throws a NullReferenceException. As in GetBagInfo, the last match wins.
    /// </summary>
    public int GetTimedBagItemsNumber(BagData.BagCategory bagCategory)
    {
        TimedBagData timedBagInfo = null;
        foreach (var bagInfoEntry in timedBagsDictionary)
        {
            if (bagInfoEntry.Value.Category == bagCategory)
            {
                timedBagInfo = bagInfoEntry.Value;
            }
        }
        return timedBagInfo.ItemNumber;
    }
    #endregion

    public int GetUpgradeCashReward()
    {
        // No fallback is given here, so a missing or non-numeric value surfaces as an exception to
        // the caller.
        return Convert.ToInt32(ExtractValue("upgradeCashReward", generalDictionary));
    }

    public bool IsPackPurchase(string purchaseId)
    {
        return extraProductsList.Contains(purchaseId);
    }

    public int GetFacebookBonusValue()
    {
        return Convert.ToInt32(ExtractValue("facebookBonusCash", generalDictionary));
    }

    public bool IsUpgradeInfoPopupEnabled()
    {
        return ExtractBoolFromDictionary("upgradeInfoPopupEnabled", generalDictionary, false);
    }

    /// <summary>
    /// Both chances are read lazily. A negative field means "not read yet", so each value is
    /// fetched once and reused. A configured negative value would be fetched again on every call.
    /// shouldCatch true selects the base chance, and false selects the incremented chance.
    /// </summary>
    public float GetBotReplayChance(bool shouldCatch)
    {
        if (botReplayChanceBase < 0)
        {
            botReplayChanceBase = ExtractFloatFromDictionary("BReplayChance", generalDictionary, 0.0f);
        }
        if (botReplayChanceIncremented < 0)
        {
            botReplayChanceIncremented = ExtractFloatFromDictionary("BReplayChanceIncremented", generalDictionary, 0.0f);
        }
        if (shouldCatch)
        {
            return botReplayChanceBase;
        }
        else
        {
            return botReplayChanceIncremented;
        }
    }

    public int GetMaxConcurrentImageRequests()
    {
        // Same negative-sentinel cache as the bot replay chances. A stored 0 (the fallback) counts
        // as read and is not looked up again.
        if (maxConcurrentImageRequests < 0)
        {
            maxConcurrentImageRequests = ExtractIntFromDictionary("maxConcurrentImageRequests", generalDictionary, 0);
        }
        return maxConcurrentImageRequests;
    }

    public int GetBotNameRandomMin()
    {
        // Any conversion failure falls back to 1000, and GetBotNameRandomMax falls back to 100000.
        // A null value instead converts to 0 without an exception, because Convert.ToInt32(null)
        // returns 0.
        try
        {
            return Convert.ToInt32(ExtractValue("b_name_min", generalDictionary));
        }
        catch (Exception)
        {
            return 1000;
        }
    }

    public int GetBotNameRandomMax()
    {
        try
        {
            return Convert.ToInt32(ExtractValue("b_name_max", generalDictionary));
        }
        catch (Exception)
        {
            return 100000;
        }
    }
    
    /// <summary>
    /// Overloads pick their conversion by the type of defaultValue. The int and float versions
    /// catch any exception and return the default. The bool and string versions use a soft cast
    /// instead, so a value stored as a non-string (for example a boxed number) gives the default.
    /// </summary>
    public int GetGeneralParameter(string parameter, int defaultValue)
    {
        try
        {
            return Convert.ToInt32(ExtractValue(parameter, generalDictionary));
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public float GetGeneralParameter(string parameter, float defaultValue)
    {
        try
        {
            // Reads as double and narrows to float. A string such as "0.75" is parsed with the
            // current culture's number format.
            return (float)Convert.ToDouble(ExtractValue(parameter, generalDictionary));
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public bool GetGeneralParameter(string parameter, bool defaultValue)
    {
        // The default survives only when the value is null, empty or not a string. bool.TryParse
        // sets its out argument to false when parsing fails, so a present but unparseable string
        // such as "yes" returns false even if defaultValue is true.
        bool defFeaturingValue = defaultValue;
        string defFeaturingString = ExtractValue(parameter, generalDictionary) as string;
        if (!string.IsNullOrEmpty(defFeaturingString))
        {
            bool.TryParse(defFeaturingString, out defFeaturingValue);
        }
        return defFeaturingValue;
    }

    public int GetSocialParameter(string parameter, int defaultValue)
    {
        try
        {
            // Same fallback rule as the int general parameter, but reads socialDictionary.
            return Convert.ToInt32(ExtractValue(parameter, socialDictionary));
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public string GetGeneralParameter(string parameter, string defaultValue)
    {
        string paramValue = ExtractValue(parameter, generalDictionary) as string;
        if (!string.IsNullOrEmpty(paramValue))
        {
            return paramValue;
        }
        return defaultValue;
    }

    /// <summary>
    /// Fills maxTimeForLoadInRam, which GetMaxTimeToWaitForLoadInRamOfItems returns as is. Until
    /// this runs, the getter returns whatever the field already holds.
    /// </summary>
    private void ParseMaxTimeToWaitForLoadInRamOfItems()
    {
        maxTimeForLoadInRam = ExtractFloatFromDictionary("loadInRamMaxTimeMatchMaking", generalDictionary, 0.0f);
    }

    public float GetMaxTimeToWaitForLoadInRamOfItems()
    {
        return maxTimeForLoadInRam;
    }

    public bool GetRateIsEnabled()
    {
        // Defaults to false. A present string that bool.TryParse cannot read also yields false.
        bool rateIsEnabled = false;
        string rateEnabledString = ExtractValue("rateIsEnabled", generalDictionary) as string;
        if (!string.IsNullOrEmpty(rateEnabledString))
        {
            bool.TryParse(rateEnabledString, out rateIsEnabled);
        }
        return rateIsEnabled;
    }

    public int GetRateMinGamesWonSinceStart()
    {
        // The rate-prompt thresholds below all follow one pattern: convert the general value and
        // return a fixed fallback on any exception. The fallbacks are 5 wins since start, 7 since
        // the last popup, 20 seconds, 2 session starts, 3 popups per version and 7 days between
        // asks.
        try
        {
            return Convert.ToInt32(ExtractValue("rateMinGamesWonSinceStart", generalDictionary));
        }
        catch (Exception)
        {
            return 5;
        }
    }

    public int GetRateMinGamesWonSinceLastPopup()
    {
        try
        {
            return Convert.ToInt32(ExtractValue("rateMinGamesWonSinceLastPopup", generalDictionary));
        }
        catch (Exception)
        {
            return 7;
        }
    }

    public int GetRateMinConnectionTimeSeconds()
    {
        try
        {
            return Convert.ToInt32(ExtractValue("rateMinConnectionTimeSeconds", generalDictionary));
        }
        catch (Exception)
        {
            return 20;
        }
    }

    public int GetRateNumMinimumSessionStarts()
    {
        try
        {
            return Convert.ToInt32(ExtractValue("rateNumMinimumSessionStarts", generalDictionary));
        }
        catch (Exception)
        {
            return 2;
        }
    }

    public int GetRateMaxPopupsPerVersion()
    {
        try
        {
            return Convert.ToInt32(ExtractValue("rateMaxPopupsPerVersion", generalDictionary));
        }
        catch (Exception)
        {
            return 3;
        }
    }

    public int GetRateDaysIntervalBeforeAskingAgain()
    {
        try
        {
            return Convert.ToInt32(ExtractValue("rateDaysIntervalBeforeAskingAgain", generalDictionary));
        }
        catch (Exception)
        {
            return 7;
        }
    }

    public bool GetRateIntermediatePopupIsEnabledIos()
    {
        return ExtractBoolFromDictionary("rateIntermediatePopupIsEnabledIos", generalDictionary, false);
    }

    public bool GetRateIntermediatePopupIsEnabledAndroid()
    {
        return ExtractBoolFromDictionary("rateIntermediatePopupIsEnabledAndroid", generalDictionary, false);
    }

    public int GetXPToNextLevel()
    {
        // Indexes progressDictionary directly with the player's current level, without the
        // clamping the rank getters use. A level with no entry throws.
        return Convert.ToInt32(ExtractValue("xpNeeded", progressDictionary[PlayerData.Instance.userData.level]));
    }

    public int GetXPToNextLevel(int level)
    {
        return Convert.ToInt32(ExtractValue("xpNeeded", progressDictionary[level]));
    }

    /// <summary>
    /// The key names and method names are crossed: this method reads "cashAward", and
    /// GetLevelUpCashPrize reads "coinsAward". Callers depend on the method names, so change both
    /// sides together.
    /// </summary>
    public int GetLevelUpGoldPrize(int playerLevel)
    {
        return Convert.ToInt32(ExtractValue("cashAward", progressDictionary[playerLevel]));
    }

    public int GetLevelUpCashPrize(int playerLevel)
    {
        return Convert.ToInt32(ExtractValue("coinsAward", progressDictionary[playerLevel]));
    }

    public string GetLevelUpBagPrize(int playerLevel)
    {
        // Soft cast: a non-string bagAward gives null.
        return ExtractValue("bagAward", progressDictionary[playerLevel]) as string;
    }

    public string GetPlayerRank()
    {
        int level = PlayerData.Instance.userData.level;

        // Clamps the level into 0..Count-1 so any level maps to an existing progress entry.
        // Example: with 50 entries, level 75 uses entry 49 and level -3 uses entry 0.
        level = Mathf.Clamp(level, 0, progressDictionary.Count - 1);
        int rankID = Convert.ToInt32(ExtractValue("rankingID", progressDictionary[level]));
        // Pads single-digit rank ids to two digits to form the localization key. Example: rankID 3
        // gives "rank_03_tag" and rankID 12 gives "rank_12_tag".
        string locName = "rank_" + (rankID < 10 ? "0" : string.Empty) + rankID.ToString() + "_tag";
        return LocalizationManager.Instance.GetLocaleString(locName);
    }
    public string GetPlayerRankEn()
    {
        int level = PlayerData.Instance.userData.level;

        level = Mathf.Clamp(level, 0, progressDictionary.Count - 1);
        int rankID = Convert.ToInt32(ExtractValue("rankingID", progressDictionary[level]));
        string locName = "rank_" + (rankID < 10 ? "0" : string.Empty) + rankID.ToString() + "_tag";
        // Same key as GetPlayerRank, but always resolved against the "en" locale rather than the
        // active one.
        return LocalizationManager.Instance.GetLocaleStringWithLocale("en", locName);
    }
    public string GetUserRank(int level)
    {
        level = Mathf.Clamp(level, 0, progressDictionary.Count - 1);
        int rankID = Convert.ToInt32(ExtractValue("rankingID", progressDictionary[level]));
        string locName = "rank_" + (rankID < 10 ? "0" : string.Empty) + rankID.ToString() + "_tag";
        return LocalizationManager.Instance.GetLocaleString(locName);
    }

    /// <summary>
    /// Each league's "leagueBracket" is its highest level, so a league starts one level after the
    /// previous league's bracket. The first league starts at 1. Example: brackets 10 and 25 give
    /// league 0 the levels 1..10 and league 1 the levels 11..25.
    /// </summary>
    public int GetLeagueLevelRangeMin(int leagueIdx)
    {
        if (leagueIdx == 0)
        {
            return 1;
        }

        int bracketStart = Convert.ToInt32(ExtractValue("leagueBracket", leaguesDictionary[leagueIdx - 1]));
        return bracketStart + 1;
    }

    public int GetLeagueLevelRangeMax(int leagueIdx)
    {
        return Convert.ToInt32(ExtractValue("leagueBracket", leaguesDictionary[leagueIdx]));
    }

    /// <summary>
    /// Walks the leagues in index order and takes the first whose bracket is at least the level,
    /// which assumes brackets ascend. Returns that league's "id" field, not its index. A level
    /// above every bracket keeps the initial value 1.
    /// </summary>
    public int GetLeagueIdFromLevel(int level)
    {
        int leagueId = 1;
        for (int i = 0; i < leaguesDictionary.Count; i++)
        {
            if (level <= Convert.ToInt32(ExtractValue("leagueBracket", leaguesDictionary[i])))
            {
                leagueId = Convert.ToInt32(ExtractValue("id", leaguesDictionary[i]));
                break;
            }
        }
        return leagueId;
    }

    //Career snaps
    public string GetCareerSnapPackageName(string snapName)
    {
        // Unknown snap names yield an empty string rather than null.
        if (careerSnapsPackages.ContainsKey(snapName))
        {
            return careerSnapsPackages[snapName];
        }
        return string.Empty;
    }

    public Dictionary<string, string> GetAllCareerSnapPackagesDict()
    {
        // Returns the live dictionary, so callers that modify it change the manager's data.
        return careerSnapsPackages;
    }

    //LEADERBOARD HELPERS
    public int GetLeaderboardLeaguePrizeAmount(int leagueIdx, int step)
    {
        // League prizes are keyed in leaderboardPrizeDictionary by the league's "name" field.
        // World, country and friends boards use the fixed names "world", "country" and "friends"
        // instead.
        string leagueName = ExtractValue("name", leaguesDictionary[leagueIdx]) as string;
        string prizeName = GetLeaderboardPrizeName(step);

        return GetLeaderboardPrizeAmount(leagueName, prizeName);
    }

    public CostData.CurrencyType GetLeaderboardLeaguePrizeType(int leagueIdx, int step)
    {
        string leagueName = ExtractValue("name", leaguesDictionary[leagueIdx]) as string;
        string prizeTypeName = GetLeaderboardPrizeTypeName(step);

        return GetLeaderboardPrizeType(leagueName, prizeTypeName);
    }

    public int GetLeaderboardLeaguePrizePlacementMin(int leagueIdx, int step)
    {
        string leagueName = ExtractValue("name", leaguesDictionary[leagueIdx]) as string;
        return GetLeaderboardPrizePlacementMin(leagueName, step);

    }

    public int GetLeaderboardLeaguePrizePlacementMax(int leagueIdx, int step)
    {
        string leagueName = ExtractValue("name", leaguesDictionary[leagueIdx]) as string;
        return GetLeaderboardPrizePlacementMax(leagueName, step);
    }

    public int GetLeaderboardWorldPrizeAmount(int step)
    {
        string leagueName = "world";
        string prizeName = GetLeaderboardPrizeName(step);

        return GetLeaderboardPrizeAmount(leagueName, prizeName);
    }

    public CostData.CurrencyType GetLeaderboardWorldPrizeType(int step)
    {
        string leagueName = "world";
        string prizeTypeName = GetLeaderboardPrizeTypeName(step);

        return GetLeaderboardPrizeType(leagueName, prizeTypeName);
    }

    public int GetLeaderboardWorldPrizePlacementMin(int step)
    {
        return GetLeaderboardPrizePlacementMin("world", step);
    }

    public int GetLeaderboardWorldPrizePlacementMax(int step)
    {
        return GetLeaderboardPrizePlacementMax("world", step);
    }

    public int GetLeaderboardCountryPrizeAmount(int step)
    {
        string leagueName = "country";
        string prizeName = GetLeaderboardPrizeName(step);

        return GetLeaderboardPrizeAmount(leagueName, prizeName);
    }

    public CostData.CurrencyType GetLeaderboardCountryPrizeType(int step)
    {
        string leagueName = "country";
        string prizeTypeName = GetLeaderboardPrizeTypeName(step);

        return GetLeaderboardPrizeType(leagueName, prizeTypeName);
    }

    public int GetLeaderboardCountryPrizePlacementMin(int step)
    {
        return GetLeaderboardPrizePlacementMin("country", step);
    }

    public int GetLeaderboardCountryPrizePlacementMax(int step)
    {
        return GetLeaderboardPrizePlacementMax("country", step);
    }

    public int GetLeaderboardFriendsPrizeAmount(int step)
    {
        string leagueName = "friends";
        string prizeName = GetLeaderboardPrizeName(step);

        return GetLeaderboardPrizeAmount(leagueName, prizeName);
    }

    public CostData.CurrencyType GetLeaderboardFriendsPrizeType(int step)
    {
        string leagueName = "friends";
        string prizeTypeName = GetLeaderboardPrizeTypeName(step);

        return GetLeaderboardPrizeType(leagueName, prizeTypeName);
    }

    public int GetLeaderboardFriendsPrizePlacementMin(int step)
    {
        return GetLeaderboardPrizePlacementMin("friends", step);
    }

    public int GetLeaderboardFriendsPrizePlacementMax(int step)
    {
        return GetLeaderboardPrizePlacementMax("friends", step);
    }

    /// <summary>
    /// Maps steps 2, 3 and 4 to their key names. Every other step, including 0, 5 or negatives,
    /// falls back to the first-prize key. The type and bracket name helpers below apply the same
    /// mapping.
    /// </summary>
    private string GetLeaderboardPrizeName(int step)
    {
        string prizeName = "first_prize_value";
        switch (step)
        {
            case 2:
            {
                prizeName = "second_prize_value";
                break;
            }
            case 3:
            {
                prizeName = "third_prize_value";
                break;
            }
            case 4:
            {
                prizeName = "fourth_prize_value";
                break;
            }
        }
        return prizeName;
    }

    private string GetLeaderboardPrizeTypeName(int step)
    {
        string prizeTypeName = "first_prize_type";
        switch (step)
        {
            case 2:
            {
                prizeTypeName = "second_prize_type";
                break;
            }
            case 3:
            {
                prizeTypeName = "third_prize_type";
                break;
            }
            case 4:
            {
                prizeTypeName = "fourth_prize_type";
                break;
            }
        }
        return prizeTypeName;
    }

    private string GetLeaderboardPrizeBracketName(int step)
    {
        string prizeBracketName = "first_bracket";
        switch (step)
        {
            case 2:
            {
                prizeBracketName = "second_bracket";
                break;
            }
            case 3:
            {
                prizeBracketName = "third_bracket";
                break;
            }
            case 4:
            {
                prizeBracketName = "fourth_bracket";
                break;
            }
        }
        return prizeBracketName;
    }

    private int GetLeaderboardPrizeAmount(string name, string prizeName)
    {
        // leaderboardPrizeDictionary must contain the board name. A missing name throws a
        // KeyNotFoundException from the indexer.
        return Convert.ToInt32(ExtractValue(prizeName, leaderboardPrizeDictionary[name]));
    }

    private CostData.CurrencyType GetLeaderboardPrizeType(string name, string prizeTypeName)
    {
        string prizeStringTmp = ExtractValue(prizeTypeName, leaderboardPrizeDictionary[name]) as string;
        return prizeStringTmp == "cash" ? CostData.CurrencyType.Gold : CostData.CurrencyType.Cash;
    }

    /// <summary>
    /// Each bracket value is the last placement of its step, so step n starts one past step n-1's
    /// bracket. Step 1 returns first_bracket itself as both min and max. Example: first_bracket 1
    /// and second_bracket 10 give step 1 placement 1..1 and step 2 placements 2..10.
    /// </summary>
    private int GetLeaderboardPrizePlacementMin(string name, int step)
    {
        if (step == 1)
        {
            string prizeBracketName = GetLeaderboardPrizeBracketName(step);
            return Convert.ToInt32(ExtractValue(prizeBracketName, leaderboardPrizeDictionary[name])); ;
        }
        else
        {
            string prizeBracketName = GetLeaderboardPrizeBracketName(step - 1);
            return Convert.ToInt32(ExtractValue(prizeBracketName, leaderboardPrizeDictionary[name])) + 1;
        }
    }

    private int GetLeaderboardPrizePlacementMax(string name, int step)
    {
        string prizeBracketName = GetLeaderboardPrizeBracketName(step);
        return Convert.ToInt32(ExtractValue(prizeBracketName, leaderboardPrizeDictionary[name]));
    }
    //END -> LEADERBOARD HELPERS

    public bool IsLeaderboardWorldEnabled()
    {
        // Defaults to true when the key is empty or "none". Any other string goes through
        // bool.TryParse, which sets the result to false when parsing fails.
        bool leaderboardWolrdEnabled = true;
        string leaderboardWorldEnabledPrizeString = ExtractValue("leaderboardWorldEnabled", generalDictionary) as string;

        if (!string.IsNullOrEmpty(leaderboardWorldEnabledPrizeString) && leaderboardWorldEnabledPrizeString != "none")
        {
            bool.TryParse(leaderboardWorldEnabledPrizeString, out leaderboardWolrdEnabled);
        }
        return leaderboardWolrdEnabled;
    }

    public bool IsLeaderboardFriendsEnabled()
    {
        // The friends board counts as enabled only when its first-prize amount is positive. A
        // "friends" entry must exist in leaderboardPrizeDictionary, or the lookup throws.
        return GetLeaderboardFriendsPrizeAmount(1) > 0;
    }

    public string GetCredits(string id)
    {
        // A value of "none" is treated as no credits and returns an empty string.
        string credits = ExtractValue(id, creditsDictionary) as string;
        if (!credits.Equals("none"))
        {
            return credits;
        }

        return string.Empty;
    }

    public string GetLanguageData(string langId, string id)
    {
        string lan = string.Empty;
        
        // Only the language id is checked. An unknown entry id within a known language throws from
        // the inner dictionary's indexer.
        if (languageDictionary.ContainsKey(langId))
        {
            return languageDictionary[langId][id];
        }
        return lan;
    }

    public Dictionary<string, Dictionary<string, string>> LanguageDictionary
    {
        get
        {
            return languageDictionary;
        }
    }

    //chat

    public int ChatPhrasesCount()
    {
        try
        {
            // Falls back to 6 phrases if the value cannot be converted.
            return Convert.ToInt32(ExtractValue("chatPhrasesCount", generalDictionary));
        }
        catch (Exception)
        {
            return 6;
        }
    }

    public int BotChatProb()
    {
        try
        {
            return Convert.ToInt32(ExtractValue("botChatProb", generalDictionary));            
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// Parses a comma-separated list of integers. Example: "3,5,8" gives {3, 5, 8}. Empty input or
    /// "none" gives an empty array. int.Parse tolerates spaces around each number, but an empty
    /// element such as in "1,,2" throws a FormatException that is not caught.
    /// </summary>
    private int[] ParseChatData(string key)
    {
        var dataArray = new int[0];
        string chatstr = ExtractValue(key, generalDictionary) as string;
        if (!string.IsNullOrEmpty(chatstr) && chatstr != "none")
        {
            string[] values = chatstr.Split(new char[] { ',' });
            int length = values.Length;
            dataArray = new int[values.Length];
            for (int i = 0; i < length; i++)
            {
                dataArray[i] = int.Parse(values[i]);
            }
        }
        return dataArray;

    }

    public int[] NoDerisionChat()
    {
        return ParseChatData("noDerisionChat");
    }

    public bool NoDerisionChatEnabled()
    {
        // Uses the bool overload, so this is true unless a parseable value says otherwise. A
        // present but unparseable string gives false.
        return GetGeneralParameter("noDerisionChatEnabled", true);
    }

    public void ParseBotChat()
    {
        // A configuration without a "botChat" section leaves BotChatAI's static values as they
        // were.
        if (!latestConfiguration.ContainsKey("botChat"))
        {
            return;
        }

        var botChatDictionary = latestConfiguration["botChat"] as List<object>;
        // Every entry writes the same static fields of BotChatAI, so with several entries only the
        // last one's values remain. A missing ChatProb falls back to 10.
        foreach (object entryConfig in botChatDictionary)
        {
            Dictionary<string, object> entry = entryConfig as Dictionary<string, object>;
            BotChatAI.botChatProb = ExtractIntFromDictionary("ChatProb", entry, 10);
            BotChatAI.wonEmoticons = extractIntArrayFromDictionary("WonEmoticons", entry);

            BotChatAI.wonPhrasesFK = extractIntArrayFromDictionary("WonPhrasesFK", entry);
            BotChatAI.wonPhrasesSR = extractIntArrayFromDictionary("WonPhrasesSR", entry);

            BotChatAI.loseEmoticons = extractIntArrayFromDictionary("LoseEmoticons", entry);
            BotChatAI.losePhrasesFK = extractIntArrayFromDictionary("LosePhrasesFK", entry);
            BotChatAI.losePhrasesSR = extractIntArrayFromDictionary("LosePhrasesSR", entry);
        }
    }

    /// <summary>
    /// Same parsing rules as ParseChatData: a comma list such as "2,5,10" gives {2, 5, 10}, and
    /// "none" or empty gives an empty array.
    /// </summary>
    public int[] GetFacebookInviteLoginLevels()
    {
        var dataArray = new int[0];
        string gostr = ExtractValue("facebookInviteLoginLevels", generalDictionary) as string;
        if (!string.IsNullOrEmpty(gostr) && gostr != "none")
        {
            string[] values = gostr.Split(new char[] { ',' });
            int length = values.Length;
            dataArray = new int[values.Length];
            for (int i = 0; i < length; i++)
            {
                dataArray[i] = int.Parse(values[i]);
            }
        }
        return dataArray;
    }

    public int[] GetFacebookInviteSpamRepeatIntervals()
    {
        var dataArray = new int[0];
        string gostr = ExtractValue("facebookInviteSpamRepeatIntervals", generalDictionary) as string;
        if (!string.IsNullOrEmpty(gostr) && gostr != "none")
        {
            string[] values = gostr.Split(new char[] { ',' });
            int length = values.Length;
            dataArray = new int[values.Length];
            for (int i = 0; i < length; i++)
            {
                dataArray[i] = int.Parse(values[i]);
            }
        }
        return dataArray;
    }

    public List<string> GetPromoList()
    {
        // Returns the live list, which IsPackPurchase also checks against.
        return extraProductsList;
    }

    public string GetExtraProductsData(string id, string dataId)
    {
        // Numeric values come back normalized through Convert.ToInt32, and anything that fails
        // conversion is returned as the raw string. Example: a stored double 5.6 returns "6", and
        // the string "abc" returns "abc". The catch repeats the dictionary lookup, so an unknown
        // id still throws out of the method.
        try
        {
            int number = Convert.ToInt32(ExtractValue(dataId, extraProductsDictionary[id]));
            return number.ToString();
        }
        catch (Exception)
        {
            return ExtractValue(dataId, extraProductsDictionary[id]) as string;
        }
    }

    public string GetPromoBundleId(string promoId)
    {
        return ExtractValue("bundleId", promoDictionary[promoId]) as string;
    }

    public Dictionary<string, object> GetExtraProductsData(string id)
    {
        return extraProductsDictionary[id];
    }

    public int GetPromoBundleNumber(string id)
    {
        try
        {
            // Calling ToString on a null value throws, and that exception, like a non-numeric
            // string or an unknown id, is caught and gives 0.
            string numberString = ExtractValue("numberOfProducts", extraProductsDictionary[id]).ToString();
            return Convert.ToInt32(numberString);
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// The promo getters below share one fallback rule: any exception, including an unknown
    /// promoId, returns a fixed value. Those values are level min 2, level max -1, triggers
    /// "0,3,6", duration 86400 and discount 70.
    /// </summary>
    public int GetPromoLevelMin(string promoId)
    {
        try
        {
            return Convert.ToInt32(ExtractValue("levelMin", promoDictionary[promoId]));
        }
        catch (Exception)
        {
            return 2;
        }
    }

    public int GetPromoLevelMax(string promoId)
    {
        try
        {
            return Convert.ToInt32(ExtractValue("levelMax", promoDictionary[promoId]));
        }
        catch (Exception)
        {
            return -1;
        }
    }

    public string GetPromoRewardTriggers(string promoId)
    {
        try
        {
            // The default is returned only when an exception occurs. A present non-string value
            // converts to null through the soft cast and is returned as null.
            return ExtractValue("rewardTriggers", promoDictionary[promoId]) as string;
        }
        catch (Exception)
        {
            return "0,3,6";
        }
    }

    public int GetPromoDuration(string promoId)
    {
        try
        {
            return Convert.ToInt32(ExtractValue("duration", promoDictionary[promoId]));
        }
        catch (Exception)
        {
            return 86400;
        }
    }

    public int GetPromoDiscountValue(string promoId)
    {
        try
        {
            return Convert.ToInt32(ExtractValue("discountValue", promoDictionary[promoId]));
        }
        catch (Exception)
        {
            return 70;
        }
    }

    public bool IsPromoActive(string promoId)
    {
        bool isActive = false;
        // Guards both a null promoDictionary and an unknown id, returning false in either case. As
        // elsewhere, a failed bool.TryParse also leaves false.
        if (promoDictionary != null && promoDictionary.ContainsKey(promoId))
        {
            string isActiveString = ExtractValue("isActive", promoDictionary[promoId]) as string;
            if (!string.IsNullOrEmpty(isActiveString) && !isActiveString.Equals("none"))
            {
                bool.TryParse(isActiveString, out isActive);
            }
        }
        return isActive;
    }

    public Dictionary<string, PromoSystemData> GetMcPromoSystemData()
    {
        return m_kPromoSystems;
    }



    //SpinWheel
    public List<SpinAndWinData.SpinPrize> GetSpinPrizes()
    {
        // The spin getters return the stored collections themselves, not copies, so callers share
        // them with this manager.
        return spinPrizes;
    }

    public List<SpinAndWinData.SpinPrize> GetSpinPrizesFree()
    {
        return spinPrizesFree;
    }

    public Dictionary<int, SpinAndWinData.SpinPrizeProbability> GetSpinPrizeProbabilities()
    {
        return spinPrizeProbabilities;
    }

    public Dictionary<int, SpinAndWinData.SpinPrizeProbability> GetSpinPrizeProbabilitiesFree()
    {
        return spinPrizeProbabilitiesFree;
    }

    public int SpinPrizeMaxCat
    {
        get
        {
            return spinPrizeMaxCat;
        }
    }

    public int SpinPrizeFreeMaxCat
    {
        get
        {
            return spinPrizeFreeMaxCat;
        }
    }

    public int WheelItemOnFirstSectionRandomMin
    {
        get
        {
            return wheelItemOnFirstSectionRandomMin;
        }
    }

    public int WheelItemOnFirstSectionRandomMax
    {
        get
        {
            return wheelItemOnFirstSectionRandomMax;
        }
    }

    public int WheelItemOnFirstSectionFreeRandomMin
    {
        get
        {
            return wheelItemOnFirstSectionFreeRandomMin;
        }
    }

    public int WheelItemOnFirstSectionFreeRandomMax
    {
        get
        {
            return wheelItemOnFirstSectionFreeRandomMax;
        }
    }

    public uint GetIncrementalPriceBracketValue(int productId)
    {
        // Products 3000/3003, 3001/3004 and 3002/3005 share one purchase counter, so buying either
        // product of a pair moves both into the same price bracket. Example: two buys of 3000 and
        // one of 3003 give 3 for either id. Other ids use their own history.
        if (productId == 3000 || productId == 3003)
        {
            return PlayerData.Instance.
                GetPurchaseHistory(3000) + PlayerData.Instance.GetPurchaseHistory(3003);
        }

        if (productId == 3001 || productId == 3004)
        {
            return PlayerData.Instance.
                GetPurchaseHistory(3001) + PlayerData.Instance.GetPurchaseHistory(3004);
        }

        if (productId == 3002 || productId == 3005)
        {
            return PlayerData.Instance.
            GetPurchaseHistory(3002) + PlayerData.Instance.GetPurchaseHistory(3005);
        }

        return PlayerData.Instance.GetPurchaseHistory(productId);
    }

    public OtherProductData GetOtherProductInfo(int id)
    {
        return otherProductsDictionary[id];
    }

    public OtherProductData GetOtherProductInfoByProductId(int id)
    {
        return otherProductsDictionaryByProductId.ContainsKey(id) ? otherProductsDictionaryByProductId[id] : null;
    }

    public ProductData GetProductInfo(string id)
    {
        // An unknown id returns null.
        if (productsDictionary.ContainsKey(id))
        {
            var productData = productsDictionary[id];
            var ipbData = new IncrementalPriceData();
            // When incremental pricing data exists for the product's current bracket, the price
            // fields are overridden on clonedData instead of productData, so the stored entry
            // keeps its base prices. The uncast price values are truncated to int. Otherwise the
            // stored entry is returned as is.
            if (GetIncrementalPriceData(productData.productId,
                GetIncrementalPriceBracketValue(productData.productId), 
                ref ipbData))
            {
                var clonedData = new ProductData();
                productData.Clone(ref clonedData);
                clonedData.price = (int)ipbData.price;
                clonedData.previousPrice = (int)ipbData.previousPrice;
                clonedData.freePercentage = (int)ipbData.freePercentage;
                return clonedData;
            }
            return productData;
        }
        return null;
    }

    public ProductData GetProductInfo(int productId)
    {
        ProductData prod = null;

        foreach (KeyValuePair<string, ProductData> entry in productsDictionary)
        {
            if (entry.Value.productId == productId)
            {
                // productId always equals the searched id at this point, so the middle condition
                // never holds. The effect is that the first match is taken and later matches
                // replace it only when their id does not end in "abtest". Example: entries
                // "x_abtest" then "x" select "x", while "x" then "x_abtest" keep "x".
                if (prod == null || prod.productId != entry.Value.productId || !entry.Value.id.EndsWith("abtest"))
                {
                    prod = entry.Value;
                }
            }
        }

        // Applies the same incremental-price override as the string overload, returning an
        // adjusted clone or the stored entry.
        if (prod != null)
        {
            var ipbData = new IncrementalPriceData();
            if (GetIncrementalPriceData(prod.productId,
                GetIncrementalPriceBracketValue(prod.productId), 
                ref ipbData))
            {
                var clonedData = new ProductData();
                prod.Clone(ref clonedData);
                clonedData.price = (int)ipbData.price;
                clonedData.previousPrice = (int)ipbData.previousPrice;
                clonedData.freePercentage = (int)ipbData.freePercentage;
                return clonedData;
            }
        }

        return prod;
    }

    public ShopSectionData GetShopSection(int index)
    {
        // Only the upper bound is checked, so a negative index reaches the list indexer.
        if (index < shopSectionsList.Count)
        {
            return shopSectionsList[index];
        }
        return null;
    }

    public List<ShopSectionData> GetAllShopSections()
    {
        return shopSectionsList;
    }

    public List<string> GetAllInappProductIds()
    {
        // Builds a new list on each call, holding the ids of products whose purchaseType is
        // exactly "inapp_purchase". An empty or null dictionary gives an empty list.
        List<string> inappProductIdsList = new List<string>();
        if (productsDictionary != null && productsDictionary.Count > 0)
        {
            foreach (KeyValuePair<string, ProductData> entry in productsDictionary)
            {
                if (entry.Value.purchaseType.Equals("inapp_purchase"))
                {
                    inappProductIdsList.Add(entry.Value.id);
                }
            }
            return inappProductIdsList;
        }
        else
        {
            return new List<string>();
        }
    }

    //GENERAL
    public int GetInt(string id, int defaultValue)
    {
        try
        {
            return Convert.ToInt32(ExtractValue(id, generalDictionary));
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public float GetFloat(string id, float defaultValue = 0f)
    {
        try
        {
            return (float)Convert.ToDouble(ExtractValue(id, generalDictionary));
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public bool GetBool(string id)
    {
        // Not wrapped in a try block. A string other than "true" or "false" (case-insensitive),
        // such as "1", throws a FormatException to the caller.
        return Convert.ToBoolean(ExtractValue(id, generalDictionary));
    }

    public string GetString(string id)
    {
        // Throws if ExtractValue yields null, since ToString is called on the result directly.
        return ExtractValue(id, generalDictionary).ToString();
    }

    public float GetRttValueForCompensation()
    {
        try
        {
           // Converted as an int and then widened to float, so fractional settings are rounded. A
           // string such as "2.5" fails Convert.ToInt32 and falls back to 0.
           return Convert.ToInt32(ExtractValue("rttCompThreshold", generalDictionary));
        }
        catch (Exception)
        {
            return 0;
        }
    }

    public float GetRttValueForCompensationRemove()
    {
        try
        {
            return Convert.ToInt32(ExtractValue("rttCompRemove", generalDictionary));
        }
        catch (Exception)
        {
            return 0;
        }
    }

    public CostData GetProductCost(string productId)
    {
        // productId here is the string key of productsDictionary, not the numeric productId. The
        // base price is returned without the incremental-price adjustment that GetProductInfo
        // applies.
        return new CostData(productsDictionary[productId].price, productsDictionary[productId].currency);
    }

    public int GetMaxWaitingForMatching()
    {
        try
        {
            // Falls back to 60 when the value cannot be converted.
            return Convert.ToInt32(ExtractValue("maxWatingMatchTime", generalDictionary));
        }
        catch (Exception)
        {
            return 60;
        }
    }

    public float GetMaxExitTierTime()
    {
        try
        {
            // Falls back to 0.5 when the value cannot be converted.
            return (float)Convert.ToDouble(ExtractValue("maxExitTierTime", generalDictionary));
        }
        catch (Exception)
        {
            return 0.5f;
        }
    }
    
    public int GetAttackerDefenderUnlockLevel()
    {
        // Returns 0 regardless of configuration.
        return 0;
    }

    public string GetUsernameLimitCharacters()
    {
        return ExtractValue("usernameLimitCharacters", generalDictionary).ToString();
    }

    public int GetMaxPingInactivityTime()
    {
        // Read once into a nullable field and reused. Unlike the negative-sentinel caches, any
        // value (including 0 or a negative number) counts as cached. A conversion failure is not
        // caught and leaves the field null, so the next call tries again.
        if (getMaxPingInactivityTime == null)
        {
            getMaxPingInactivityTime = Convert.ToInt32
                (ExtractValue("maxPingInactivityTime", generalDictionary));
        }

        return getMaxPingInactivityTime.Value;
    }

    public int GetMinPingInactivityTime()
    {
        if (getMinPingInactivityTime == null)
        {
            getMinPingInactivityTime = Convert.ToInt32
                (ExtractValue("minPingInactivityTime", generalDictionary));
        }

        return getMinPingInactivityTime.Value;
    }

    public bool IsRealPopulationForced()
    {
        // Only the exact text "1" forces real players. "true", "01" or a numeric value whose text
        // differs all give false.
        string forceRealPlayers = ExtractValue("realPopulation", generalDictionary).ToString();
        return forceRealPlayers == "1";
    }

    public bool IsInviteFriendPopupEnabled()
    {
        return ExtractBoolFromDictionary("inviteFriendPopupEnabled", generalDictionary, false);
    }

    public int GetInviteFriendPopupLevelMin()
    {
        // Defaults to level 4 when the value is missing.
        return ExtractIntFromDictionary("inviteFriendPopupLevelMin", generalDictionary, 4);
    }

    public bool IsFacebookInvitePrizePopupEnabled()
    {
        return ExtractBoolFromDictionary("facebookInvitePrizePopupIsEnable", generalDictionary, false);
    }

    private void ParseGeneralList()
    {
        // Each element of generalList replaces generalDictionary in turn, so only the last
        // element's settings are used. A non-dictionary element makes it null through the soft
        // cast. Every general getter reads this field, so this step must come first.
        generalDictionary = new Dictionary<string, object>();
        var generalListDictionary = latestConfiguration["generalList"] as List<object>;

        foreach (object entryConfig in generalListDictionary)
        {
            generalDictionary = entryConfig as Dictionary<string, object>;
        }

        // Called only after generalDictionary is filled, because the getters used below read from
        // it.
        DisableCameraFix = ParseDisableCameraFix();

        FakeServer.SROpponentWaitTime_medium = GetFloat("SROpponentWaitTime_medium", 0.92f);
        FakeServer.SROpponentWaitTime_hard = GetFloat("SROpponentWaitTime_hard", 0.9f);
        FakeServer.SROpponentWaitTime_very_hard = GetFloat("SROpponentWaitTime_very_hard", 0.75f);
        FakeServer.SROpponentWaitTime_ultra_hard = GetFloat("SROpponentWaitTime_ultra_hard", 0.64f);

        // The same careerUnlockLevel setting feeds both PlayerData.MORE_UNLOCK_LEVEL and
        // CareerManager.CAREER_UNLOCK_LEVEL. Any value above 0 for careerTierPopupAutoOpen turns
        // auto-open on.
        PlayerData.MORE_UNLOCK_LEVEL = GetInt("careerUnlockLevel", 2);
        CareerManager.CAREER_UNLOCK_LEVEL = GetInt("careerUnlockLevel", 2);
        CareerManager.CAREER_TIER_POPUP_AUTO_OPEN = GetInt("careerTierPopupAutoOpen", 1) > 0;

        // The settings below are written only when their key exists, so a configuration without
        // them leaves the current static or field values in place. The shot heights pass their
        // current value as the fallback for the same reason.
        if (generalDictionary.ContainsKey("targetWindowTime"))
        {
            Soccer.Soccer.targetWindowTime = GetFloat("targetWindowTime", 0.1f);
        }

        if (generalDictionary.ContainsKey("enableOpponentProfile"))
        {
            soccer.BotProfileCreator.enableOpponentProfile = ExtractBoolFromDictionary("enableOpponentProfile", generalDictionary, false);
        }
        if (generalDictionary.ContainsKey("heightForDirectShotSR"))
        {
            heightForDirectShotSR = ExtractFloatFromDictionary("heightForDirectShotSR", generalDictionary, heightForDirectShotSR);
        }
        if (generalDictionary.ContainsKey("heightForDirectShotFK"))
        {
            heightForDirectShotFK = ExtractFloatFromDictionary("heightForDirectShotFK", generalDictionary, heightForDirectShotFK);
        }
       
    }

    public void ParseEndlessInfiniteMatchesForCareer(out bool endlessInfiniteMatchesAreEnabled, out int endlessInfiniteMatchesProductId)
    {
        // Both keys must be present to enable endless matches. If either is missing, the feature
        // is off and the product id is 0.
        if(generalDictionary.ContainsKey("enableEndlessInfiniteMatches") && 
            generalDictionary.ContainsKey("endlessInfiniteMatchesProductId"))
        {
            endlessInfiniteMatchesAreEnabled = ParseABTest("enableEndlessInfiniteMatches", generalDictionary, false);
            endlessInfiniteMatchesProductId = ExtractIntFromDictionary("endlessInfiniteMatchesProductId", generalDictionary, 0);            
        }
        else
        {
            endlessInfiniteMatchesAreEnabled = false;
            endlessInfiniteMatchesProductId = 0;
        }
    }
}
