/*
 * Collects gameplay, UI, social, shop, video-ad and privacy-consent signals from the game and
 * sends them as named analytics events through SoccerGoliath.Instance.PostEvent, with the
 * parameters built by ParametersBuilder. Many event families build up state in a per-topic data
 * object across several calls, such as match, matchmaking, cup event, gifting, shop visit and
 * customization. A closing call then posts that object and usually clears it, so the next flow
 * starts fresh. The lastPage string is shared state: page-entry methods write it, and many events
 * read it as their placement, so the order of page-entry calls decides what a later event reports.
 * The component is reached through Instance and survives scene loads.
 */
using soccer;
using Soccer;
using Soccer.Player;
using SoccerAnalytics;
using SoccerAnalytics.EventsData;
using SoccerAnalytics.Utils;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class SoccerAnalyticsEvents : Manager<SoccerAnalyticsEvents> {
    //Parameters
    private bool isForIncentivization;
    /// <summary>
    /// Last section reported by OnUIPlayWithFriendsSection. It is copied into giftingData before
    /// any gift_action event is built.
    /// </summary>
    private UIPlayWithFriendsPage.Sections lastPlayWithFriendsSection;
    /// <summary>
    /// Snapshot of SoccerVideoAds progress, taken in OnVideoAdsProgressiveAction. Only this class
    /// can write it.
    /// </summary>
    public int ProgressiveVideoAdsStep { get; private set; }

    /// <summary>
    /// Starts true and is changed by OnPayingCustomerInfo and OnInAppPurchase.
    /// </summary>
    private bool hasNeverPurchased = true;
    /// <summary>
    /// Name of the most recent page or screen. It starts empty, so events posted before any page
    /// entry report an empty placement.
    /// </summary>
    private string lastPage = string.Empty;
    /// <summary>
    /// Placement preset by a popup before a Facebook login. Empty means OnFacebookLogin falls back
    /// to lastPage, and it is emptied after every login event.
    /// </summary>
    private string fbLoginPlacement = string.Empty;
    
    /// <summary>
    /// Each of these records holds one event family's state across calls. They are created once per
    /// component, and the methods below Clear them rather than replace them, so each flow must
    /// close before the next one begins.
    /// </summary>
    private MatchData matchData = new MatchData();
    private SpinWinData spinwin = new SpinWinData();
    private SportBagData sportbag = new SportBagData();
    private MatchMakingData matchmaking = new MatchMakingData();
    private UpgradeData upgrade = new UpgradeData();
    private CustomizationData customization = new CustomizationData();
    private FacebookDetailsData fbFriends = new FacebookDetailsData();
    private FacebookChallengeData fbChallenge = new FacebookChallengeData();
    private FacebookFriendStatusData fbFriendStatus = new FacebookFriendStatusData();
    private IncentivizationData incentivization = new IncentivizationData();
    private ShopVisitData shopVisit = new ShopVisitData();
    private PracticeData practiceData = new PracticeData();
    private TutorialData tutorialData = new TutorialData();
    private VideoAdsEventData videoAdsData = new VideoAdsEventData();
    private AchievementData achievementData = new AchievementData();
    private GiftingData giftingData = new GiftingData();
    private CupEventData cupEventData = new CupEventData();
    
    //----------------------------------------------------------------
    //Properties
    
    public static SoccerAnalyticsEvents Instance { get { return SoccerAnalyticsEvents.Get(); } }
    
    //----------------------------------------------------------------
    //Public methods

    private void Awake() {
        // Runs the Manager base setup first, then marks the object to persist.
        base.Awake();
        // Keeps the object alive across Unity scene loads, together with lastPage and any match,
        // cup or gifting record still in progress.
        DontDestroyOnLoad(gameObject);
    }
    
    /// <summary>
    /// Forwards the notification straight to SoccerGoliath without touching local state.
    /// </summary>
    public void OnSessionStateReceived() {
        SoccerGoliath.Instance.OnSessionStateReceived();
    }
    
    /// <summary>
    /// Overwrites the flag from the reported paying status, so a later false report sets it back to
    /// true.
    /// </summary>
    public void OnPayingCustomerInfo(bool isPayingCustomer) {
        hasNeverPurchased = !isPayingCustomer;
    }
    
    /// <summary>
    /// Any purchase marks the player as a purchaser; the purchase details are not read here.
    /// </summary>
    public void OnInAppPurchase(Mit_InApps.Utils.InAppPurchase purchase) {
        hasNeverPurchased = false;
    }
        
      /// <summary>
      /// The placement is the page before the spin. It is read before lastPage switches to
      /// "SpinAndWin", so swapping these two calls would record SpinAndWin as its own placement.
      /// </summary>
      public void OnSpinAndWinSpin() {
          spinwin.Clear();
          spinwin.SetPlacement(lastPage);
          
          UpdateLastPage("SpinAndWin");
      }
      
      /// <summary>
      /// Posts the prize and then calls OnSpinAndWinDone without a Clear, so the record keeps its
      /// placement until the next spin or a dismissal.
      /// </summary>
      public void OnSpinAndWinPrize(bool isGoldSpin, string prizeType, int prizeAmount) {
          spinwin.OnSpinAndWinReceived(isGoldSpin, prizeType, prizeAmount);
          
          SoccerGoliath.Instance.PostEvent("spin_win", ParametersBuilder.SpinWin(spinwin));
          
          spinwin.OnSpinAndWinDone();
      }
      
      /// <summary>
      /// A dismissal posts under the same "spin_win" name and then clears the record.
      /// </summary>
      public void OnSpinAndWinDismissed() {
          spinwin.OnSpinAndWinDismissed();
          SoccerGoliath.Instance.PostEvent("spin_win", ParametersBuilder.SpinWin(spinwin));
          
          spinwin.Clear();
      }

      /// <summary>
      /// The bag placement must already be set by OnUIPromoBagProposeEnter or OnUIOpenBagPageEnter,
      /// because the record is cleared right after each posting.
      /// </summary>
      public void OnSportBagsOpened(string bagCategory, List<BagsProduct> bagList) {
          sportbag.OnOpened(bagCategory, bagList);
          
          SoccerGoliath.Instance.PostEvent("sport_bags", ParametersBuilder.SportBags(sportbag));
          
          sportbag.Clear();
      }
    
    /// <summary>
    /// Clears both the match and matchmaking records so nothing from an earlier match is carried
    /// in. The cup record only learns the game mode.
    /// </summary>
    public void OnMatchMakingStart(bool isFreeKicks, int tierId) {
        matchData.Clear();
        matchmaking.Clear();

        matchmaking.OnMatchMakingStart(isFreeKicks, tierId, lastPage);
        cupEventData.OnMatchMakingStart(isFreeKicks);
    }
    
    /// <summary>
    /// A rematch clears the match record but keeps the matchmaking record, which only gets the new
    /// placement.
    /// </summary>
    public void OnMatchMakingRematch() {
        matchData.Clear();
        matchmaking.OnMatchMakingRematch(lastPage);
    }
    
    /// <summary>
    /// The match id goes to the match, cup and matchmaking records. The matchmaking record is not
    /// cleared after posting; the next OnMatchMakingStart clears it.
    /// </summary>
    public void OnMatchMakingEnd(string result, string matchId) {
        matchData.OnMatchMakingEnd(matchId);
        cupEventData.OnMatchMakingEnd(matchId);
        
        matchmaking.OnMatchMakingEnd(result, matchId);
        
        SoccerGoliath.Instance.PostEvent("match_making_result", ParametersBuilder.MatchMaking(matchmaking));
    }
    
    /// <summary>
    /// Unlike most events, the upgrade record is not cleared after posting. Stat and ball upgrades
    /// share one record and the "upgrade" event name.
    /// </summary>
    public void OnUpgradeStat(int id, bool isHardCurrency, int upgradeCost) {
        upgrade.OnUpgradeStat(id, isHardCurrency, upgradeCost);
        
        SoccerGoliath.Instance.PostEvent("upgrade", ParametersBuilder.Upgrade(upgrade));
    }
    
    public void OnUpgradeBall(int id, bool isHardCurrency, int upgradeCost) {
        upgrade.OnUpgradeBall(id, isHardCurrency, upgradeCost);
        
        SoccerGoliath.Instance.PostEvent("upgrade", ParametersBuilder.Upgrade(upgrade));
    }
    
    /// <summary>
    /// Example: after OnUIFreeCashFacebookLogin the placement is "FreeCash". With no preset, the
    /// current lastPage is used, such as "MainPage". It is then reset so the next login falls back
    /// again.
    /// </summary>
    public void OnFacebookLogin() {
        if(string.IsNullOrEmpty(fbLoginPlacement)) {
            fbLoginPlacement = lastPage;
        }
        SoccerGoliath.Instance.PostEvent("facebook_login", ParametersBuilder.FacebookLogin(fbLoginPlacement));
        fbLoginPlacement = string.Empty;
    }
    
    /// <summary>
    /// Friend and invitable counts arrive in separate calls. The event is posted only once
    /// fbFriends reports CanSend, and then cleared for the next pair.
    /// </summary>
    public void OnFacebookFriendsUpdate(int count) {
        fbFriends.OnFacebookFriendsUpdate(count);
        
        if(fbFriends.CanSend) {
            SoccerGoliath.Instance.PostEvent("facebook_details", ParametersBuilder.FacebookDetails(fbFriends));
            fbFriends.Clear();
        }
    }
    
    public void OnFacebookInvitableUpdate(int count) {
        fbFriends.OnFacebookInvitableUpdate(count);
        
        if(fbFriends.CanSend) {
            SoccerGoliath.Instance.PostEvent("facebook_details", ParametersBuilder.FacebookDetails(fbFriends));
            fbFriends.Clear();
        }
    }

    /// <summary>
    /// The placement comes from OnUIFacebookChallengeClick, which must run before the send. The
    /// record is cleared after posting.
    /// </summary>
    public void OnFacebookChallengeSend(bool isFreeKicks, int tier) {
        fbChallenge.OnChallengeSend(isFreeKicks, tier);
        
        SoccerGoliath.Instance.PostEvent("facebook_challenge", ParametersBuilder.FacebookChallenge(fbChallenge));
        fbChallenge.Clear();
    }
    
    /// <summary>
    /// A received challenge is posted and cleared the same way as a sent one, with the extra flags
    /// and action the caller supplies.
    /// </summary>
    public void OnFacebookChallengeReceived(bool isFreeKicks, int tier, bool isOffgame, bool isPostponed, string action) {
        fbChallenge.OnChallengeReceived(isFreeKicks, tier, isOffgame, isPostponed, action);
        
        SoccerGoliath.Instance.PostEvent("facebook_challenge", ParametersBuilder.FacebookChallenge(fbChallenge));
        fbChallenge.Clear();
    }
    
    /// <summary>
    /// Only marks that the status came from a notification. The click, dismiss or expire handler
    /// posts the event and clears the record.
    /// </summary>
    public void OnFacebookFriendStatusFromNotification() {
        fbFriendStatus.OnFacebookFriendStatusFromNotification();
    }
    
    public void OnFacebookFriendStatusNotificationClick() {
        fbFriendStatus.OnFacebookFriendStatusNotificationClick();

        SoccerGoliath.Instance.PostEvent("friends_status_notifications", ParametersBuilder.FacebookFriendStatus(fbFriendStatus));
        fbFriendStatus.Clear();
    }
    
    public void OnFacebookFriendStatusNotificationDismiss() {
        fbFriendStatus.OnFacebookFriendStatusNotificationDismiss();

        SoccerGoliath.Instance.PostEvent("friends_status_notifications", ParametersBuilder.FacebookFriendStatus(fbFriendStatus));
        fbFriendStatus.Clear();
    }
    
    public void OnFacebookFriendStatusNotificationExpire() {
        fbFriendStatus.OnFacebookFriendStatusNotificationExpire();
    
        SoccerGoliath.Instance.PostEvent("friends_status_notifications", ParametersBuilder.FacebookFriendStatus(fbFriendStatus));
        fbFriendStatus.Clear();
    }
    
    /// <summary>
    /// Facebook invites carry the number of friends invited.
    /// </summary>
    public void OnFacebookInviteSent(int countFriends) {
        SoccerGoliath.Instance.PostEvent("invite_sent", ParametersBuilder.InviteSent("facebook", lastPage, countFriends));
    }

    public void OnWhatsappInviteSent()
    {
        // WhatsApp invites pass -1 as the friend count.
        SoccerGoliath.Instance.PostEvent("invite_sent", ParametersBuilder.InviteSent("whatsapp", lastPage, -1));
    }
    
    public void OnFacebookInviteAccepted(int friendsCount, int rewardAmount, string rewardType) {
        SoccerGoliath.Instance.PostEvent("facebook_invite_accepted", ParametersBuilder.FacebookInviteAccepted(friendsCount, rewardAmount, rewardType));
    }
    
    /// <summary>
    /// Gives the match id to all three records, the same way OnMatchMakingEnd does for a matched
    /// game.
    /// </summary>
    public void OnBotMatchStart(string motivation, string matchId) {
        matchData.OnBotMatchStart(motivation, matchId);
        matchmaking.OnBotMatchStart(matchId);
        cupEventData.OnBotMatchStart(matchId);
    }

    /// <summary>
    /// A dismissal passes true then false for the two flags. A purchase result passes false then
    /// the purchase outcome.
    /// </summary>
    public void OnPromoPopupDismissed(string promoSystemId, string promoId) {
        SoccerGoliath.Instance.PostEvent("offer", ParametersBuilder.Offer(promoSystemId, promoId, lastPage, true, false));
    }

    /// <summary>
    /// productId is accepted but not included in the event.
    /// </summary>
    public void OnPromoPurchaseFinished(string promoSystemId, string promoId, string productId, bool success) {
        SoccerGoliath.Instance.PostEvent("offer", ParametersBuilder.Offer(promoSystemId, promoId, lastPage, false, success));
    }

    public void OnCareerLevelUp(int currentLevel) {
        SoccerGoliath.Instance.PostEvent("career_level_up", ParametersBuilder.CareerLevelUp(currentLevel));
    }

    /// <summary>
    /// Tutorial handlers only accumulate into tutorialData. Posting happens in OnTutorialStateDone.
    /// </summary>
    public void OnTutorialTimedBagPayToOpen() {
        tutorialData.OnUserPayToOpen();
    }
    
    public void OnTutorialShootingRaceWrongShot() {
        tutorialData.OnWrongShot();
    }
    
    public void OnTutorialMatchWin() {
        tutorialData.OnMatchWin();
    }
    
    public void OnTutorialMatchLost() {
        tutorialData.OnMatchLost();
    }
    
    /// <summary>
    /// A disconnect or quit closes the tutorial step at once, posting and clearing.
    /// </summary>
    public void OnTutorialMatchDisconnected() {
        tutorialData.OnMatchDisconnected();
        OnTutorialStateDone();
    }
    
    public void OnTutorialMatchQuit() {
        tutorialData.OnMatchQuit();
        OnTutorialStateDone();
    }
    
    /// <summary>
    /// The state is read from TutorialManager when this runs, not when the earlier tutorial events
    /// were recorded.
    /// </summary>
    public void OnTutorialStateDone() {
        tutorialData.State = Manager<TutorialManager>.Get().GetTutorialStateType().ToString();

        SoccerGoliath.Instance.PostEvent("tutorial", ParametersBuilder.Tutorial(tutorialData));
        tutorialData.Clear();
    }

    public void OnShootingRaceTutorialBegin() {
        UpdateLastPage("ShootingRaceTutorial");
    }

    /// <summary>
    /// Completing and collecting share the "achievement" name; the record set by OnAchieve or
    /// OnCollect tells them apart.
    /// </summary>
    public void OnAchievementCompleted(string achievementId, int rewardAmount, bool isHardCurrency) {
        achievementData.OnAchieve(achievementId, rewardAmount, isHardCurrency);
        SoccerGoliath.Instance.PostEvent("achievement", ParametersBuilder.Achievement(achievementData));
        achievementData.Clear();
    }

    public void OnAchievementCollected(string achievementId, int rewardAmount, bool isHardCurrency) {
        achievementData.OnCollect(achievementId, rewardAmount, isHardCurrency);
        SoccerGoliath.Instance.PostEvent("achievement", ParametersBuilder.Achievement(achievementData));
        achievementData.Clear();
    }

    public void OnPomRewardRedeemed(string promoId) {
        SoccerGoliath.Instance.PostEvent("prize_redeemed", ParametersBuilder.PomRewardRedeemed(promoId));
    }

    /// <summary>
    /// The two start variants only record how the cup was entered. The start event is posted later,
    /// from OnCupEventServerUpdate.
    /// </summary>
    public void OnCupEventStart_Free() {
        cupEventData.OnCupEventStart_Free();
    }

    public void OnCupEventStart_VirtualPurchase(ulong purchaseEventId) {
        cupEventData.OnCupEventStart_VirtualPurchase(purchaseEventId);
    }

    /// <summary>
    /// Returns without effect when no event is active. Otherwise it loads the event name and
    /// attempt count, posts the start event only while the record reports IsWaitingToBeStarted, and
    /// then marks it posted.
    /// </summary>
    public void OnCupEventServerUpdate() {
        ActiveEventState currentEventState = Manager<SpecialEventsManager>.Get().GetActiveEvent(false);
        
        if(currentEventState == null || currentEventState.thisEvent == null) {
            return;
        }
        
        cupEventData.SetCoreData(currentEventState.thisEvent.nameId, currentEventState.attemptCount);
        
        if(cupEventData.IsWaitingToBeStarted) {
            SoccerGoliath.Instance.PostEvent("cup_event_progress", ParametersBuilder.CupEventStart(cupEventData));
            cupEventData.OnStartEventPosted();
        }
    }

    /// <summary>
    /// Ignored unless the cup record is in a match and the game is in special event mode. Each
    /// finished match is posted first, then the run may be closed.
    /// </summary>
    public void OnCupEventMatchFinished(bool won) {
        if(!cupEventData.IsPlayingMatch || !GameManager.isInSpecialEventMode) {
            return;
        }
        
        cupEventData.OnCupEventMatchFinished(won);
        
        SoccerGoliath.Instance.PostEvent("cup_event_progress", ParametersBuilder.CupEventMatch(cupEventData));
        
        ActiveEventState currentEventState = Manager<SpecialEventsManager>.Get().GetActiveEvent(false);
        if(currentEventState != null && currentEventState.currentProgress != null && currentEventState.thisEvent != null && currentEventState.thisEvent.stages != null) {
            
            // Example: the player wins the final stage, so IsCompleted holds and won is true. Or a
            // loss leaves lifesRemaining at 0. Either case posts the end event and clears the
            // record.
            bool wasLastEventStage = currentEventState.IsCompleted() && won;
            bool hasPostedEnoughMatches = (currentEventState.currentProgress.lifesRemaining == 0);
            
            if(wasLastEventStage || hasPostedEnoughMatches) {
                SoccerGoliath.Instance.PostEvent("cup_event_progress", ParametersBuilder.CupEventEnd(cupEventData));
                cupEventData.Clear();
            }
        }
        
        if(currentEventState == null) {
            return; //event activity and click time are out of sync, which results in null pointer here
        }
        
        // Runs after the end check, so it also runs on a record that was just cleared.
        cupEventData.OnCupEventMatchPosted();
    }

    //----------------------------------------------------------------
    //Public methods - UI
    
    public void OnUIMainPageEnter() {
        // Every page-entry method below only moves lastPage. Later events read it as their
        // placement.
        UpdateLastPage("MainPage");
    }
    
    public void OnUITiersPageEnter() {
        UpdateLastPage("TiersPage");
    }
    
    /// <summary>
    /// Starts a fresh gifting record for this visit and loads the current inbox counters into it.
    /// </summary>
    public void OnUIPlayWithFriendsEnter() {
        UpdateLastPage("PlayWithFriendsPage");

        giftingData.Clear();
        giftingData.UpdateInboxCounters();
    }
    
    /// <summary>
    /// Posts the "none" gift event only if nothing was done during the visit, then clears the
    /// record.
    /// </summary>
    public void OnUIPlayWithFriendsExit() {
        PostGiftEventOnNoAction();
        giftingData.Clear();
    }

    public void OnUIPlayWithFriendsSection(UIPlayWithFriendsPage.Sections section) {
        lastPlayWithFriendsSection = section;
    }
    
    public void OnUICareerPageEnter() {
        UpdateLastPage("CareerPage");
    }
    
    /// <summary>
    /// Entering a category while another is still open posts the open visit first, so each category
    /// gets its own event. Example: from MainPage, enter A then B. A posts with placement MainPage,
    /// and B is entered with placement A.
    /// </summary>
    public void OnUICustomizationEnter(string category) {
        if (customization.isInCustomization) {
            OnLeavingCustomization();
        }
            
        customization.OnEnter(lastPage, category);
        UpdateLastPage(category);
    }

    /// <summary>
    /// Shared by category switches, explicit exit and shop entry: it closes the visit, posts it and
    /// clears it.
    /// </summary>
    private void OnLeavingCustomization() {
        customization.OnExit();
        SoccerGoliath.Instance.PostEvent("character_customisation", ParametersBuilder.Customization(customization));
        customization.Clear();
    }
    
    public void OnUICustomizationExit() {
        OnLeavingCustomization();
    }
    
    /// <summary>
    /// Closes any open customization visit first. The shop visit then records the previous page as
    /// its origin before lastPage becomes "ShopScrollerPage".
    /// </summary>
    public void OnUIShopEnter(string shopSection) {
        if (customization.isInCustomization) {
            OnLeavingCustomization();
        }
        
        shopVisit.OnShopEnter(lastPage, shopSection);

        UpdateLastPage("ShopScrollerPage");
    }

    /// <summary>
    /// Purchase event ids are attached to the current shop visit until OnUIShopExit posts it.
    /// </summary>
    public void OnInAppPurchaseEventId(ulong eventId) {
        shopVisit.OnInAppPurchaseEventId(eventId);
    }

    public void OnVirtualPurchaseEventId(ulong eventId) {
        shopVisit.OnVirtualPurchaseEventId(eventId);
    }

    /// <summary>
    /// Posts the whole visit and clears it for the next entry.
    /// </summary>
    public void OnUIShopExit() {
        shopVisit.OnShopExit();
        SoccerGoliath.Instance.PostEvent("shop_visit", ParametersBuilder.ShopVisit(shopVisit));
        shopVisit.Clear();
    }
        
    /// <summary>
    /// The three free-coins steps share one event name, with the step order written into the action
    /// string. Only the collect step carries a reward amount.
    /// </summary>
    public void OnUIFreeCoinsPopupEnter() {
        SoccerGoliath.Instance.PostEvent("free_coins", ParametersBuilder.FreeCoins("1_press_free_coins_menu", lastPage, 0));
    }

    public void OnUIFreeCoinsButtonClick() {
        SoccerGoliath.Instance.PostEvent("free_coins", ParametersBuilder.FreeCoins("2_press_free_coins_button", lastPage, 0));
    }

    public void OnUIFreeCoinsCollectClick(int rewardAmount) {
        SoccerGoliath.Instance.PostEvent("free_coins", ParametersBuilder.FreeCoins("3_collect_free_coins", lastPage, rewardAmount));
    }
    /// <summary>
    /// Presets the placement used by the next OnFacebookLogin.
    /// </summary>
    public void OnUIFreeCashFacebookLogin() {
        fbLoginPlacement = "FreeCash";
    }
    
    public void OnUIPromoBagProposeEnter() {
        // If OnUIOpenBagPageEnter runs after this, it overwrites the placement with lastPage.
        sportbag.placement = "DiscountOffer";
    }
    
    public void OnUIOpenBagPageEnter() {
        // Reads the previous page before lastPage becomes "OpenBagPage".
        sportbag.placement = lastPage;
        UpdateLastPage("OpenBagPage");
    }
    
    public void OnUIOptionsPopupEnter() {
        UpdateLastPage("OptionsPopup");
    }
    
    /// <summary>
    /// Clears any earlier challenge data before recording the new click placement.
    /// </summary>
    public void OnUIFacebookChallengeClick(string placement) {
        fbChallenge.Clear();
        fbChallenge.OnChallengeClick(placement);
    }
        
    public void OnUIFacebookIncentivizationPopup() {
        // Arms the "login" case for the next popup click or dismiss, and presets the Facebook
        // login placement.
        isForIncentivization = true;
        fbLoginPlacement = "IncentivePopup";
    }
    
    public void OnUIIncentivizationPopupClick(string type) {
        // A "login" action counts only when the incentive popup armed the flag; otherwise it is
        // dropped. Every other type is always posted. The flag is reset on every path, so one
        // popup yields at most one login event.
        if(type == "login" && !isForIncentivization) {
            isForIncentivization = false;
            return;
        }
        
        isForIncentivization = false;
        
        incentivization.Clear();
        incentivization.OnIncentivizationPopupClick(type, lastPage);
        SoccerGoliath.Instance.PostEvent("incentivization", ParametersBuilder.Incentivization(incentivization));
    }
    
    public void OnUIIncentivizationPopupDismiss(string type) {
        // Same gating as the click handler, applied to a dismissal.
        if(type == "login" && !isForIncentivization) {
            isForIncentivization = false;
            return;
        }
        
        isForIncentivization = false;
        
        incentivization.Clear();
        incentivization.OnIncentivizationPopupDismiss(type, lastPage);
        SoccerGoliath.Instance.PostEvent("incentivization", ParametersBuilder.Incentivization(incentivization));
    }
    
    public void OnUIRewardEnter() {
        UpdateLastPage("RewardPage");
    }
    
    public void OnUILoginEnter() {
        UpdateLastPage("LoginPage");
    }

    /// <summary>
    /// Starts a gift action the same way the play-with-friends page entry does.
    /// </summary>
    public void OnGiftActionBegin() {
        giftingData.Clear();
        giftingData.UpdateInboxCounters();
    }

    public void OnAcceptingGift(GiftToken giftToken) {
        // Caps the amount so the int cast cannot overflow. Example: 3,000,000,000 becomes
        // 2,147,483,647, while 500 stays 500.
        int amount = giftToken.amount > (uint)int.MaxValue ? int.MaxValue : (int)giftToken.amount;

        // Fake tokens are recorded as free gifts, and real ones as gifts from friends.
        if(giftToken.isFake) {
            giftingData.OnAcceptingFreeGift(amount);
        } else {
            giftingData.OnAcceptingGift(amount);
        }
    }

    public void OnGiftRequest(int numFriends) {
        giftingData.OnGiftRequest(numFriends);
    }

    public void OnGiftSendingDone(int numFriends, int numSuggestedFriends, int numSuggestedInvitableFriends, bool isAcceptingGiftRequest) {
        // Sending that answers a request records only the friend count. Plain sending also records
        // the suggested-friend counts.
        if(isAcceptingGiftRequest) {
            giftingData.OnGiftRequestAccepted(numFriends);
        } else {
            giftingData.OnGiftSent(numFriends, numSuggestedFriends, numSuggestedInvitableFriends);
        }

    }

    public void OnGiftSendingDone_AcceptAll(int numFriends, int numAcceptedRequests, int numSuggestedFriends, int numSuggestedInvitableFriends) {
        giftingData.OnGiftSendingDone_AcceptAll(numFriends, numAcceptedRequests, numSuggestedFriends, numSuggestedInvitableFriends);
    }

    public void OnGiftActionEnd() {
        // Every action type that happened posts its own gift_action event, so one call can post up
        // to five. The "none" event is then posted only when HasNoAction holds. The record is not
        // cleared here; the next begin, page entry or page exit clears it.
        giftingData.SetLastPlayWithFriendsSection(lastPlayWithFriendsSection);

        if(giftingData.HasAction_Sending)
            SoccerGoliath.Instance.PostEvent("gift_action", ParametersBuilder.GiftAction_Sending(giftingData));

        if(giftingData.HasAction_AcceptingFree)
            SoccerGoliath.Instance.PostEvent("gift_action", ParametersBuilder.GiftAction_AcceptingFree(giftingData));

        if(giftingData.HasAction_AcceptingFromFriends)
            SoccerGoliath.Instance.PostEvent("gift_action", ParametersBuilder.GiftAction_AcceptingFromFriends(giftingData));

        if(giftingData.HasAction_Requesting)
            SoccerGoliath.Instance.PostEvent("gift_action", ParametersBuilder.GiftAction_Requesting(giftingData));

        if(giftingData.HasAction_AcceptingRequests)
            SoccerGoliath.Instance.PostEvent("gift_action", ParametersBuilder.GiftAction_AcceptingRequests(giftingData));

        PostGiftEventOnNoAction();
    }

    private void PostGiftEventOnNoAction() {
        // Sets the section before the check, so the event carries the section the player was last
        // in.
        giftingData.SetLastPlayWithFriendsSection(lastPlayWithFriendsSection);

        if(giftingData.HasNoAction)
            SoccerGoliath.Instance.PostEvent("gift_action", ParametersBuilder.GiftAction_None(giftingData));
    }

    public void TrackGdprPrivacyPolicyLink() {
        // All consent events share "privacy_policy_consent". The first three include the
        // policy-variation flag, read from SoccerGDPR when the event is posted.
        SoccerGoliath.Instance.PostEvent("privacy_policy_consent", ParametersBuilder.TrackGdprPrivacyPolicyLink(SoccerGDPR.Instance.ShouldUseVariationPolicyWithAdConsent));
    }

    public void TrackGdprPrivacyPolicyPopupSeen() {
        SoccerGoliath.Instance.PostEvent("privacy_policy_consent", ParametersBuilder.TrackGdprPrivacyPolicyPopupSeen(SoccerGDPR.Instance.ShouldUseVariationPolicyWithAdConsent));
    }

    public void TrackGdprPrivacyPolicyAdPermission(bool adConsentIsGiven) {
        SoccerGoliath.Instance.PostEvent("privacy_policy_consent", ParametersBuilder.TrackGdprPrivacyPolicyAdPermission(SoccerGDPR.Instance.ShouldUseVariationPolicyWithAdConsent, adConsentIsGiven));
    }

    public void TrackGdprOptionsTargetedAdsAllowed() {
        SoccerGoliath.Instance.PostEvent("privacy_policy_consent", ParametersBuilder.TrackGdprOptionsTargetedAdsAllowed());
    }

    public void TrackUserSawTargetedAdsPopup(bool isRevokingConsent) {
        SoccerGoliath.Instance.PostEvent("privacy_policy_consent", ParametersBuilder.TrackUserSawTargetedAdsPopup(isRevokingConsent));
    }

    public void TrackAdConsentPopupChoice(bool isRevokingConsent, bool adConsentIsGiven) {
        SoccerGoliath.Instance.PostEvent("privacy_policy_consent", ParametersBuilder.TrackAdConsentPopupChoice(isRevokingConsent, adConsentIsGiven));
    }

    //---------------------------------------------------------------- Video ads

    public void OnVideoAdsProgressiveAction() {
        // Only stores the step; no event is posted here.
        ProgressiveVideoAdsStep = SoccerVideoAds.Instance.ProgressiveVideoAdsProgress;
    }
    
    public void OnVideoAdsSuggestionClosed(string placement) {
        // Skip, purchase and watch all go through TrackVideoAds. Only a watch carries a real
        // result; the others pass "none".
        TrackVideoAds(placement, "skip", "none");
    }
    
    public void OnVideoAdsSuggestionUserPurchase(string placement) {
        TrackVideoAds(placement, "purchase", "none");
    }

    public void OnVideoAdsWatched(string placement, string result) {
        TrackVideoAds(placement, "watch", result);
    }
    
    private void TrackVideoAds(string placement, string action, string result) {
        SoccerGoliath.Instance.PostEvent("video_ads", ParametersBuilder.TrackVideoAds(placement, action, result));
    }
    
    public void OnVideoAdsPopupShown() {
        // The popup is only recorded here; no video-ad event reads this record.
        videoAdsData.OnVideoAdsPopupShown();
    }
    
    //----------------------------------------------------------------
    //Private methods
    
    private string GetUserId() {
        // Returns the user id only once player data is ready, and an empty string before that.
        return PlayerData.Instance.dataPlayerReady ?
            PlayerData.Instance.userData.id : string.Empty;
    }
    
    /// <summary>
    /// The only place lastPage is written.
    /// </summary>
    private void UpdateLastPage(string newLastPage) {
        if (lastPage.Equals(newLastPage)) {
            return;
        }
        lastPage = newLastPage;
    }
    
    public string GetEquippedSkin(bool askForStriker) {
        // Picks the customization group to check by askForStriker. The loop then returns the tag
        // of the first equipped skin item in that group, or an empty string when none is equipped.
        int groupId = 3;
        if (askForStriker) {
            groupId = 2;
        }
        List<CustomizationItemData> customizationItems = Manager<CharacterCustomizationManager>.Get().GetFilteredItems(CharacterFilterFlag.All, CharacterCustomizationModelSO.EquipmentUIGroups.skins, true, false, false, null);
        foreach (CustomizationItemData cid in customizationItems) {
            if (Manager<PlayerCustomizationDataManager>.Get().IsEquipped(groupId, cid.id, false)) {
                return cid.tag; // we need the tag, not the item id. therefore just return the item from here
            }
        }
        return string.Empty;
    }
    
    //----------------------------------------------------------------
    //Public methods - Game
    
    public void OnGameStart(GameplayManager.GameType type, GameplayManager.GameStartFlags gameStartFlags, TierData tierData) {
        // The opponent id is read from TurnManager when the game starts. lastPage becomes
        // "Ingame", so events during the match report that placement.
        matchData.OnGameStart(type, tierData, gameStartFlags, TurnManager.Instance.OpponentId);
        UpdateLastPage("Ingame");
    }
    
    public void OnMatchEnded(game_ended.type_enum endType) {
        // Special matches are discarded without posting. Other matches get an end reason, are
        // posted under a mode-specific name, and are cleared.
        if (matchData.IsSpecialMatch()) {
            matchData.Clear();
            return;
        }
        
        matchData.SetEndReason(endType);
        SoccerGoliath.Instance.PostEvent(GetMatchEventName(), ParametersBuilder.MatchEnd(matchData));
        matchData.Clear();
    }
    
    public void OnBotMatchEnded() {
        if (matchData.IsSpecialMatch()) {
            matchData.Clear();
            return;
        }
        
        // Bot matches use the BotEnd reason instead of a server end type.
        matchData.SetEndReason(MatchData.EndReason.BotEnd);
        SoccerGoliath.Instance.PostEvent(GetMatchEventName(), ParametersBuilder.MatchEnd(matchData));
        matchData.Clear();
    }
    
    public void OnMatchAborted() {
        if(matchData.IsSpecialMatch()) {
            matchData.Clear();
            return;
        }
        
        // An abort is posted like a normal end with the Aborted reason.
        matchData.SetEndReason(MatchData.EndReason.Aborted);
        SoccerGoliath.Instance.PostEvent(GetMatchEventName(), ParametersBuilder.MatchEnd(matchData));
        matchData.Clear();
        
        // After posting, an aborted cup match counts as a loss. This can post the cup end event
        // when no lives remain.
        if (cupEventData.IsPlayingMatch && GameManager.isInSpecialEventMode) {
            OnCupEventMatchFinished(false);
        }
    }
    
    private string GetMatchEventName() {
        // Example: Targets gives "client_match_shooting_race" and PenaltyKicks gives
        // "client_match_free_kicks". Any other game type posts "unknown".
        switch (matchData.GameType) {
            case GameplayManager.GameType.Targets:
                return "client_match_shooting_race";
            case GameplayManager.GameType.PenaltyKicks:
                return "client_match_free_kicks";
            default:
                return "unknown";
        }
    }
    
    //----------------------------------------------------------------
    //Public methods - Game/Targets
        
    public void OnMatchShot(bool isPlayer, PlayerShots.ShotData shotData) {
        // Shots and saves pass isPlayer to the record, so the opponent's shots are also recorded
        // there.
        matchData.OnShot(isPlayer, shotData);
    }

    public void OnMatchTargetMiss(bool isPlayer) {
        // Target misses, target hits and wall hits are counted only for the player's own shots.
        if(!isPlayer)
            return;
        
        matchData.OnTargetMiss();
    }
    
    public void OnMatchTargetHit(bool isPlayer) {
        if(!isPlayer)
            return;
        
        matchData.OnTargetHit();
    }
    
    public void OnMatchShotSaved(bool isPlayer, float strength) {
        matchData.OnShotSaved(isPlayer, strength);
    }

    public void OnMatchShotUnSaved() {
        matchData.OnShotUnsaved();
    }

    public void OnMatchWallHit(bool isPlayer) {
        if(!isPlayer)
            return;
        
        matchData.OnWallHit();
    }

    //----------------------------------------------------------------
    //Public methods - Game/PenaltyKicks
    
    public void OnKicksGoal(bool isPlayer, float strength) {
        // A goal from either side is recorded with its shot strength.
        matchData.OnKicksGoal(isPlayer, strength);
    }
    
    public void OnKicksMiss(bool isPlayer, PlayerShots.ShotData shotData) {
        matchData.OnKicksMiss(isPlayer, shotData);
    }
    
    public void OnKicksTooEarly() {
        // The timing and aim faults below carry no side flag, so the record cannot tell whose kick
        // they belong to.
        matchData.OnTooEarly();
    }
    
    public void OnKicksTooLate() {
        matchData.OnTooLate();
    }
    
    public void OnKicksSpecialMovePrepared(Soccer.Soccer.specialMoves specialMove) {
        matchData.OnKicksSpecialMove(specialMove);
    }
        
    public void OnKicksWrongDirection() {
        matchData.OnKicksWrongDirection();
    }
    
    public void OnKicksTooHigh() {
        matchData.OnKicksTooHigh();
    }
    
    public void OnKicksTooLow() {
        matchData.OnKicksTooLow();
    }
    
    //--------------==============-------------=====================
    // Public Methods - Game / Replay 
        
    public void OnMatchReplay() {
        // Marks a replay on the current match record, which is posted with the match end.
        matchData.OnReplay();
    }
    
    //--------------==============-------------=====================
    // Public Methods - Practice
    
    public void OnPracticeBegin() {
        // Practice is tracked apart from matches. lastPage becomes "Ingame_Practice" until another
        // page entry.
        practiceData.OnBegin();
        UpdateLastPage("Ingame_Practice");
    }
    
    public void OnPracticeEnd() {
        practiceData.OnEnd();
        
        // Posts the finished practice session and clears it for the next one.
        SoccerGoliath.Instance.PostEvent("match_practice", ParametersBuilder.MatchPractice(practiceData));
        practiceData.Clear();
    }

    //----------------------------------------------------------------
    #region Log
    
    [Conditional("UNITY_EDITOR")]
    [Conditional("MC_DEBUG")]
    private static void Log(string logStr) {
    }
    
    #endregion
    //----------------------------------------------------------------
}
