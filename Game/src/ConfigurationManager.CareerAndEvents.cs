/*
 * Turns the parsed server configuration in latestConfiguration into career, special-event, Lucky
 * Shot and A/B-tested settings. ParseCareer builds its maps in a fixed order: chapters, chapter UI
 * records, version-ranged stage alternatives, stages from one or more lists, then rewards. Only
 * after all of these are built does it hand them to CareerManager. Career, event and Lucky Shot
 * data skip rows whose clientMinVersion is above the running client's version id, and career
 * parsing keeps the stars CareerManager already holds. Events, cup types and Lucky Shot data are
 * stored in fields that the public getters read later. ParseABTest resolves a setting either as a
 * plain value or through the user's A/B test group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Soccer;

public partial class ConfigurationManager : MonoBehaviour
{
	/// <summary>
	/// Chapters must be parsed before UI rows and stages, because both are matched against
	/// chaptersMasterList and rows naming an unknown chapter are dropped.
	/// </summary>
	private void ParseCareer()
	{
		//skeleton for many new tabs. now almost the same, but in future this tab might be diferrently ordered
		if (!latestConfiguration.ContainsKey("careerChaptersList")) return;

        // The same version id is used twice: to filter chapters by clientMinVersion, and later to
        // pick a stage alternative whose version range contains it.
        int currentClientVersionId = GetClientVersionId(ServerConnection.CLIENT_VERSION);

		// Chapters are keyed by id. Add throws on a repeated id, so each chapter id may appear
		// only once in the list.
		Dictionary<int, CareerChapterData> chaptersMasterList = new Dictionary<int, CareerChapterData>();

		var list = latestConfiguration ["careerChaptersList"] as List<object>;

		float lastPos = 0;
		
		foreach (var element in list) {
            Dictionary<string, object> dict = element as Dictionary<string, object>;

            //Ignore element if client minimum version is greater than current one
            if(ExtractIntFromDictionary("clientMinVersion", dict, 0) > currentClientVersionId) continue;

			var careerChapterData = new CareerChapterData ();
			careerChapterData.ID = ExtractIntFromDictionary ("id", dict);
			careerChapterData.chapterPosition = lastPos;

			careerChapterData.requiredStars = ExtractIntFromDictionary ("requiredMedals", dict);

			// Copies the stars CareerManager already holds for this chapter id, so reparsing the
			// configuration keeps earned progress instead of resetting it.
			if (CareerManager.Instance.HasChapterData(careerChapterData.ID))
			{
				var oldData = CareerManager.Instance.GetChapterData(careerChapterData.ID);
				careerChapterData.stars = oldData.stars;
			}

			chaptersMasterList.Add (careerChapterData.ID, careerChapterData);
		}

		Dictionary<int, CareerChapterUiData> chaptersUiData = new Dictionary<int, CareerChapterUiData>();

		list = null;

		// Only chapters that survived the version filter get UI data. A UI row for a filtered-out
		// or unknown chapter is skipped by the TryGetValue check below.
		list = latestConfiguration ["careerChapterUI"] as List<object>;
		foreach (var element in list) {
			Dictionary<string, object> dict = element as Dictionary<string, object>;
			var chapterUiData = new CareerChapterUiData ();

			chapterUiData.ID = ExtractIntFromDictionary ("id", dict);

			CareerChapterData chapterData;

			if(!chaptersMasterList.TryGetValue(chapterUiData.ID, out chapterData)) continue;

			/* ------ parse XML data ------- */

			chapterUiData.chapterName = ExtractValue ("chapterName", dict) as string;

			chapterUiData.FlagUiId = ExtractValue ("flagUiId", dict) as string;
			chapterUiData.TextUiId = ExtractValue ("textUiId", dict) as string;
			chapterUiData.tierLogoColor = (Color) ExtractColorFromString ("tierLogoColor", dict);
			chapterUiData.configurationId = ExtractIntFromDictionary ("ConfigurationId", dict);

			// Enum.Parse throws if the text is not an exact member name of
			// OrientationConfiguration. Nothing here catches it, so a bad value stops the whole
			// career parse.
			chapterUiData.stadiumOrientation = (CareerChapterUiData.OrientationConfiguration) Enum.Parse (typeof(CareerChapterUiData.OrientationConfiguration), ExtractValue ("StadiumOrientation", dict) as string);
			chapterUiData.stadiumPosition = ExtractVector3FromString ("StadiumPosition", dict);
			chapterUiData.stadiumEulerAngles = ExtractVector3FromString ("StadiumEulerAngles", dict);
			// Each view position string holds four numbers: x, y and z become the camera position,
			// and w is stored separately as that view's drag position. For example, "1,2,3,0.5"
			// gives position (1,2,3) and drag 0.5.
			Vector4 position = ExtractVector4FromString ("LowerViewPosition", dict);
			chapterUiData.lowerViewPosition = new Vector3 (position.x, position.y, position.z);
			chapterUiData.lowerViewDragPosition = position.w;
			position = ExtractVector4FromString ("MainViewPosition", dict);
			chapterUiData.mainViewPosition = new Vector3 (position.x, position.y, position.z);
			chapterUiData.mainViewDragPosition = position.w;
			position = ExtractVector4FromString ("NextStadiumViewPosition", dict);
			chapterUiData.nextStadiumViewPosition = new Vector3 (position.x, position.y, position.z);
			chapterUiData.nextStadiumDragPosition = position.w;
			position = ExtractVector4FromString ("ComingSoonViewPosition", dict);
			chapterUiData.comingSoonViewPosition = new Vector3 (position.x, position.y, position.z);
			chapterUiData.comingSoonDragPosition = position.w;

			/* ------ parse XML end ------- */

			chaptersUiData.Add(chapterUiData.ID, chapterUiData);
		}

               // Holds version-specific replacements for stages, keyed by stage id. One id can
               // have several entries, one per client version range, kept in configuration order.
               Dictionary<int, List<CareerStageData>> alternativeStagesMasterList = new Dictionary<int, List<CareerStageData>>();

                if (latestConfiguration.ContainsKey("careerStagesListAlternatives"))
                {
                    list = latestConfiguration["careerStagesListAlternatives"] as List<object>;
                    foreach (var element in list)
                    {
                        Dictionary<string, object> dict = element as Dictionary<string, object>;

                        int stageId = ExtractIntFromDictionary("id", dict);
                        string stageName = ExtractValue("stageName", dict) as string;

                        var stageCustomTitle = ExtractNullableString("customTitle", dict);
                        var stagePosition = ExtractVector3FromString("position", dict);
                        var stageScale = ExtractVector3FromString("scale", dict);
                        var gameplayModifier = (CareerManager.CareerStageTypes)Enum.Parse(typeof(CareerManager.CareerStageTypes), ExtractValue("stageType", dict) as string);
                        // The bet fee is always twice the base fee. A customFee of 5 gives a base
                        // of 5 and a bet of 10.
                        var baseEntryFeeStars = ExtractIntFromDictionary("customFee", dict);
                        var betEntryFeeStars = baseEntryFeeStars * 2;
                        CareerManager.CareerPrizeTypes prizeType = (CareerManager.CareerPrizeTypes)Enum.Parse(typeof(CareerManager.CareerPrizeTypes), ExtractValue("prizeType", dict) as string);
                        string prizeId = ExtractValue("prizeID", dict) as string;
                        int prizeAmount = ExtractIntFromDictionary("prizeAmount", dict);

                        // Chapter id, position and count are left at 0 here. The stage loop below
                        // copies the chosen alternative into a new CareerStageData that supplies
                        // the real values.
                        var careerStageData = new CareerStageData(stageId, 0, 0, 0, stagePosition, stageScale, stageName, stageCustomTitle, gameplayModifier, baseEntryFeeStars, betEntryFeeStars, prizeType, prizeId, prizeAmount);

                        careerStageData.infoImageId = ExtractValue("infoImageId", dict) as string;
                        careerStageData.infoTitleId = ExtractValue("infoTitleId", dict) as string;
                        careerStageData.infoDescrId = ExtractValue("infoDescrId", dict) as string;

                        // Only thresholds whose key is present are added, in bronze, silver, gold
                        // order, so the list may hold zero to three values. The fallbacks 1, 10
                        // and 20 are passed only once the key is known to exist.
                        var starsConfiguration = new List<int>();
                        if (dict.ContainsKey("scoreBronze"))
                            starsConfiguration.Add(ExtractIntFromDictionary("scoreBronze", dict, 1));
                        if (dict.ContainsKey("scoreSilver"))
                            starsConfiguration.Add(ExtractIntFromDictionary("scoreSilver", dict, 10));
                        if (dict.ContainsKey("scoreGold"))
                            starsConfiguration.Add(ExtractIntFromDictionary("scoreGold", dict, 20));

                        careerStageData.ParseStarsConfiguration(starsConfiguration);

                        //Parse GamePlay
                        if (dict.ContainsKey("gamePlayJson"))
                        {
                            careerStageData.gameplayConfigJson = ExtractValue("gamePlayJson", dict) as string;
                            careerStageData.parseGameplayConfiguration();
                        }

                        // Without botDiff the stage uses medium AI. Given a value, it must be an
                        // exact AISkillLevel member name or Enum.Parse throws.
                        if (dict.ContainsKey("botDiff"))
                            careerStageData.AiSkillLevel = (Soccer.Soccer.AISkillLevel)Enum.Parse(typeof(Soccer.Soccer.AISkillLevel), ExtractValue("botDiff", dict) as string);
                        else
                            careerStageData.AiSkillLevel = Soccer.Soccer.AISkillLevel.medium;

                        //Set stars in case we already have some data locally
                        if (CareerManager.Instance.HasStageData(stageId))
                        {
                            var oldData = CareerManager.Instance.GetStageData(stageId);
                            careerStageData.stars = oldData.stars;
                        }

                        careerStageData.fromClientVersion = ExtractIntFromDictionary("fromClientVersion", dict);
                        // A missing toClientVersion becomes Int32.MaxValue, so the alternative
                        // applies from fromClientVersion onward with no upper limit.
                        careerStageData.toClientVersion = ExtractIntFromDictionary("toClientVersion", dict, Int32.MaxValue);

                        // Groups alternatives under their stage id, creating the list on the first
                        // entry for that id.
                        if (alternativeStagesMasterList.ContainsKey(stageId))
                        {
                            alternativeStagesMasterList[stageId].Add(careerStageData);
                        }
                        else
                        {
                            var stageList = new List<CareerStageData>();
                            stageList.Add(careerStageData);
                            alternativeStagesMasterList.Add(stageId, stageList);
                        }

                    }
                }

                Dictionary <int, CareerStageData> stagesMasterList = new Dictionary<int, CareerStageData>();

                // stagesCount is a running number across all stage lists and chapters.
                // stagesListIndex selects which configuration key the next pass reads.
                int stagesCount = 0;
                int stagesListIndex = 0;

                // We run the loop again if there are lists such as "careerStagesListOthers" and "careerStagesListOthers2" defined
                // as in some case the XML limit in chars per tag is crossed
                while (true)
                {
                    list = null;

                    // Pass 0 reads careerStagesList, pass 1 reads careerStagesListOthers, and pass
                    // n reads careerStagesListOthers followed by n (for example
                    // careerStagesListOthers2 on pass 2). At index 1, if careerStagesListOthers is
                    // absent, careerStagesListOthers1 is tried. The loop stops at the first index
                    // with no list.
                    if (stagesListIndex == 0)
                        list = latestConfiguration["careerStagesList"] as List<object>;
                    else if (stagesListIndex == 1 && latestConfiguration.ContainsKey("careerStagesListOthers"))
                        list = latestConfiguration["careerStagesListOthers"] as List<object>;
                    else if (latestConfiguration.ContainsKey("careerStagesListOthers" + stagesListIndex))
                        list = latestConfiguration["careerStagesListOthers" + stagesListIndex] as List<object>;

                    if (list == null)
                        break;

                    foreach (var element in list)
                    {
                        Dictionary<string, object> dict = element as Dictionary<string, object>;

                        int stageId = ExtractIntFromDictionary("id", dict);
                        int chapterId = ExtractIntFromDictionary("chapterId", dict);

                        CareerChapterData chapterData;

                        // Stages whose chapter is unknown or was filtered out by version are
                        // dropped before they are counted. They change neither stagesCount nor any
                        // chapter's positions.
                        if (!chaptersMasterList.TryGetValue(chapterId, out chapterData)) continue;

                        // The stage's position is its zero-based order within its chapter, in the
                        // order stages appear across all lists. The third stage added to a chapter
                        // gets 2.
                        int newPosition = chapterData.stages.Count;

                        // The count is incremented before use, so the first stage kept overall
                        // gets 1, the second 2, and so on.
                        stagesCount++;

                        CareerStageData stageData;
                        CareerStageData careerStageData = null;

                        if (alternativeStagesMasterList.ContainsKey(stageId))
                        {
                            // Takes the first alternative, in configuration order, whose
                            // fromClientVersion to toClientVersion range includes the client id,
                            // bounds included. With ranges 100–149 and 150–199 and a client id of
                            // 150, the second is chosen. If none matches, the stage row itself is
                            // parsed below.
                            for (var i = 0; i < alternativeStagesMasterList[stageId].Count; i++)
                            {
                                var alternativeStageData = alternativeStagesMasterList[stageId][i];
                                if (alternativeStageData.fromClientVersion <= currentClientVersionId &&
                                alternativeStageData.toClientVersion >= currentClientVersionId)
                                {
                                    careerStageData = alternativeStageData;
                                    break;
                                }
                            }
                        }

                if (careerStageData != null)
                {
                    // Copies the chosen alternative's settings while attaching this row's chapter,
                    // in-chapter position and running count.
                    stageData = new CareerStageData(careerStageData, chapterId, newPosition, stagesCount);
            }
            else
            {
				// No alternative applies, so the stage is built from this row. The fields, fee
				// doubling, star thresholds and AI default are parsed the same way as for
				// alternatives.
				string stageName = ExtractValue("stageName", dict) as string;

                var stageCustomTitle = ExtractNullableString("customTitle", dict);
                var stagePosition = ExtractVector3FromString("position", dict);
                var stageScale = ExtractVector3FromString("scale", dict);
                var gameplayModifier = (CareerManager.CareerStageTypes)Enum.Parse(typeof(CareerManager.CareerStageTypes), ExtractValue("stageType", dict) as string);
                var baseEntryFeeStars = ExtractIntFromDictionary("customFee", dict);
                var betEntryFeeStars = baseEntryFeeStars * 2;
                CareerManager.CareerPrizeTypes prizeType = (CareerManager.CareerPrizeTypes)Enum.Parse(typeof(CareerManager.CareerPrizeTypes), ExtractValue("prizeType", dict) as string);
                string prizeId = ExtractValue("prizeID", dict) as string;
                int prizeAmount = ExtractIntFromDictionary("prizeAmount", dict);

                stageData = new CareerStageData(stageId, chapterId, newPosition, stagesCount, stagePosition, stageScale, stageName, stageCustomTitle, gameplayModifier, baseEntryFeeStars, betEntryFeeStars, prizeType, prizeId, prizeAmount);


                stageData.infoImageId = ExtractValue("infoImageId", dict) as string;
                stageData.infoTitleId = ExtractValue("infoTitleId", dict) as string;
                stageData.infoDescrId = ExtractValue("infoDescrId", dict) as string;

                var starsConfiguration = new List<int>();
                if (dict.ContainsKey("scoreBronze"))
                    starsConfiguration.Add(ExtractIntFromDictionary("scoreBronze", dict, 1));
                if (dict.ContainsKey("scoreSilver"))
                    starsConfiguration.Add(ExtractIntFromDictionary("scoreSilver", dict, 10));
                if (dict.ContainsKey("scoreGold"))
                    starsConfiguration.Add(ExtractIntFromDictionary("scoreGold", dict, 20));

                stageData.ParseStarsConfiguration(starsConfiguration);

                //Parse GamePlay
                if (dict.ContainsKey("gamePlayJson"))
                {
                    stageData.gameplayConfigJson = ExtractValue("gamePlayJson", dict) as string;
                    stageData.parseGameplayConfiguration();
                }

                if (dict.ContainsKey("botDiff"))
                    stageData.AiSkillLevel = (Soccer.Soccer.AISkillLevel)Enum.Parse(typeof(Soccer.Soccer.AISkillLevel), ExtractValue("botDiff", dict) as string);
                else
                    stageData.AiSkillLevel = Soccer.Soccer.AISkillLevel.medium;
            }

                        //Set stars in case we already have some data locally
                        if (CareerManager.Instance.HasStageData(stageId))
                        {
                            var oldData = CareerManager.Instance.GetStageData(stageId);
                            stageData.stars = oldData.stars;
                        }
                        
                        chapterData.stages.Add(stageData);
                        // The stage goes into both its chapter's ordered list and the flat map.
                        // Add throws if a stage id repeats in any of the stage lists.
                        stagesMasterList.Add(stageId, stageData);
                    }

                    stagesListIndex++;
                }

                Dictionary<string, CareerManager.CareerPrizeData> prizeMasterList = new Dictionary<string, CareerManager.CareerPrizeData>();

                // Rewards are keyed by their string id and Add throws on a repeated id. This list
                // is read without a presence check, unlike careerChaptersList.
                list = latestConfiguration["careerRewardsList"] as List<object>;
                foreach (var element in list)
                {
                    Dictionary<string, object> dict = element as Dictionary<string, object>;

                    var careerPrizeData = new CareerManager.CareerPrizeData();
                    careerPrizeData.prizeID = ExtractValue("id", dict) as string;
                    careerPrizeData.purchaseType = ExtractValue("type", dict) as string;
                    careerPrizeData.purchaseID = ExtractIntFromDictionary("objectId", dict);

                    prizeMasterList.Add(careerPrizeData.prizeID, careerPrizeData);
                }

                // CareerManager receives all four maps in one call, after every one of them is
                // complete.
                CareerManager.Instance.Initialize(chaptersMasterList, stagesMasterList, chaptersUiData, prizeMasterList);
                CareerManager.Instance.UpdateCareerStatus(-1, -1);
    }

	private bool IsLocalServer(ServerData.ServerCategory serverCategory) {
		// Only ServerCategory.Other and the one other category named here count as local. Every
		// other category returns false.
		return serverCategory == ServerData.ServerCategory.Other || serverCategory == ServerData.ServerCategory.Jaldetec;
	}

	/// <summary>
	/// Collects every cupEventsStagePrizes row whose rewardId equals the given one, so several
	/// level or attempt ranges can come back for one reward. Returns an empty list when the key is
	/// absent or nothing matches.
	/// </summary>
	public List<SpecialEventLoopPrizeConfigurationInformations> GetAllPossibleSpecialEventLoopPrizes(string rewardId) {

		List<SpecialEventLoopPrizeConfigurationInformations> result = new List<SpecialEventLoopPrizeConfigurationInformations>();

		if (!latestConfiguration.ContainsKey("cupEventsStagePrizes")) return result;

		var list = latestConfiguration ["cupEventsStagePrizes"] as List<object>;

		foreach (var element in list) {
			Dictionary<string, object> dict = element as Dictionary<string, object>;

			var eventRewardId = ExtractStringFromDictionary ("rewardId", dict);

			// string.Compare returns 0 for strings that compare equal under the current culture.
			// Rows that differ are skipped.
			if (string.Compare (rewardId, eventRewardId) == 0) {

				//We have a reward from the event, let's see what we get

				SpecialEventLoopPrizeConfigurationInformations conf;

				// conf is declared without new, so C# definite assignment needs every field of the
				// struct set before it is added. A new field on the struct must be assigned here
				// too.
				conf.rewardId = eventRewardId;
				conf.fromLevel = ExtractIntFromDictionary ("fromLevel", dict);
				conf.toLevel = ExtractIntFromDictionary ("toLevel", dict);
				conf.fromAttempt = ExtractIntFromDictionary ("fromAttempt", dict);
				conf.toAttempt = ExtractIntFromDictionary ("toAttempt", dict);
				conf.prizeId = ExtractStringFromDictionary ("prizeId", dict);
				conf.coins = ExtractIntFromDictionary ("coins", dict);
				conf.commonCards = ExtractIntFromDictionary ("commonCards", dict);
				conf.premiumCards = ExtractIntFromDictionary ("premiumCards", dict);
				conf.vipCards = ExtractIntFromDictionary ("vipCards", dict);
				conf.randomCards = ExtractIntFromDictionary ("randomCards", dict);
				conf.extraItemId = ExtractIntFromDictionary ("extraItemId", dict);
				conf.extraItemQuantity = ExtractIntFromDictionary ("extraItemQuantity", dict);
				conf.infoPopupTextId = ExtractStringFromDictionary ("infoPopupTextId", dict);

				result.Add (conf);

			}

		}

		return result;
	}

	/// <summary>
	/// Needs all three event keys to be present. If any is missing, it returns before eventsData
	/// and cupTypesData are replaced, so earlier data stays.
	/// </summary>
	private void ParseSpecialEvents()
	{
        //parse events
        if (!latestConfiguration.ContainsKey("cupEventsList") || !latestConfiguration.ContainsKey("cupEventsStagesList") || !latestConfiguration.ContainsKey("cupEventsCupTypes")) return;

        int currentClientVersionId = GetClientVersionId(ServerConnection.CLIENT_VERSION);

		eventsData = new Dictionary<int, SpecialEventDescription>();

		var list = latestConfiguration ["cupEventsList"] as List<object>;

		foreach (var element in list) {
			Dictionary<string, object> dict = element as Dictionary<string, object>;

            //Ignore element if client minimum version is greater than current one
            if (ExtractIntFromDictionary("clientMinVersion", dict, 0) > currentClientVersionId) continue;

            // Lists the client version ids that should get the alternative texts. When the current
            // id is in this list, afterEndPushTextId and enterPopupDescription are read from their
            // Alternative keys instead.
            int[] alternativeDescrVerisonCodes = extractIntArrayFromDictionary("alternativeDescrVerisonCodes", dict);

            SpecialEventDescription thisEvent = new SpecialEventDescription();
			thisEvent.id = ExtractIntFromDictionary ("id", dict);
			thisEvent.nameId = ExtractNullableString ("nameId", dict);
			thisEvent.otherNameId = ExtractNullableString ("otherNameId", dict);
			thisEvent.assetBundlePackageName = ExtractNullableString ("assetBundlePackageName", dict);
			thisEvent.cupTypeName = ExtractNullableString ("cupTypeName", dict);
			thisEvent.cupVariantName = ExtractNullableString ("cupVariantName", dict);
			thisEvent.myCupItemId = ExtractIntFromDictionary ("myCupItemId", dict);
			thisEvent.numberOfLifes = ExtractIntFromDictionary ("numberOfLifes", dict);
			thisEvent.ticketProductId = ExtractNullableString ("ticketProductId", dict);
			thisEvent.minEntryLevel = ExtractIntFromDictionary ("clientMinLevel", dict);
			thisEvent.startPushTextId = ExtractNullableString ("startPushTextId", dict);
			thisEvent.endPushTextId = ExtractNullableString ("endPushTextId", dict);
            if (alternativeDescrVerisonCodes != null && alternativeDescrVerisonCodes.Contains(currentClientVersionId))
            {
                thisEvent.afterEndPushTextId = ExtractNullableString("afterEndPushTextIdAlternative", dict);
            }
            else
            {
                thisEvent.afterEndPushTextId = ExtractNullableString("afterEndPushTextId", dict);
            }
            thisEvent.startNotifCustomDate = ExtractGDateFromDictionary ("startNotifCustomDate", dict);
			thisEvent.startNotifTime = ExtractStringFromDictionary ("startNotifTime", dict);
			thisEvent.startDate = ExtractGDateFromDictionary ("startDate", dict);
			// Unset timing fields fall back to 12 hours, 1800 seconds and 13 hours.
			thisEvent.hoursBeforeBotCanDisplayCup = ExtractIntFromDictionary ("hoursBeforeBotCanDisplayCup", dict, 12);
			thisEvent.startNotifMaxDelaySec = ExtractIntFromDictionary ("maxDelaySec", dict, 1800);
			thisEvent.beforeEndNotifHours = ExtractIntFromDictionary ("beforeEndNotifHours", dict, 13);
			// Negative values are clamped to 0, so a beforeEndMaxPrevSecs of -30 becomes 0. An
			// absent key also gives 0.
			thisEvent.beforeEndMaxPrevSecs = Math.Max (0, ExtractIntFromDictionary ("beforeEndMaxPrevSecs", dict, 0));
			thisEvent.afterEndNotifHours = Math.Max (0, ExtractIntFromDictionary ("afterEndNotifHours", dict, 0));
			thisEvent.afterEndDelaySecs = Math.Max (0, ExtractIntFromDictionary ("afterEndDelaySecs", dict, 0));
			thisEvent.customEventTag = ExtractNullableString ("customEventTag", dict);
			thisEvent.customEventTagFallback = ExtractNullableString ("customEventTagFallback", dict);
			thisEvent.extraDataPackageName = ExtractNullableString ("extraDataPackageName", dict);
			thisEvent.customEventTitle = ExtractNullableString ("customEventTitle", dict);
			thisEvent.scoreboardId = ExtractNullableString("scoreboardID", dict);
			thisEvent.stages = new List<SpecialEventStageDescription> ();
			// Flags are stored as integers: any value above 0 means true, and 0 or a negative
			// value means false.
			thisEvent.isEndless = ExtractIntFromDictionary("isEndless", dict) > 0;
			thisEvent.hasFixedLength = ExtractIntFromDictionary("hasFixedLength", dict) > 0;
			// The waiting-results random range defaults to 60 to 600 when minRand or maxRand is
			// absent.
			thisEvent.waitingResultsMinRandomTime = ExtractIntFromDictionary("minRand", dict, 60);
			thisEvent.waitingResultsMaxRandomTime = ExtractIntFromDictionary("maxRand", dict, 600);
			thisEvent.hasFixedLength = ExtractIntFromDictionary("hasFixedLength", dict) > 0;
            if (alternativeDescrVerisonCodes != null && alternativeDescrVerisonCodes.Contains(currentClientVersionId))
            {
                thisEvent.enterPopupDescription = ExtractNullableString("enterPopupDescriptionAlternative", dict);
            }
            else
            {
                thisEvent.enterPopupDescription = ExtractNullableString("enterPopupDescription", dict);
            }
            thisEvent.customEnterLabel = ExtractNullableString ("customEnterLabel", dict);

			// The indexer overwrites, so a later row with the same id replaces an earlier one
			// instead of throwing.
			eventsData [thisEvent.id] = thisEvent;
		}

		//parse events subsections
		list = latestConfiguration ["cupEventsStagesList"] as List<object>;

		foreach (var element in list) {
			Dictionary<string, object> dict = element as Dictionary<string, object>;

			int chapterId = ExtractIntFromDictionary ("chapterId", dict);

			//stages whose chapter id matches no event are ignored
			if (eventsData.ContainsKey (chapterId)) {
				//we have the parent event, we parse the subsection info
				var theStage = new SpecialEventStageDescription ();
				theStage.stageId = ExtractIntFromDictionary ("id", dict);
				theStage.stagePosition = ExtractIntFromDictionary ("position", dict);
				// The cup text is passed with ForceCapitalize, and SpecialEventCup.None is used as
				// the fallback.
				theStage.cup = ExtractEnumFromDictionary<SpecialEventCup> ("cup", dict, SpecialEventCup.None, StringFormatExtraction.ForceCapitalize);
				theStage.prizeId = ExtractNullableString ("prizeId", dict);
				theStage.rewardId = ExtractStringFromDictionary ("rewardId", dict);

				// Stages are added through the list's InsertSort extension rather than Add, so
				// they are not simply appended in row order.
				eventsData [chapterId].stages.InsertSort (theStage);
			}

		}

		cupTypesData = new Dictionary<string, CupTypeDescription> ();

		//parse cup types data under the key "cupEventsCupTypes"
		list = latestConfiguration ["cupEventsCupTypes"] as List<object>;
		foreach (var element in list) {
			var dict = element as Dictionary<string, object>;

			var typeName = ExtractNullableString ("cupTypeName", dict);

			// The first row for a cup type name creates the type and fixes its
			// assetBundlePackageName. Later rows with the same name only add their variant through
			// InsertIfNotPresent, and their asset bundle name is not read. The name is a
			// dictionary key, so it must not be null.
			if (cupTypesData.ContainsKey (typeName)) {
				//variant exists
				var currentType = cupTypesData [typeName];

				var newVariant = new CupTypeDescription.Variant (ExtractNullableString ("cupVariantName", dict));

				currentType.variants.InsertIfNotPresent (newVariant);
			} else {
				//do not exist, create a new one
				var newType = new CupTypeDescription ();
				newType.name = typeName;
				newType.assetBundlePackageName = ExtractNullableString ("assetBundlePackageName", dict);
				newType.variants = new List<CupTypeDescription.Variant> ();
				newType.variants.Add (new CupTypeDescription.Variant (ExtractNullableString ("cupVariantName", dict)));

				cupTypesData.Add (typeName, newType);
			}
		}

		// SpecialEventsManager is initialized only if it exists. eventsData and cupTypesData are
		// filled in either case.
		if (Manager<SpecialEventsManager>.Get() != null) {
			Manager<SpecialEventsManager>.Get ().Initialize (eventsData, cupTypesData);
		}
	}

	/// <summary>
	/// Returns null when cupEventsNotices is missing, but an empty list when it exists and nothing
	/// matches, so callers must handle both.
	/// </summary>
	public List<EventNoticeData> GetSpecialEventsNotices(int eventId)
	{

		if (!latestConfiguration.ContainsKey("cupEventsNotices")) return null;

		List<EventNoticeData> notices = new List<EventNoticeData>();

		// Pass 0 reads cupEventsNotices. Pass 1 reads cupEventsNoticesExtra if present, otherwise
		// the loop stops.
		for (int i = 0; i < 2; i++) {

			List<object> list;

			if (i == 0) {
				list = latestConfiguration ["cupEventsNotices"] as List<object>;
			} else if (latestConfiguration.ContainsKey ("cupEventsNoticesExtra")) {
				list = latestConfiguration ["cupEventsNoticesExtra"] as List<object>;
			} else {
				break;
			}

			foreach (var element in list) {
				Dictionary<string, object> dict = element as Dictionary<string, object>;

				if (eventId != ExtractIntFromDictionary ("eventId", dict))
					continue;

				var timeAnchorString = ExtractNullableString ("timeAnchor", dict);
				// Enum.IsDefined is case-sensitive and guarantees the Enum.Parse below cannot
				// fail. A notice with a missing or unknown timeAnchor is skipped silently.
				if (timeAnchorString != null && Enum.IsDefined (typeof(EventNoticeTimeAnchor), timeAnchorString)) {
					// Without toLevel the notice has no upper level limit. Pages come from
					// splitting on commas without trimming: "home,shop" gives "home" and "shop",
					// while "home, shop" gives "home" and " shop".
					EventNoticeData noticeData = new EventNoticeData {
						eventId = eventId,
						id = ExtractIntFromDictionary ("id", dict),
						descriptionId = ExtractNullableString ("descriptionId", dict),
						titleId = ExtractNullableString ("titleId", dict),
						timeQuantity = ExtractFloatFromDictionary ("timeQuantity", dict),
						timeAnchor = (EventNoticeTimeAnchor)Enum.Parse (typeof(EventNoticeTimeAnchor), timeAnchorString),
						minLevel = ExtractIntFromDictionary ("fromLevel", dict),
						maxLevel = ExtractIntFromDictionary ("toLevel", dict, Int32.MaxValue),
						pages = ExtractStringFromDictionary ("visibileInPages", dict).Split (',')
					};

					notices.Add (noticeData);
				}
			}
		}

		return notices;
	}

	private void ParseLuckyShotData()
	{
		if (!latestConfiguration.ContainsKey("luckyShotData")) return;

        int currentClientVersionId = GetClientVersionId(ServerConnection.CLIENT_VERSION);

		// The map is replaced on each run. Until this parser has run, luckyShotDataById stays null
		// and GetLuckyShotDataById returns null.
		luckyShotDataById = new Dictionary<int, LuckyShotData>();

		var list = latestConfiguration ["luckyShotData"] as List<object>;
		foreach (var element in list) {
			var dict = element as Dictionary<string, object>;

            //Ignore element if client minimum version is greater than current one
            if (ExtractIntFromDictionary("clientMinVersion", dict, 0) > currentClientVersionId) continue;

            // Each entry is parsed inside its own try. A bad enum name, or an Add with a repeated
            // id, only loses that entry and logs an error, and the remaining rows still load.
            try {

				var newLuckyShot = new LuckyShotData();
				int newId = ExtractIntFromDictionary("id", dict);
				newLuckyShot.id = newId;
				newLuckyShot.windPower = ExtractFloatFromDictionary("windPower", dict);
				var windString = ExtractStringFromDictionary("windDirection", dict);
				// Enum names are matched case-insensitively here and in the three parses below, so
				// the ToLower calls do not change the result.
				newLuckyShot.windDirection = (LuckyShotData.WindDirection)Enum.Parse(typeof(LuckyShotData.WindDirection), windString, true);
				newLuckyShot.targetPosX = ExtractFloatFromDictionary("targetPosX", dict);
				newLuckyShot.targetPosY = ExtractFloatFromDictionary("targetPosY", dict);
				var distString = ExtractStringFromDictionary("distance", dict).ToLower();
				newLuckyShot.distance = (Soccer.Player.PlayerShots.Distance)Enum.Parse(typeof(Soccer.Player.PlayerShots.Distance), distString, true);
				var positionString = ExtractStringFromDictionary("position", dict).ToLower();
				newLuckyShot.position = (Soccer.Player.PlayerShots.PositioningType)Enum.Parse(typeof(Soccer.Player.PlayerShots.PositioningType), positionString, true);
				newLuckyShot.wallSpeed = ExtractFloatFromDictionary("wallSpeed", dict);
				newLuckyShot.wallDisplacement = ExtractFloatFromDictionary("wallDisplacement", dict);
				newLuckyShot.wallConfiguration = new List<int>(extractIntArrayFromDictionary("wallConfiguration", dict));
				var wallPositionString = ExtractStringFromDictionary("wallPosition", dict).ToLower();
				newLuckyShot.wallPosition = (Soccer.WallManager.WallPosition)Enum.Parse(typeof(Soccer.WallManager.WallPosition), wallPositionString, true);
				newLuckyShot.clientMinVersion = ExtractIntFromDictionary("clientMinVersion", dict);
				newLuckyShot.radiuses = extractFloatArrayFromDictionary("targetRadiuses", dict);
				//Parse stadiumId
				newLuckyShot.stadiumId = ExtractIntFromDictionary("stadiumId", dict, 1);

				// The entry is added only after every field has parsed, so an exception earlier in
				// the body never leaves a partial entry in the map.
				luckyShotDataById.Add(newId, newLuckyShot);

			}
			catch
			{
				Debug.LogError("Exception when parsing lucky shot data, check enum syntax!");
			}

		}
	}

	/// <summary>
	/// LuckyShotData is a struct, so the result is nullable. It is null when no data was parsed or
	/// the id is absent.
	/// </summary>
	public LuckyShotData? GetLuckyShotDataById(int id)
	{
		if (luckyShotDataById != null && luckyShotDataById.ContainsKey(id))
			return luckyShotDataById[id];

		return null;
	}

	private void ParseLuckyShotPrize()
	{
		if (!latestConfiguration.ContainsKey("luckyShotPrizes")) return;

		luckyShotPrizeById = new Dictionary<int, LuckyShotPrize>();

		var list = latestConfiguration["luckyShotPrizes"] as List<object>;
		foreach (var element in list) {

			var dict = element as Dictionary<string, object>;

			int prizeSetId = ExtractIntFromDictionary("PrizeSetID", dict);

			string prizeTag = ExtractStringFromDictionary("PrizeTag", dict);
			// Only the exact tag "daily_free" counts as daily free. Any other text, including
			// different casing, is treated as paid with cash.
			LuckyShotPrize.PrizeTagType prizeTagType = prizeTag == "daily_free" ? LuckyShotPrize.PrizeTagType.DailyFree : LuckyShotPrize.PrizeTagType.PaidWithCash;

			int[] prizesAmount = extractIntArrayFromDictionary("PrizesAmount", dict);
			string[] prizesType = extractStringArrayFromDictionary("PrizesType", dict);
			int[] prizesIconID = extractIntArrayFromDictionary("PrizesIconID", dict);

			List<PrizeData> prizeDataList = new List<PrizeData>();

			// The three arrays are parallel: index i of each describes one prize. If their lengths
			// differ, the set is still stored but with an empty prize list.
			if (prizesAmount.Length == prizesType.Length && prizesAmount.Length == prizesIconID.Length) {
				for (int i = 0; i < prizesAmount.Length; i++) {

					var type = soccer.user_info_update.type_enum.fifa_card;
					var item_id = 0;
					// "coins" and "cash" map to their own types. Any other text means a card whose
					// item id is that text as an integer. Types ["coins","1234"] with amounts
					// [500,1] give 500 coins and one card with item 1234. Non-numeric text leaves
					// item_id at 0, because TryParse writes 0 on failure.
					if (prizesType[i] == "coins") {
						type = soccer.user_info_update.type_enum.coins;
					}
					else if(prizesType[i] == "cash"){
						type = soccer.user_info_update.type_enum.cash;
					}
					else {
						int.TryParse(prizesType[i], out item_id);
					}

					prizeDataList.Add(new PrizeData(prizesAmount[i], type, item_id, prizesIconID[i]));

				}
			}

			var prizeData = new LuckyShotPrize(prizeSetId, prizeTagType, prizeDataList);
			// There is no try here, so a repeated PrizeSetID throws out of the parser on Add.
			luckyShotPrizeById.Add(prizeSetId, prizeData);

		}
	}

	public LuckyShotPrize GetLuckyShotPrizeById(int id)
	{
		if (luckyShotPrizeById != null && luckyShotPrizeById.ContainsKey(id))
			return luckyShotPrizeById[id];

		return null;
	}

	/// <summary>
	/// Every tab parser runs before abTestedDataReady is set, so code that checks the flag sees
	/// true only after the whole chain has finished. UpdateTiersData comes first.
	/// </summary>
	public void ParseABTestedTabs ()
	{
		UpdateTiersData ();

		//start a long chain of parsing methods...
		ParseBallsBonusDictionary ();
		ParseBagsList ();
		ParseVideoAds ();
		ParseSocialList ();
		ParseClientEventTriggers ();
		ParseAchievementsList ();

		GiftingManager.Instance.RefreshABTestedParameters ();

		//...an long chain ends here
		abTestedDataReady = true;
	}

	public void UpdateTiersData ()
	{
		// Does nothing if the configuration is not loaded yet or has no playerMatchesList.
		if (latestConfiguration != null && latestConfiguration.ContainsKey ("playerMatchesList"))
			UpdateTiersData (latestConfiguration ["playerMatchesList"] as List<object>, ref tiersData);
	}

	public bool TimedBagsInCareer ()
	{
		return ParseABTest ("timedBagsInCareer", generalDictionary, false);
	}

	public int TimedBagsFrequencyPerVictory ()
	{
		// Reads an A/B-testable integer from generalDictionary, with 1 as the default.
		return ParseABTest ("timedBagsFrequencyPerVictory", generalDictionary, 1);
	}

	public bool MiniChatEnabled ()
	{
		return ParseABTest ("miniChatEnabled", generalDictionary, true);
	}

	public bool MiniChatEnabledForFriendsOnly ()
	{
		return ParseABTest ("miniChatEnabledForFriendsOnly", generalDictionary, false);
	}

	public int GetAbTestedSocialParameter (string parameter, int defaultValue)
	{
		// Looks up any named integer parameter in socialDictionary instead of generalDictionary.
		return ParseABTest (parameter, socialDictionary, defaultValue);
	}

	public bool PomPromosEnabled() {
		return ParseABTest("pomPromosEnabled", generalDictionary, true);
	}

	public bool SpinAndWinIsEnabled()
	{
		return ParseABTest("spinAndWinIsEnabled", generalDictionary, true);
	}

	public bool LuckyShotIsEnabled()
	{
		return ParseABTest("luckyShotIsEnabled", generalDictionary, false);
	}

	public bool ShowPlayerLevelInMatchMaking()
	{
		return ParseABTest("playerLevelInMatchMaking", generalDictionary, true);
	}

	/// <summary>
	/// A field is A/B tested when its value is a dictionary containing "name". That dictionary also
	/// maps group names to option texts. Any other value is read as a plain bool with the given
	/// default.
	/// </summary>
	private bool ParseABTest( string field, Dictionary<string, object> argDict, bool defaultValue)
	{
		Dictionary<string, object> fieldDict = ExtractValue (field, argDict) as Dictionary<string, object>;

		if (fieldDict != null && fieldDict.ContainsKey ("name")) { // this field is AB tested !!
			string groupName = string.Empty;
			// If the named test is not active, the control group's option is used instead of the
			// user's group.
			if (SoccerABTests.Instance.IsAbTestActive (fieldDict ["name"] as string)) {
				groupName = SoccerABTests.Instance.GetGroupForAbTest (fieldDict ["name"] as string);
			} else {
				groupName = SoccerABTests.Instance.ControlGroupName;
			}
			// If the group has no entry, the default is returned. For example, with {"name": "t",
			// "control": "true", "B": "false"}, a user in group B gets false, and a user in a
			// group missing from the dictionary gets defaultValue.
			if (fieldDict.ContainsKey (groupName)) {
				string groupOption = fieldDict [groupName].ToString ();
				bool fieldResult = defaultValue;
                // An empty option keeps the default. A non-empty option that bool.TryParse
                // rejects, such as "yes", sets fieldResult to false whatever the default was.
                if (!string.IsNullOrEmpty(groupOption))
				    bool.TryParse (groupOption, out fieldResult);
				return fieldResult;
			} else {
				return defaultValue;
			}
		} else {
			return ExtractBoolFromDictionary (field, argDict, defaultValue);
		}
	}

}
