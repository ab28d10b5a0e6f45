/*
 * Turns the parsed server configuration held in latestConfiguration into typed game data, such as
 * level perception settings, match tiers, products, balls, spin-wheel prizes and stadium scenes.
 * Each parser reads the list of JSON objects under one top-level key and pulls fields through
 * ExtractValue and the typed Extract helpers. It then either fills a collection on this class or
 * pushes the values into another manager or static holder. Most parsers rebuild their collection
 * on each call, so a re-parse replaces earlier data, but customizationAssetBundlePackNames is only
 * appended to. Order matters in places: ParseBallsBonusDictionary does nothing until
 * ballsJsonsDictionary is filled, and UpdateTiersData only touches tiers already present in
 * tiersData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DALTETEC.Core;
using DALTETEC.Core.AssetBundleDownloader;

public partial class ConfigurationManager : MonoBehaviour {
	//Parse level perception from json
	public LevelPerceptionManager.Configuration ParseLevelPerceptionConfiguration() {
		// Both keys must be present. Otherwise an all-zero configuration with no level ranges is
		// returned, which is also what the caller gets when no entry matches the client version.
		if (!latestConfiguration.ContainsKey("levelPerception") || !latestConfiguration.ContainsKey("levelPerceptionRanges")) {
			return new LevelPerceptionManager.Configuration() {
				maxDataInRam = 0,
				maxDataOnDisk = 0,
				maxTimePeriod = 0,
				recoveryPeriod = 0
			};
		}
		// Entries are scanned in list order, and each entry whose clientMinVersion is at or below
		// this client's version replaces the previous result, so the last qualifying entry wins.
		// For example, with minimums 0, 10 and 20 and a client version of 15, the values come from
		// the second entry. Missing fields fall back to 30, 10, 43200 and 86400.
		int clientVersion = GetClientVersionId(ServerConnection.CLIENT_VERSION);
		LevelPerceptionManager.Configuration result = null;
		List<object> list = latestConfiguration["levelPerception"] as List<object>;
		foreach (var o in list) {
			var dict = o as Dictionary<string, object>;
			int minClientVersion = ExtractIntFromDictionary("clientMinVersion", dict, 0);
			if (minClientVersion <= clientVersion) {
				result = new LevelPerceptionManager.Configuration();
				result.maxDataInRam = ExtractIntFromDictionary("maxDataInRam", dict, 30);
				result.maxDataOnDisk = ExtractIntFromDictionary("maxDataOnDisk", dict, 10);
				result.recoveryPeriod = ExtractIntFromDictionary("recoveryPeriod", dict, 43200); //12 hours
				result.maxTimePeriod = ExtractIntFromDictionary("maxTimePeriod", dict, 86400); //24 hours
			}
		}

		if (result == null) {
			return new LevelPerceptionManager.Configuration() {
				maxDataInRam = 0,
				maxDataOnDisk = 0,
				maxTimePeriod = 0,
				recoveryPeriod = 0
			};
		}

		// A new LevelRange starts whenever fromPlayerLevel differs from the last range added, so
		// entries are grouped only when adjacent. Levels 1, 1, 5 in that order give two ranges,
		// the first holding two spans. Levels 1, 5, 1 give three ranges, so entries for one level
		// must sit next to each other to share a range.
		result.levelRanges = new List<LevelPerceptionManager.LevelRange>();
		list = latestConfiguration["levelPerceptionRanges"] as List<object>;
		foreach (var o in list) {
			var dict = o as Dictionary<string, object>;
			LevelPerceptionManager.LevelRange tmpRange;
			int tmpNextRangeLevel = ExtractIntFromDictionary("fromPlayerLevel", dict, 0);

			if (result.levelRanges.Count == 0 || result.levelRanges.GetLastItem().playerLevel != tmpNextRangeLevel) {
				tmpRange = new LevelPerceptionManager.LevelRange {
					playerLevel = tmpNextRangeLevel,
					levelSpans = new List<LevelPerceptionManager.LevelSpan>()
				};
				result.levelRanges.Add(tmpRange);
			} else {
				tmpRange = result.levelRanges.GetLastItem();
			}
            
			// Each entry becomes one span in its range. A missing fromLevelDifference defaults to
			// 5 and a missing value defaults to -1.
			tmpRange.levelSpans.Add(new LevelPerceptionManager.LevelSpan() {
				levelDifference = ExtractIntFromDictionary("fromLevelDifference", dict, 5),
				baseVariation = ExtractIntFromDictionary("value", dict, -1)
			});
		}

		return result;
	}
	
	/// <summary>
	/// Each iteration replaces socialDictionary, so only the last object in socialConfig survives.
	/// An empty list leaves it as the fresh empty dictionary.
	/// </summary>
	private void ParseSocialList() {
		socialDictionary = new Dictionary<string, object>();
		List<object> list = latestConfiguration["socialConfig"] as List<object>;
		foreach (var o in list) {
			socialDictionary = o as Dictionary<string, object>;
		}
	}

	private void ParseLagParams() {
		Dictionary<string, object> lagParamsDictionary = new Dictionary<string, object>();
		List<object> list = latestConfiguration["lagParams"] as List<object>;
		foreach (var o in list) {
			lagParamsDictionary = o as Dictionary<string, object>;
		}

		// As with the social list, the last object in lagParams supplies every value, and each
		// missing key falls back to the default shown. An empty list therefore turns all the lag
		// flags off and leaves the thresholds and factors at their defaults. The results go to
		// static members of LagParams rather than to this instance.
		LagParams.InputLagEnabled= ExtractBoolFromDictionary("inputLagEnabled", lagParamsDictionary, false);
		LagParams.InputLagMaxRTT = ExtractFloatFromDictionary("inputLagMaxRTT", lagParamsDictionary, 320f);
		LagParams.InputLagMinRTT = ExtractFloatFromDictionary("inputLagMinRTT", lagParamsDictionary, 300f);
		LagParams.BallInputLagAttackerDefenderEnabled = ExtractBoolFromDictionary("ballInputLagAttackerDefenderEnabled", lagParamsDictionary, false);
		LagParams.BallInputLagAttackerDefenderThreshold = ExtractFloatFromDictionary("ballInputLagAttackerDefenderThreshold", lagParamsDictionary, 250f);
		LagParams.BallInputLagAttackerDefenderBigThreshold = ExtractFloatFromDictionary("ballInputLagAttackerDefenderBigThreshold", lagParamsDictionary, 350f);
		LagParams.BallInputLagAttackerDefenderFactor = ExtractFloatFromDictionary("ballInputLagAttackerDefenderFactor", lagParamsDictionary, 0.85f);
		LagParams.BallInputLagAttackerDefenderBigFactor = ExtractFloatFromDictionary("ballInputLagAttackerDefenderBigFactor", lagParamsDictionary, 0.835f);
		LagParams.BallInputLagShootingEnabled = ExtractBoolFromDictionary("ballInputLagShootingEnabled", lagParamsDictionary, false);
		LagParams.BallInputLagShootingLastShotWindow = ExtractFloatFromDictionary("ballInputLagShootingLastShotWindow", lagParamsDictionary, 2.5f);
		LagParams.BallInputLagShootingRTTLerpedAvg = ExtractFloatFromDictionary("ballInputLagShootingRTTLerpedAvg", lagParamsDictionary, 220f);
		LagParams.BallInputLagShootingFactor = ExtractFloatFromDictionary("ballInputLagShootingFactor", lagParamsDictionary, 1.12f);
		LagParams.StealInputLagEnabled = ExtractBoolFromDictionary("stealInputLagEnabled", lagParamsDictionary, false);
		LagParams.StealInputLagThreshold = ExtractFloatFromDictionary("stealInputLagThreshold", lagParamsDictionary, 300f);
		LagParams.StealInputLagFactor = ExtractFloatFromDictionary("stealInputLagFactor", lagParamsDictionary, 0.1f);
	}
	
	/// <summary>
	/// Entries are keyed by their id converted to int. A repeated id makes Dictionary.Add throw,
	/// leaving the dictionary partly filled.
	/// </summary>
	private void ParseProgressionList() {
		progressDictionary = new Dictionary<int, Dictionary<string, object>> ();
		List<object> list = latestConfiguration["xpProgressionList"] as List<object>;
		foreach (var o in list) {
			var dict = o as Dictionary<string, object>;
			progressDictionary.Add(Convert.ToInt32(ExtractValue("id", dict)), dict);
		}
	}
	
	/// <summary>
	/// Uses the same id-keyed scheme as ParseProgressionList, over leaguesList.
	/// </summary>
	private void ParseLeagueData() {
		leaguesDictionary = new Dictionary<int, Dictionary<string, object>>();
		List<object> list = latestConfiguration["leaguesList"] as List<object>;
		foreach (var o in list) {
			var dict = o as Dictionary<string, object>;
			leaguesDictionary.Add(Convert.ToInt32(ExtractValue("id", dict)), dict);
		}
	}
	
	/// <summary>
	/// Keyed by the name string rather than an int id; a repeated name throws, as in the id-keyed
	/// parsers.
	/// </summary>
	private void ParseLeaderboardPrizes() {
		leaderboardPrizeDictionary = new Dictionary<string, Dictionary<string, object>>();
		List<object> list = latestConfiguration["leaderboardsPrizesBonus"] as List<object>;
		foreach (var o in list) {
			var dict = o as Dictionary<string, object>;
			leaderboardPrizeDictionary.Add(ExtractValue("name", dict) as string, dict);
		}
	}
	
	/// <summary>
	/// specialPacks takes precedence, and promoData is read only when specialPacks is absent. When
	/// either key exists and a GameManager is present, promo activation is re-checked after the
	/// dictionary is filled. With neither key, the dictionary stays empty and no check is made.
	/// </summary>
	private void ParsePromoData() {
		promoDictionary = new Dictionary<string, Dictionary<string, object>>();

		if (latestConfiguration.ContainsKey("specialPacks")) { 
			List<object> list = latestConfiguration["specialPacks"] as List<object>;
			foreach (var o in list) {
				var dict = o as Dictionary<string, object>;
				promoDictionary.Add(ExtractValue("id", dict) as string, dict);
			}
			if (GameManager.Instance != null) GameManager.Instance.CheckPromoActivation();
		} else if (latestConfiguration.ContainsKey("promoData")) {
			List<object> list = latestConfiguration["promoData"] as List<object>;
			foreach (var o in list) {
				var dict = o as Dictionary<string, object>;
				promoDictionary.Add(ExtractValue("id", dict) as string, dict);
			}
			if (GameManager.Instance != null) GameManager.Instance.CheckPromoActivation();
		}
	}

	/// <summary>
	/// Does nothing when gdprParams is missing or no SoccerGDPR instance exists yet. Because the
	/// method is public, it can be called again once the instance is available.
	/// </summary>
	public void ParseGdprParams () {
		if (!latestConfiguration.ContainsKey("gdprParams")) return;
        
		//GDPR can exist but not be initialized because it may depend on server config params
		if (SoccerGDPR.Instance == null) return;

		List<object> list = latestConfiguration["gdprParams"] as List<object>;
		Dictionary<string, object> gdprParamsDictionary = new Dictionary<string, object>();
		// Only the last object in the list is used, as with the other single-object settings
		// lists.
		foreach (var o in list) {
			gdprParamsDictionary = o as Dictionary<string, object>;
		}

		//New Policy specific data
		GDPRManager.PrivacyPolicyParameters ppEpsilon = new GDPRManager.PrivacyPolicyParameters();
		// Defaults when keys are missing: the popup is enabled, the policy-with-ad-consent
		// variation is on and the just-policy variation is off, with at most 5 repetitions every 2
		// sessions.
		ppEpsilon.isEnabled = ExtractBoolFromDictionary ("privacyPolicyPopupIsEnabled", gdprParamsDictionary, true);

		ppEpsilon.variationJustPolicyIsEnabled = ExtractBoolFromDictionary ("enableVariationJustPrivacyPolicy", gdprParamsDictionary, false);
		ppEpsilon.variationPolicyWithAdConsentIsEnabled = ExtractBoolFromDictionary ("EnableVariationPolicyWithAdConsent", gdprParamsDictionary, true);

		ppEpsilon.repetitionsMaxTimes = ExtractIntFromDictionary ("privacyPolicyPopupRepetitionsMaxTimes", gdprParamsDictionary, 5);
		ppEpsilon.repetitionsSessionsInterval = ExtractIntFromDictionary ("privacyPolicyPopupRepetitionsSessionsInterval", gdprParamsDictionary, 2);

		//Ad Consent specific data
		GDPRManager.AdConsentParameters acDelta = new GDPRManager.AdConsentParameters();
		// Ad consent defaults: denial does not lead to a video, and the repetition request
		// interval is 1. Both parameter objects are handed over together in one
		// SetConfigurationParameters call.
		acDelta.denialTakesToVideo = ExtractBoolFromDictionary ("adConsentDenialTakesToVideo", gdprParamsDictionary, false);

		acDelta.repetitionsRequestsInterval = ExtractIntFromDictionary ("adConsentPopupRepetitionsRequestsInterval", gdprParamsDictionary, 1);

		SoccerGDPR.Instance.SetConfigurationParameters (ppEpsilon, acDelta);
	}


	/// <summary>
	/// Prizes are split into a gold list and a free list by isGoldSpinPrize. The flag is compared
	/// case-insensitively with "yes", and any other value counts as free.
	/// </summary>
	private void ParseSpinPrizes() {
		spinPrizes = new List<SpinAndWinData.SpinPrize>();
		spinPrizesFree = new List<SpinAndWinData.SpinPrize>();
		// The maximum categories start at -1, so a list with no prizes keeps -1. Each prize raises
		// its own list's maximum; for example, categories 0, 2, 1 leave it at 2.
		spinPrizeMaxCat=-1;
		spinPrizeFreeMaxCat=-1;
		List<object> list = latestConfiguration["dailySpin"] as List<object>;
		foreach (var o in list) {
			var dict = o as Dictionary<string, object>;
			
				SpinAndWinData.SpinPrize prize;
				prize = new SpinAndWinData.SpinPrize();
				prize.type = (ExtractValue("type", dict) as string) ;
				prize.amount = Convert.ToInt32(ExtractValue("amount", dict));
				prize.cat = Convert.ToInt32(ExtractValue("category", dict));

				if((ExtractValue("isGoldSpinPrize", dict) as string).ToLower()=="yes"){
				spinPrizes.Add(prize);
					if(prize.cat>spinPrizeMaxCat){
						spinPrizeMaxCat=prize.cat;
					}
				}else{
					spinPrizesFree.Add(prize);
					if(prize.cat>spinPrizeFreeMaxCat){
						spinPrizeFreeMaxCat=prize.cat;
					}
				}

				


		}
	}
	
	/// <summary>
	/// Rows with a negative category are not prizes. They set the min and max (option1 and option2)
	/// of the random range for the wheel's first section, gold or free by the same flag, and are
	/// then skipped. A later row of this kind overwrites an earlier one.
	/// </summary>
	private void ParseSpinPrizesProbability() {
		spinPrizeProbabilities = new Dictionary<int, SpinAndWinData.SpinPrizeProbability> ();
		spinPrizeProbabilitiesFree = new Dictionary<int, SpinAndWinData.SpinPrizeProbability> ();
		List<object> list = latestConfiguration["wheelItemsDistribution"] as List<object>;

		foreach (var o in list) {
			var dict = o as Dictionary<string, object>;
			int category=Convert.ToInt32(ExtractValue("category", dict));
			bool isGoldSpinPrize=(ExtractValue("isGoldSpinPrize", dict) as string).ToLower()=="yes";

			if(category<0){
				if(isGoldSpinPrize){
					wheelItemOnFirstSectionRandomMin = Convert.ToInt32(ExtractValue("option1", dict));
					wheelItemOnFirstSectionRandomMax = Convert.ToInt32(ExtractValue("option2", dict));
				}else{
					wheelItemOnFirstSectionFreeRandomMin = Convert.ToInt32(ExtractValue("option1", dict));
					wheelItemOnFirstSectionFreeRandomMax = Convert.ToInt32(ExtractValue("option2", dict));
				}
				continue;
			}

			// Every other row becomes one probability record per category within its gold or free
			// set. A category repeated within one set makes Add throw.
			SpinAndWinData.SpinPrizeProbability prizeProbability;
			prizeProbability = new SpinAndWinData.SpinPrizeProbability ();
			prizeProbability.option1 = Convert.ToInt32(ExtractValue("option1", dict));
			prizeProbability.option2 = Convert.ToInt32(ExtractValue("option2", dict));
			prizeProbability.option1Chance = Convert.ToInt32(ExtractValue("option1chance", dict));
			if(isGoldSpinPrize){
				spinPrizeProbabilities.Add (category, prizeProbability);
			}else{
				spinPrizeProbabilitiesFree.Add(category,prizeProbability);
			}
		}
	}

	/// <summary>
	/// With originalTierData null, a new tier is built and id, package and packageName are read.
	/// With an existing tier, those three are kept and every other field is overwritten in place,
	/// which is how UpdateTiersData refreshes tiers. The package text is lower-cased before
	/// EnumParser parses it.
	/// </summary>
	private TierData ParseTierData(Dictionary<string, object> entryDictionary, TierData originalTierData = null) {
		TierData tierData = originalTierData != null ? originalTierData : new TierData();

		if (originalTierData == null) {
			tierData.id = Convert.ToInt32(ExtractValue("id", entryDictionary));
			tierData.package = EnumParser<StagePackage>.Parse((ExtractValue("package", entryDictionary) as string).ToLowerInvariant());
			tierData.packageName = ExtractNullableString("packageName", entryDictionary);
		}

		tierData.displayName = ExtractValue("name", entryDictionary) as string;

		// Without an explicit tierId, the id is the last character of the display name parsed as
		// an int. "Tier 3" gives 3, "Tier 12" gives 2, and a name not ending in a digit makes
		// int.Parse throw.
		if (entryDictionary.ContainsKey("tierId")) {
			tierData.TierId = ExtractIntFromDictionary("tierId", entryDictionary, 0);
		}else {
			tierData.TierId = int.Parse(tierData.displayName.Substring(tierData.displayName.Length - 1));
		}

		tierData.stageName = ExtractValue("level", entryDictionary) as string;
		// Entry fee and prize come from ParseKVMap over the alternatives key, with the plain price
		// or prize value converted to int and passed in as well.
		tierData.entryFee = ParseKVMap("feeAlternatives", entryDictionary, Convert.ToInt32(ExtractValue("price", entryDictionary)));
		tierData.prize = ParseKVMap("prizeAlternatives", entryDictionary, Convert.ToInt32(ExtractValue("prize", entryDictionary)));
		tierData.taxes = Convert.ToInt32(ExtractValue("taxes", entryDictionary));
		tierData.pointsToWin = Convert.ToInt32(ExtractValue("goalsNeeded", entryDictionary));
		// Gameplay and rule types use Enum.Parse, which is case-sensitive and throws on a name
		// that is not in the enum.
		tierData.gameplayType = (GameManager.GameplayTypes)Enum.Parse(typeof(GameManager.GameplayTypes), ExtractValue("tierGameplay", entryDictionary) as string);
		tierData.gameplayRuleType = (GameManager.GameplayRuleTypes)Enum.Parse(typeof(GameManager.GameplayRuleTypes), ExtractValue("tierRule", entryDictionary) as string);
		tierData.titleBackgroundColor = ParseColor(ExtractValue("backgroundColor", entryDictionary) as string);
		// A logoRect of "none" yields ParseRect's fixed default rectangle.
		tierData.logoRect = ParseRect(ExtractValue("logoRect", entryDictionary) as string);
		tierData.turnTimeout = Convert.ToInt32(ExtractValue("turnTimeout", entryDictionary));
		tierData.rewardXpWin = Convert.ToInt32(ExtractValue("xpRewardWin", entryDictionary));
		tierData.rewardXpLoss = Convert.ToInt32(ExtractValue("xpRewardLose", entryDictionary));
		tierData.backgroundImage = ExtractNullableString("backgroundImage", entryDictionary);
		tierData.logoImage = ExtractNullableString("logoImage", entryDictionary);
		tierData.matchDuration = Convert.ToInt32(ExtractValue("matchDuration", entryDictionary));
		// Yes/no flags throughout are strings compared case-insensitively with "yes"; anything
		// else is false.
		tierData.isComingSoon = (ExtractValue("comingSoonFlag", entryDictionary) as string).ToLower() == "yes";
		// The population fields use "none" for an empty array and otherwise hold comma-separated
		// numbers.
		tierData.populationThresholds = ParseIntArray(ExtractValue("populationThresholds", entryDictionary) as string);
		tierData.populationMultipliers = ParseFloatArray(ExtractValue("populationMultipliers", entryDictionary) as string);
		tierData.populationRandomPlusPerc = ParseIntArray(ExtractValue("populationRandomPlusPerc", entryDictionary) as string);

        tierData.ambienceSoundName = ExtractValue("ambienceSoundName", entryDictionary) as string;
        // The volume is read through ToString, so both numeric and string values are accepted.
        // "none" or an empty string gives 0.3; otherwise the text is parsed with the invariant
        // culture, so "0.5" means one half.
        string temp = ExtractValue("ambienceSoundVolume", entryDictionary).ToString();
        tierData.ambienceSoundVolume = (temp.Equals("none") || temp.Equals(string.Empty)) ? 0.3f : float.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);

        tierData.playerLightEnabled = (ExtractValue("playerLightEnabled", entryDictionary) as string).ToLower() == "yes";

        tierData.imagesBundleName = ExtractValue("imagesBundleName", entryDictionary) as string;
        // The Rate fields use case-sensitive Enum.Parse, like the gameplay types.
        tierData.movingTargetsRate = (Rate)Enum.Parse(typeof(Rate), (ExtractValue("movingTargets", entryDictionary) as string));
        tierData.wallsRate = (Rate)Enum.Parse(typeof(Rate), (ExtractValue("walls", entryDictionary) as string));
        // wallPattern is optional and applied only when it splits into exactly two integers, so
        // "3,5" gives WallPattern(3, 5). Any other count leaves the pattern untouched, which on an
        // update keeps the previous value.
        if(entryDictionary.ContainsKey("wallPattern")) {
            string variationsString = ExtractStringFromDictionary("wallPattern", entryDictionary, string.Empty);
            string[] array = variationsString.Split(',');
            if (array.Length == 2) {
                tierData.wallPattern = new WallPattern(int.Parse(array[0]), int.Parse(array[1]));
            }
        }
        tierData.luckyBallRate = (Rate)Enum.Parse(typeof(Rate), (ExtractValue("luckyBall", entryDictionary) as string));

        // tricks is on only for the exact value 1. The remaining fields are optional and default
        // to 0.
        tierData.tricks = Convert.ToInt32(ExtractValue("tricks", entryDictionary)) == 1;
        tierData.movingWallSpeed = ExtractFloatFromDictionary("wallsSpeed", entryDictionary, 0f);
        tierData.movingWallDisplacement = ExtractFloatFromDictionary("wallsDisp", entryDictionary, 0f);
        tierData.stadiumId = ExtractIntFromDictionary("stadiumId", entryDictionary, 0);
        tierData.levelLock = ExtractIntFromDictionary("levelLock", entryDictionary, 0);
        return tierData;
    }

    /// <summary>
    /// An entry is parsed only if hidden is "no" (case-insensitive), the client version reaches
    /// minClientVersion, and the coming-soon flag equals parseComingSoon. Accepted tiers are added
    /// by id, so an id already in tiersData, including one added by an earlier pass, throws.
    /// </summary>
    private void ParseTiers(List<object> currentList, ref Dictionary<int, TierData> tiersData, bool parseComingSoon) {
	    List<string> packagesToDownload = new List<string>();
        int clientVersion = GetClientVersionId(ServerConnection.CLIENT_VERSION);
        foreach (var entry in currentList) {
            var entryDictionary = entry as Dictionary<string, object>;
            if ((ExtractValue("hidden", entryDictionary) as string).ToLower() == "no") {
                int minClientVersion = ExtractIntFromDictionary("minClientVersion", entryDictionary, 0);
                if (clientVersion >= minClientVersion) {
                    bool isTierComingSoon = (ExtractValue("comingSoonFlag", entryDictionary) as string).ToLower() == "yes";
                    if (isTierComingSoon == parseComingSoon) {
                        TierData tierData = ParseTierData(entryDictionary);
						// Distinct non-empty package names are gathered so that
						// TiersAndStadiumsDownloadsManager gets one request for the whole list. No
						// request is made when no tier names a package.
						if (!string.IsNullOrEmpty(tierData.packageName) && !packagesToDownload.Contains(tierData.packageName)) {
							packagesToDownload.Add(tierData.packageName);
						}
						tiersData.Add(tierData.id, tierData);
					}
				}
			}
		}

        if (packagesToDownload.Count > 0) TiersAndStadiumsDownloadsManager.Get().LoadRequest(packagesToDownload);
	}

	/// <summary>
	/// Refreshes tiers already in tiersData without adding or removing any. Unknown ids are
	/// ignored, and entries flagged coming soon leave the stored tier unchanged. The hidden flag
	/// and the minimum client version are not checked here.
	/// </summary>
	private void UpdateTiersData(List<object> currentList, ref Dictionary<int, TierData> tiersData) {
		foreach (var entry in currentList) {
			var entryDictionary = entry as Dictionary<string, object>;
			int id = Convert.ToInt32(ExtractValue("id", entryDictionary));
			if (tiersData.ContainsKey(id)) {
				bool isComingSoon = (ExtractValue("comingSoonFlag", entryDictionary) as string).ToLower() == "yes";
				if (!isComingSoon) {
					ParseTierData(entryDictionary, tiersData[id]);
				}
			}
		}
	}

	/// <summary>
	/// Reads playerMatchesList in two passes: the available tiers first, then the coming-soon ones.
	/// Each pass can issue its own download request.
	/// </summary>
	private void ParseCostAndWinningsList() {
		tiersData = new Dictionary<int, TierData>();
		List<object> currentList = latestConfiguration["playerMatchesList"] as List<object>;
		ParseTiers(currentList, ref tiersData, false);
		currentList = latestConfiguration["playerMatchesList"] as List<object>;
		ParseTiers(currentList, ref tiersData, true);
	}
	
	/// <summary>
	/// The colour string is four comma-separated 0-255 components in RGBA order, each divided by
	/// 255. For example, "255,128,0,255" becomes (1, about 0.502, 0, 1).
	/// </summary>
	private Color ParseColor(string colorString) {
		string[] colors = colorString.Split(',');
		return new Color(float.Parse(colors[0]) / 255, float.Parse(colors[1]) / 255, float.Parse(colors[2]) / 255, float.Parse(colors[3]) / 255);
	}
	
	/// <summary>
	/// "none" gives the fixed rect with x 0, y 270, width 300 and height 150. Otherwise the string
	/// holds four comma-separated numbers in x, y, width, height order.
	/// </summary>
	private Rect ParseRect(string rectString) {
		if (rectString == "none") {
			return new Rect(0, 270, 300, 150);
		}
		string[] sizes = rectString.Split(',');
		return new Rect(float.Parse(sizes[0]), float.Parse(sizes[1]), float.Parse(sizes[2]), float.Parse(sizes[3]));
	}
	
	/// <summary>
	/// "none" gives an empty array. Otherwise each comma-separated part is parsed, so "1,2,3" gives
	/// {1, 2, 3}, and an empty part makes int.Parse throw.
	/// </summary>
	private int[] ParseIntArray(string intString) {
		if (intString == "none") {
			return new int[0];
		}
		string[] array = intString.Split(',');
		int[] result = new int[array.Length];
		for (var index = 0; index < array.Length; index++) {
			result[index] = int.Parse(array[index]);
		}
		return result;
	}
	
	private float[] ParseFloatArray(string intString) {
		if (intString == "none") {
			return new float[0];
		}
		string[] array = intString.Split(',');
		float[] result = new float[array.Length];
		for (var index = 0; index < array.Length; index++) {
			// float.Parse uses the invariant culture, so the config always uses a period as the
			// decimal separator.
			result[index] = float.Parse(array[index], System.Globalization.CultureInfo.InvariantCulture);
		}
		return result;
	}
	
	/// <summary>
	/// "none" gives an empty array. Otherwise the parts are returned as split, without trimming, so
	/// "a, b" gives "a" and " b".
	/// </summary>
	private string[] ParseStringArray(string stringString) {
		if (stringString.Equals("none")) {
			return new string[0];
		}
		return stringString.Split(',');
	}

	/// <summary>
	/// Each product goes into two indexes. In the index by id, a repeated id throws. In the index
	/// by productId, the first product with a given productId is kept and later ones are skipped.
	/// </summary>
	private void ParseOtherProductsList() {
		otherProductsDictionary = new Dictionary<int, OtherProductData>();
		otherProductsDictionaryByProductId = new Dictionary<int, OtherProductData>();
		List<object> currentList = latestConfiguration[ "purchasesOtherList" ] as List<object>;
		foreach( var obj in currentList )
		{
			var jsonEntry = obj as Dictionary< string, object >;
			var opd = new OtherProductData();
			opd.id = Convert.ToInt32( ExtractValue( "id", jsonEntry ) );
			opd.type = ExtractValue( "type", jsonEntry ) as string;
			opd.productId = Convert.ToInt32( ExtractValue( "productId", jsonEntry ) );
			opd.priceList = ParseIntArray (ExtractValue( "priceList", jsonEntry ) as string );
			opd.currencyList = ParseStringArray( ExtractValue( "currencyList", jsonEntry ) as string );
			otherProductsDictionary.Add (opd.id, opd);
			if (!otherProductsDictionaryByProductId.ContainsKey(opd.productId)) {
				otherProductsDictionaryByProductId.Add (opd.productId, opd);
			}
		}
	}

	/// <summary>
	/// Products are keyed by their string id, and a repeated id throws.
	/// </summary>
	private void ParseProductsList() {
		productsDictionary = new Dictionary<string, ProductData>();
		List<object> currentList = latestConfiguration[ "purchasesList" ] as List<object>;
		foreach (var obj in currentList) {
			var jsonEntry = obj as Dictionary<string, object>;
			var pd = new ProductData();
			pd.amount = Convert.ToInt32(ExtractValue("amount", jsonEntry));
			pd.currency = ExtractValue("currency", jsonEntry) as string;
			pd.id = ExtractValue("id", jsonEntry) as string;
			pd.price = Convert.ToInt32(ExtractValue("price", jsonEntry));
			pd.productId = Convert.ToInt32(ExtractValue("productId", jsonEntry));
			pd.productType = ExtractValue("productType", jsonEntry) as string;
			pd.purchaseType = ExtractValue("purchaseType", jsonEntry) as string;
			pd.promotionType = ExtractValue("promotionType", jsonEntry) as string;
			pd.shopSection = ExtractValue("shopSection", jsonEntry) as string;
			
			// The three optional numbers accept "none" as 0. The string reads only detect that
			// marker: when the value is not a string, the as-cast gives null and the raw value
			// goes to Convert.ToInt32. A JSON number such as 20 is therefore accepted too.
			string prevAmountStr = ExtractValue("previousAmount", jsonEntry) as string;
			string prevPriceStr = ExtractValue("previousPrice", jsonEntry) as string;
			string freePercentageStr = ExtractValue("freePercentage", jsonEntry) as string;
			
			pd.previousAmount = (prevAmountStr != null && prevAmountStr.Equals("none") ? 0 : Convert.ToInt32(ExtractValue("previousAmount", jsonEntry)));
			pd.previousPrice = (prevPriceStr != null && prevPriceStr.Equals("none") ? 0 : Convert.ToInt32(ExtractValue("previousPrice", jsonEntry)));
			pd.freePercentage = (freePercentageStr != null && freePercentageStr.Equals("none") ? 0 : Convert.ToInt32(ExtractValue("freePercentage", jsonEntry)));
			productsDictionary.Add(pd.id, pd);
		}
	}
	
	/// <summary>
	/// Keeps the ids in order in extraProductsList and, with their raw JSON objects, in
	/// extraProductsDictionary. A repeated id is appended to the list before the dictionary Add
	/// throws.
	/// </summary>
	private void ParseExtraProductslList() {
		extraProductsList = new List<string>();
		extraProductsDictionary = new Dictionary<string, Dictionary<string, object>>();
		List<object> currentList = latestConfiguration["purchasesExtraProducts"] as List<object>;
		foreach (var obj in currentList) {
			var jsonEntry = obj as Dictionary<string, object>;
			string id = ExtractValue("id", jsonEntry) as string;
			extraProductsList.Add(id);
			extraProductsDictionary.Add(id, jsonEntry);
		}
	}
	
	/// <summary>
	/// Builds one BallJsonData per entry. The tag is lower-cased, and the category goes through
	/// case-sensitive Enum.Parse.
	/// </summary>
	private void ParseBallPropertiesList() {
		ballsJsonsDictionary = new Dictionary<int,BallJsonData>();
		List<object> currentList = latestConfiguration["ballsList"] as List<object>;
		foreach (var obj in currentList) {
			var jsonEntry = obj as Dictionary<string, object>;
			var ballData = new BallJsonData();
			ballData.id = Convert.ToInt32(ExtractValue("id", jsonEntry));
			ballData.QuantityId = Convert.ToInt32(ExtractValue("quantityId", jsonEntry));
			ballData.UpgradePurchaseId = Convert.ToInt32(ExtractValue("purchaseId", jsonEntry));
			ballData.Tag = (ExtractValue("tag", jsonEntry) as string).ToLower();
			ballData.category = (BallJsonData.BallCategory)Enum.Parse (typeof(BallJsonData.BallCategory), ExtractValue("category", jsonEntry) as string);
			ballData.levelToUnlock = Convert.ToInt32(ExtractValue("level", jsonEntry));
			ballData.AccuracyLevelString = ParseIntArray(ExtractValue("accuracy", jsonEntry) as string);
			ballData.CurveLevelString = ParseIntArray(ExtractValue("curve", jsonEntry) as string);
			ballData.PowerLevelString = ParseIntArray(ExtractValue("power", jsonEntry) as string);
			ballData.levelValueList = ParseIntArray(ExtractValue("maxValuePerLevel", jsonEntry) as string);

			ballData.cardNumber = ExtractIntFromDictionary("cardNumber", jsonEntry, 0);
			ballData.MinClientVersion = ExtractIntFromDictionary("minClientVersion", jsonEntry, 0);
			// UpgradeCosts is copied from the product's price list only when GetOtherProductInfo
			// returns a product; otherwise it keeps its default.
			ballData.productData = GetOtherProductInfo(ballData.UpgradePurchaseId);
            ballData.MinTier = ExtractIntFromDictionary("minTier", jsonEntry, 0);
            if ( ballData.productData != null )
                ballData.UpgradeCosts = ballData.productData.priceList;

            ballData.package = ExtractNullableString("package", jsonEntry);
            // The first ball with a given id wins, and later duplicates are dropped together with
            // their package.
            if ( !ballsJsonsDictionary.ContainsKey( ballData.id ) )
            {
                ballsJsonsDictionary.Add( ballData.id, ballData );

                // Packages other than empty or "none" are appended to
                // customizationAssetBundlePackNames. found is set to false when the name is
                // already in the list, so the add runs only for new names. The list is not cleared
                // here, so names from earlier parses remain.
                if ( !string.IsNullOrEmpty(ballData.package) && !ballData.package.Equals("none") )
                {
                    //check if the data exists already
                    bool found = true;
                    for ( int i=0; i < customizationAssetBundlePackNames.Count; i++ )
                    {
                        if ( customizationAssetBundlePackNames[i].Equals(ballData.package) )
                        {
                            found = false;
                            break;
                        }
                    }
                    if ( found )
                        customizationAssetBundlePackNames.Add( ballData.package );
                }
            }
		}
	}

	/// <summary>
	/// Requires ParseBallPropertiesList to have filled ballsJsonsDictionary and a BallsBonuses
	/// manager to exist. Otherwise it returns without touching the bonuses.
	/// </summary>
	public void ParseBallsBonusDictionary() {
		if (ballsJsonsDictionary == null || ballsJsonsDictionary.Count == 0)
			return;

		List<object> currentList = latestConfiguration["activableBallsBonusList"] as List<object>;
        if (currentList == null || Manager<BallsBonuses>.Get() == null) {
			return;
        }

		Dictionary<BallJsonData.BallCategory, BallsBonuses.BallCategoryBonus> ballsBonuses = new Dictionary<BallJsonData.BallCategory, BallsBonuses.BallCategoryBonus>();
		foreach (var objNewBonus in currentList) {
			var jsonEntry = objNewBonus as Dictionary<string, object>;

			// Entries whose active value comes out false are skipped.
			bool isActive = ParseKVMap("active", jsonEntry, true);
			if(!isActive) {
				continue;
			}
			BallJsonData.BallCategory category = (BallJsonData.BallCategory)Enum.Parse(typeof(BallJsonData.BallCategory), ExtractValue("category", jsonEntry) as string);
			float maxValue = ExtractFloatFromDictionary("max_value", jsonEntry, 0f);

			string bonusType = ExtractValue("prize", jsonEntry) as string;

			float[] levels = extractFloatArrayFromDictionary("levels", jsonEntry);
			float[] values = extractFloatArrayFromDictionary("values", jsonEntry);

			// Each bonus gets a fixed 1f argument, the entry's max_value (0 when missing), its
			// prize parsed as a case-sensitive BallBonusType, and the levels and values arrays. A
			// repeated category throws, and Setup receives the set only after every entry has
			// parsed.
			BallsBonuses.BallCategoryBonus ballCategoryBonus = new BallsBonuses.BallCategoryBonus(category, 1f, maxValue, (BallsBonuses.BallBonusType)Enum.Parse(typeof(BallsBonuses.BallBonusType), bonusType),levels, values);
			ballsBonuses.Add(ballCategoryBonus.category, ballCategoryBonus);
		}

		Manager<BallsBonuses>.Get().Setup(ballsBonuses);
	}

	/// <summary>
	/// Hands ballsJsonsDictionary to BallsManager, creating the manager if needed. Whatever the
	/// field holds at call time is passed, so ParseBallPropertiesList should already have run.
	/// </summary>
	public void InitializeBallmanager() {
		Manager<BallsManager>.GetOrCreate().initialize(ballsJsonsDictionary);
	}
	
	/// <summary>
	/// Runs only when customItemsModifiers exists. It then replaces the static
	/// weatherAffectedOldItems map, mapping each lower-cased itemTag to its variationsCategory.
	/// Entries without itemTag are skipped, and a repeated tag throws.
	/// </summary>
	void ParseCustomItemsModifiers() {
		if(!latestConfiguration.ContainsKey("customItemsModifiers")) {
            return;
        }

        List<object> currentList = latestConfiguration["customItemsModifiers"] as List<object>;

		CustomBundleItemsModifier.weatherAffectedOldItems = new Dictionary<string, string>();

		foreach (var entry in currentList) {
			var jsonEntry = entry as Dictionary<string, object>;
			if(jsonEntry.ContainsKey("itemTag")) {
				CustomBundleItemsModifier.weatherAffectedOldItems.Add ((ExtractValue ("itemTag", jsonEntry) as string).ToLower (),
				                                                       ExtractValue ("variationsCategory", jsonEntry)as string);
			}
		}
	}

    // Requesting list of possible scenes and it's chance for specific stadium id.
    public List<DALTETEC.Core.Tuple<string,int>> GetStadiumScenesChance(int id) {
        // Returns null when the key is absent and an empty list when no chapterId matches. Matches
        // keep their list order; a missing sceneName becomes an empty string and a missing
        // sceneChance becomes weight 0.
        if (!latestConfiguration.ContainsKey("stadiumSceneCareer")) {
            return null;
        }

        List<object> currentList = latestConfiguration["stadiumSceneCareer"] as List<object>;
        List<DALTETEC.Core.Tuple<string, int>> result = new List<DALTETEC.Core.Tuple<string, int>>();

        foreach (var entry in currentList)
        {
            var entryDict = entry as Dictionary<string, object>;  // Each stadium sceneChance..
            int selectedStadiumId = ExtractIntFromDictionary("chapterId", entryDict, 0);
            if (selectedStadiumId == id)
            {
                string scene = ExtractStringFromDictionary("sceneName", entryDict, string.Empty);
                int weight = ExtractIntFromDictionary("sceneChance", entryDict, 0);
                result.Add(new DALTETEC.Core.Tuple<string, int>(scene, weight));
            }
        }
        return result;
    }

    // Call if you need weigted random scee name for specific stadium id.
    public string GetWeightedRandomSceneForStadium(int id, string defaultScene) 
    {
        // Picks by cumulative weight: rand is an int from 0 to totalWeight - 1, and the first
        // scene whose running sum exceeds it is returned. With weights 2, 3, 5 the total is 10;
        // for rand 4, the first scene fails (2 > 4 is false), then 2 + 3 = 5 > 4 selects the
        // second. Zero-weight scenes are never picked, and when all weights are zero, defaultScene
        // is returned.
        var chances = GetStadiumScenesChance(id);
        if (chances == null || chances.Count <= 0) {
            return defaultScene;
        }

        int totalWeight = 0;
        foreach (var tuple in chances) {
            totalWeight += tuple.Second;
        }
        int weight = 0;
        int rand = UnityEngine.Random.Range(0, totalWeight);
        for (int i = 0; i < chances.Count; i++) {
            if (weight + chances[i].Second > rand) {
                return chances[i].First;
            }
            weight += chances[i].Second;
        }
        return defaultScene;
    }
}
