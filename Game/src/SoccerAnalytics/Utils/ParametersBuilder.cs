/*
 * Every method returns a new Dictionary<string, object> whose snake_case keys take their values
 * from one data object or from the arguments at call time. For the shown data classes, numbers and
 * flags are boxed copies and strings are immutable, so resetting the data afterwards leaves a
 * built dictionary unchanged. Private helpers build the shared parts: GameMode and Currency turn
 * flags into labels, while CupEventCore, GiftCore and Gdpr return base dictionaries that public
 * methods extend with Add. Dictionary.Add throws on a repeated key, so keys added to a core
 * dictionary must differ from its own.
 */
using System.Collections.Generic;
using SoccerAnalytics.EventsData;

namespace SoccerAnalytics.Utils
{
    /// <summary>
    /// Turns the recorded analytics data into the parameter dictionaries the events are posted with.
    /// </summary>
    public static class ParametersBuilder
    {
        /// <summary>
        /// Sends the prize fields as they stand; after a dismissal they still hold whatever an
        /// earlier received prize set.
        /// </summary>
        public static Dictionary<string, object> SpinWin(SpinWinData data)
        {
            return new Dictionary<string, object>
            {
                { "placement", data.placement },
                { "action", data.action },
                { "is_gold_spin", data.isGoldSpin },
                { "prize_type", data.prizeType },
                { "prize_amount", data.prizeAmount }
            };
        }

        /// <summary>
        /// Builds one nested dictionary per product in list order, so two products give an items
        /// list of two entries. An empty bag gives an empty list rather than a missing key;
        /// products must not be null, or foreach throws.
        /// </summary>
        public static Dictionary<string, object> SportBags(SportBagData data)
        {
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            foreach (BagsProduct product in data.products)
            {
                items.Add(new Dictionary<string, object>
                {
                    { "item_id", product.id },
                    { "quantity", product.quantity },
                    { "duplicate_id", product.duplicateId },
                    { "type", product.productType }
                });
            }
            return new Dictionary<string, object>
            {
                { "placement", data.placement },
                { "bag_category", data.bagCategory },
                { "items", items }
            };
        }

        /// <summary>
        /// game_mode comes from GameMode, and duration is the real-time seconds computed by
        /// MatchMakingData.OnMatchMakingEnd.
        /// </summary>
        public static Dictionary<string, object> MatchMaking(MatchMakingData data)
        {
            return new Dictionary<string, object>
            {
                { "game_mode", GameMode(data.isFreeKicks) },
                { "tier", data.tierId },
                { "placement", data.placement },
                { "result", data.result },
                { "match_id", data.matchId },
                { "is_rematch", data.isRematch },
                { "is_bot", data.isBotMatch },
                { "duration", data.duration }
            };
        }

        /// <summary>
        /// Sends the label from Currency rather than the raw flag: true becomes "cash" and false
        /// becomes "coins".
        /// </summary>
        public static Dictionary<string, object> Upgrade(UpgradeData data)
        {
            return new Dictionary<string, object>
            {
                { "upgrade_type", data.upgradeType },
                { "item_id", data.id },
                { "currency", Currency(data.isHardCurrency) },
                { "cost", data.cost }
            };
        }

        /// <summary>
        /// Single-key events like this one, CareerLevelUp and PomRewardRedeemed still return a
        /// fresh dictionary each call.
        /// </summary>
        public static Dictionary<string, object> FacebookLogin(string placement)
        {
            return new Dictionary<string, object> { { "placement", placement } };
        }

        /// <summary>
        /// Renames the two counts to the friends and invitable_friends keys.
        /// </summary>
        public static Dictionary<string, object> FacebookDetails(FacebookDetailsData data)
        {
            return new Dictionary<string, object>
            {
                { "friends", data.friendsCount },
                { "invitable_friends", data.invitableCount }
            };
        }

        /// <summary>
        /// The free-kicks flag goes through GameMode as in matchmaking, so both events share the
        /// same mode labels.
        /// </summary>
        public static Dictionary<string, object> FacebookChallenge(FacebookChallengeData data)
        {
            return new Dictionary<string, object>
            {
                { "placement", data.placement },
                { "direction", data.direction },
                { "game_mode", GameMode(data.isFreeKicks) },
                { "tier", data.tier },
                { "is_offgame", data.isOffgame },
                { "is_postponed", data.isPostponed },
                { "action", data.action }
            };
        }

        public static Dictionary<string, object> FacebookFriendStatus(FacebookFriendStatusData data)
        {
            return new Dictionary<string, object>
            {
                { "from_notification", data.fromNotification },
                { "action", data.action }
            };
        }

        /// <summary>
        /// Arguments pass straight through; no lookup or validation happens here.
        /// </summary>
        public static Dictionary<string, object> InviteSent(string channel, string placement, int friendsCount)
        {
            return new Dictionary<string, object>
            {
                { "channel", channel },
                { "placement", placement },
                { "friends", friendsCount }
            };
        }

        public static Dictionary<string, object> FacebookInviteAccepted(int friendsCount, int rewardAmount, string rewardType)
        {
            return new Dictionary<string, object>
            {
                { "friends", friendsCount },
                { "reward_amount", rewardAmount },
                { "reward_type", rewardType }
            };
        }

        /// <summary>
        /// Both flags are sent as given, so a caller can report dismissed and purchased together;
        /// nothing here checks one against the other.
        /// </summary>
        public static Dictionary<string, object> Offer(string promoSystemId, string promoId, string placement, bool dismissed, bool purchased)
        {
            return new Dictionary<string, object>
            {
                { "promo_system_id", promoSystemId },
                { "promo_id", promoId },
                { "placement", placement },
                { "dismissed", dismissed },
                { "purchased", purchased }
            };
        }

        public static Dictionary<string, object> CareerLevelUp(int level)
        {
            return new Dictionary<string, object> { { "level", level } };
        }

        /// <summary>
        /// The State field is sent under the lowercase key "state"; result holds "win", "lost",
        /// "disconnected", "quit" or an empty string.
        /// </summary>
        public static Dictionary<string, object> Tutorial(TutorialData data)
        {
            return new Dictionary<string, object>
            {
                { "state", data.State },
                { "result", data.result },
                { "paid_to_open", data.userPaidToOpen },
                { "wrong_shots", data.wrongShots }
            };
        }

        /// <summary>
        /// Uses the same Currency mapping as Upgrade, so hard currency is reported as "cash" in
        /// both.
        /// </summary>
        public static Dictionary<string, object> Achievement(AchievementData data)
        {
            return new Dictionary<string, object>
            {
                { "achievement_id", data.achievementId },
                { "action", data.action },
                { "reward_amount", data.rewardAmount },
                { "currency", Currency(data.isHardCurrency) }
            };
        }

        public static Dictionary<string, object> PomRewardRedeemed(string promoId)
        {
            return new Dictionary<string, object> { { "promo_id", promoId } };
        }

        /// <summary>
        /// The start step sends the core keys plus entry_type and purchase_event_id, six keys in
        /// all.
        /// </summary>
        public static Dictionary<string, object> CupEventStart(CupEventData data)
        {
            Dictionary<string, object> parameters = CupEventCore(data, "start");
            parameters.Add("entry_type", data.entryType);
            parameters.Add("purchase_event_id", data.purchaseEventId);
            return parameters;
        }

        /// <summary>
        /// The match step adds the mode label, the match id, and whether the latest match was won.
        /// </summary>
        public static Dictionary<string, object> CupEventMatch(CupEventData data)
        {
            Dictionary<string, object> parameters = CupEventCore(data, "match");
            parameters.Add("game_mode", GameMode(data.isFreeKicks));
            parameters.Add("match_id", data.matchId);
            parameters.Add("won", data.lastMatchWon);
            return parameters;
        }

        /// <summary>
        /// The end step yields step, event_name, attempt, matches_played and matches_won, five
        /// keys.
        /// </summary>
        public static Dictionary<string, object> CupEventEnd(CupEventData data)
        {
            Dictionary<string, object> parameters = CupEventCore(data, "end");
            parameters.Add("matches_played", data.matchesPlayed);
            parameters.Add("matches_won", data.matchesWon);
            return parameters;
        }

        /// <summary>
        /// Supplies the first three keys of every cup event, and the step string tells the three
        /// events apart. Callers must not add another "step" key, or Add throws.
        /// </summary>
        private static Dictionary<string, object> CupEventCore(CupEventData data, string step)
        {
            return new Dictionary<string, object>
            {
                { "step", step },
                { "event_name", data.eventName },
                { "attempt", data.attemptCount }
            };
        }

        public static Dictionary<string, object> Customization(CustomizationData data)
        {
            return new Dictionary<string, object>
            {
                { "placement", data.placement },
                { "category", data.category },
                { "duration", data.duration }
            };
        }

        /// <summary>
        /// The purchase id lists are copied because ShopVisitData.Clear empties its lists in place;
        /// without the copies, clearing the data after building would also empty the lists inside
        /// this dictionary.
        /// </summary>
        public static Dictionary<string, object> ShopVisit(ShopVisitData data)
        {
            return new Dictionary<string, object>
            {
                { "placement", data.placement },
                { "shop_section", data.shopSection },
                { "duration", data.duration },
                { "in_app_purchase_event_ids", new List<ulong>(data.inAppPurchaseEventIds) },
                { "virtual_purchase_event_ids", new List<ulong>(data.virtualPurchaseEventIds) }
            };
        }

        /// <summary>
        /// The caller passes the step in rather than it being fixed here, unlike in the cup and
        /// gift helpers.
        /// </summary>
        public static Dictionary<string, object> FreeCoins(string step, string placement, int rewardAmount)
        {
            return new Dictionary<string, object>
            {
                { "step", step },
                { "placement", placement },
                { "reward_amount", rewardAmount }
            };
        }

        public static Dictionary<string, object> Incentivization(IncentivizationData data)
        {
            return new Dictionary<string, object>
            {
                { "type", data.type },
                { "placement", data.placement },
                { "action", data.action }
            };
        }

        /// <summary>
        /// Adds the counts of gifts sent, suggested friends and suggested invitable friends under
        /// friends, suggested_friends and suggested_invitable_friends.
        /// </summary>
        public static Dictionary<string, object> GiftAction_Sending(GiftingData data)
        {
            Dictionary<string, object> parameters = GiftCore(data, "send");
            parameters.Add("friends", data.giftsSent);
            parameters.Add("suggested_friends", data.suggestedFriendsSent);
            parameters.Add("suggested_invitable_friends", data.suggestedInvitableFriendsSent);
            return parameters;
        }

        /// <summary>
        /// Free gifts and friend gifts read separate GiftingData fields but use the same gifts and
        /// amount keys, told apart only by action "accept_free" or "accept".
        /// </summary>
        public static Dictionary<string, object> GiftAction_AcceptingFree(GiftingData data)
        {
            Dictionary<string, object> parameters = GiftCore(data, "accept_free");
            parameters.Add("gifts", data.freeGiftsAccepted);
            parameters.Add("amount", data.freeGiftsAmount);
            return parameters;
        }

        public static Dictionary<string, object> GiftAction_AcceptingFromFriends(GiftingData data)
        {
            Dictionary<string, object> parameters = GiftCore(data, "accept");
            parameters.Add("gifts", data.giftsAccepted);
            parameters.Add("amount", data.giftsAmount);
            return parameters;
        }

        /// <summary>
        /// The requesting and request-accepting events both send their count under friends; action
        /// "request" or "accept_request" tells them apart.
        /// </summary>
        public static Dictionary<string, object> GiftAction_Requesting(GiftingData data)
        {
            Dictionary<string, object> parameters = GiftCore(data, "request");
            parameters.Add("friends", data.requestsSent);
            return parameters;
        }

        public static Dictionary<string, object> GiftAction_AcceptingRequests(GiftingData data)
        {
            Dictionary<string, object> parameters = GiftCore(data, "accept_request");
            parameters.Add("friends", data.requestsAccepted);
            return parameters;
        }

        /// <summary>
        /// Sends only the five core keys, with action "none".
        /// </summary>
        public static Dictionary<string, object> GiftAction_None(GiftingData data)
        {
            return GiftCore(data, "none");
        }

        /// <summary>
        /// Every gift event carries the section and the three inbox counts whatever its action;
        /// extra keys must not repeat these five, or Add throws.
        /// </summary>
        private static Dictionary<string, object> GiftCore(GiftingData data, string action)
        {
            return new Dictionary<string, object>
            {
                { "action", action },
                { "section", data.section },
                { "inbox_gifts", data.inboxGifts },
                { "inbox_free_gifts", data.inboxFreeGifts },
                { "inbox_requests", data.inboxRequests }
            };
        }

        public static Dictionary<string, object> TrackGdprPrivacyPolicyLink(bool withAdConsent)
        {
            return Gdpr("privacy_policy_link", withAdConsent);
        }

        public static Dictionary<string, object> TrackGdprPrivacyPolicyPopupSeen(bool withAdConsent)
        {
            return Gdpr("privacy_policy_popup_seen", withAdConsent);
        }

        /// <summary>
        /// Adds ad_consent on top of the Gdpr base, giving action, variation and ad_consent.
        /// </summary>
        public static Dictionary<string, object> TrackGdprPrivacyPolicyAdPermission(bool withAdConsent, bool adConsentIsGiven)
        {
            Dictionary<string, object> parameters = Gdpr("privacy_policy_ad_permission", withAdConsent);
            parameters.Add("ad_consent", adConsentIsGiven);
            return parameters;
        }

        /// <summary>
        /// This event and the targeted-ads and ad-consent events below build their own dictionaries
        /// and carry no variation key, unlike the three Gdpr-based ones above.
        /// </summary>
        public static Dictionary<string, object> TrackGdprOptionsTargetedAdsAllowed()
        {
            return new Dictionary<string, object> { { "action", "options_targeted_ads_allowed" } };
        }

        public static Dictionary<string, object> TrackUserSawTargetedAdsPopup(bool isRevokingConsent)
        {
            return new Dictionary<string, object>
            {
                { "action", "targeted_ads_popup_seen" },
                { "is_revoking", isRevokingConsent }
            };
        }

        public static Dictionary<string, object> TrackAdConsentPopupChoice(bool isRevokingConsent, bool adConsentIsGiven)
        {
            return new Dictionary<string, object>
            {
                { "action", "ad_consent_popup_choice" },
                { "is_revoking", isRevokingConsent },
                { "ad_consent", adConsentIsGiven }
            };
        }

        /// <summary>
        /// variation is "with_ad_consent" when the flag is true and "default" otherwise; for
        /// example, TrackGdprPrivacyPolicyLink(false) gives action privacy_policy_link with
        /// variation default.
        /// </summary>
        private static Dictionary<string, object> Gdpr(string action, bool withAdConsent)
        {
            return new Dictionary<string, object>
            {
                { "action", action },
                { "variation", withAdConsent ? "with_ad_consent" : "default" }
            };
        }

        public static Dictionary<string, object> TrackVideoAds(string placement, string action, string result)
        {
            return new Dictionary<string, object>
            {
                { "placement", placement },
                { "action", action },
                { "result", result }
            };
        }

        /// <summary>
        /// Enum values go out as their member names through ToString. average_strength uses the
        /// AverageStrength property, so a match with no strength samples reports 0.
        /// </summary>
        public static Dictionary<string, object> MatchEnd(MatchData data)
        {
            return new Dictionary<string, object>
            {
                { "match_id", data.matchId },
                { "game_type", data.GameType.ToString() },
                { "tier", data.tierId },
                { "opponent_id", data.opponentId },
                { "is_bot", data.isBotMatch },
                { "bot_motivation", data.botMotivation },
                { "end_reason", data.endReason.ToString() },
                { "server_end_type", data.serverEndType },
                { "shots", data.shots },
                { "opponent_shots", data.opponentShots },
                { "special_shots", data.specialShots },
                { "targets_hit", data.targetsHit },
                { "targets_missed", data.targetsMissed },
                { "wall_hits", data.wallHits },
                { "shots_saved", data.shotsSaved },
                { "opponent_shots_saved", data.opponentShotsSaved },
                { "shots_unsaved", data.shotsUnsaved },
                { "goals", data.goals },
                { "opponent_goals", data.opponentGoals },
                { "misses", data.misses },
                { "opponent_misses", data.opponentMisses },
                { "too_early", data.tooEarly },
                { "too_late", data.tooLate },
                { "wrong_direction", data.wrongDirection },
                { "too_high", data.tooHigh },
                { "too_low", data.tooLow },
                { "special_moves", data.specialMoves },
                { "last_special_move", data.lastSpecialMove },
                { "replays", data.replays },
                { "average_strength", data.AverageStrength }
            };
        }

        /// <summary>
        /// Only the duration is sent; a practice that was begun but not ended reports 0, because
        /// OnBegin zeroes it.
        /// </summary>
        public static Dictionary<string, object> MatchPractice(PracticeData data)
        {
            return new Dictionary<string, object> { { "duration", data.duration } };
        }

        /// <summary>
        /// Any value that is not free kicks is labelled "shooting_race"; there is no third label.
        /// </summary>
        private static string GameMode(bool isFreeKicks)
        {
            return isFreeKicks ? "free_kicks" : "shooting_race";
        }

        private static string Currency(bool isHardCurrency)
        {
            return isHardCurrency ? "cash" : "coins";
        }
    }
}
