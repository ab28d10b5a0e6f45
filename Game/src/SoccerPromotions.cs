/*
 * Runs timed promotions from named events. TriggerPromotionEvent starts every idle, unbought
 * promotion whose triggerEvent matches, stamps its UTC start and end and opens its panel. Update
 * ends those past their end, and a successful purchase of the product ends one and marks it
 * bought. Events are queued while the session initialises or any update lock is held, and replay
 * in order once both clear. A configuration restart is only requested here; it runs on the next
 * unlocked Update.
 */
using System;
using System.Collections.Generic;
using Mit_PromotionSystem.FoundationData;
using UnityEngine;

/// <summary>
/// The game's promotions: each one starts when its trigger event fires, runs for its duration,
/// shows a badge while it runs and ends early when its product is bought. Events that fire while
/// the session is still initialising, or while updates are locked (during a match), wait and run
/// afterwards.
/// </summary>
public class SoccerPromotions : MonoBehaviour
{
    public class Promotion
    {
        public string id;
        public string triggerEvent;
        public string productId;
        public string panelName;
        public float durationSecs;
        public float badgeDurationSecs;
        public DateTime startTime;
        public DateTime endTime;
        public string beforeBeginningTextTag;
        public string beginTextTag;
        public string endTextTag;
        public int beforeBeginningSecs;
        public bool isActive;
        /// <summary>
        /// Once set, this keeps the promotion from starting again on its event until
        /// RestartPromotions clears it.
        /// </summary>
        public bool isPurchased;
    }

    public static SoccerPromotions Instance { get; private set; }

    private readonly List<Promotion> promotions = new List<Promotion>();
    /// <summary>
    /// Holds the event names delayed by deferral or an update lock, in arrival order.
    /// </summary>
    private readonly List<string> deferredEvents = new List<string>();
    /// <summary>
    /// Records every event that actually ran, duplicates included; it is emptied on restart.
    /// </summary>
    private readonly List<string> triggeredEvents = new List<string>();
    private readonly List<UIPromoBadgeController> badgeControllers = new List<UIPromoBadgeController>();
    private List<soccer.ab_test_info> abTests = new List<soccer.ab_test_info>();
    private PromoExtraData promoExtraData = new PromoExtraData();

    private bool deferEvents;
    /// <summary>
    /// This is a counter, so nested LockUpdates calls need as many UnlockUpdates calls before
    /// events flow again.
    /// </summary>
    private int updateLocks;
    private bool restartRequested;
    private bool isInShop;

    public PromoExtraData PromoExtraData
    {
        get { return promoExtraData; }
    }

    public IList<string> TriggeredEvents
    {
        get { return triggeredEvents.AsReadOnly(); }
    }

    public bool IsInShop
    {
        get { return isInShop; }
    }

    public bool UpdatesLocked
    {
        get { return updateLocks > 0; }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Update()
    {
        // While locked, neither a requested restart nor the expiry check runs; both catch up on
        // the first unlocked frame.
        if (UpdatesLocked)
        {
            return;
        }
        if (restartRequested)
        {
            restartRequested = false;
            RestartPromotions();
        }
        DateTime now = DateTime.UtcNow;
        for (int i = 0; i < promotions.Count; i++)
        {
            Promotion promotion = promotions[i];
            if (promotion.isActive && now >= promotion.endTime)
            {
                EndPromotion(promotion);
            }
        }
    }

    #region Configuration

    public void AddPromotion(Promotion promotion)
    {
        // A promotion with an existing id replaces the old one and moves to the end of the list,
        // which sets its place in GetAllActivePromoIds.
        promotions.RemoveAll(p => p.id == promotion.id);
        promotions.Add(promotion);
    }

    public Promotion GetPromotion(string promoId)
    {
        // Returns the first promotion with that id, or null.
        return promotions.Find(p => p.id == promoId);
    }

    /// <summary>
    /// A new configuration ends the running promotions, so that they start again from the new
    /// definitions when their events next fire.
    /// </summary>
    public void OnConfigDataParsed(bool newDownload)
    {
        // Only a freshly downloaded configuration restarts promotions; parsing without a new
        // download leaves running ones alone.
        if (newDownload)
        {
            RequestPromoSystemRestart();
        }
    }

    public void RequestPromoSystemRestart()
    {
        restartRequested = true;
    }

    private void RestartPromotions()
    {
        // A restart closes all panels, resets both flags and forgets triggered events, but keeps
        // the deferred events, so those still replay later.
        UnloadAllPromoPanel();
        for (int i = 0; i < promotions.Count; i++)
        {
            promotions[i].isActive = false;
            promotions[i].isPurchased = false;
        }
        triggeredEvents.Clear();
    }

    #endregion

    #region Session

    public void DeferPromotionEventsToInitializationEnd()
    {
        deferEvents = true;
    }

    public void OnSessionStateReceived(bool firstTimeLogin)
    {
        deferEvents = false;
        FlushDeferredEvents();
    }

    public void OnAbTestData(IEnumerable<soccer.ab_test_info> userAbTests)
    {
        // The sequence is copied so later changes by the caller do not alter it; null gives no
        // tests.
        abTests = userAbTests != null ? new List<soccer.ab_test_info>(userAbTests) : new List<soccer.ab_test_info>();
    }

    /// <summary>
    /// Fires one event for each A/B test the user is in, named after the test and its group.
    /// </summary>
    public void TriggerAbTestEvents()
    {
        for (int i = 0; i < abTests.Count; i++)
        {
            if (abTests[i] != null && !string.IsNullOrEmpty(abTests[i].name))
            {
                // For example, test "shop" in group "B" fires "ABTEST_shop_B"; entries that are
                // null or have no name are skipped.
                TriggerPromotionEvent("ABTEST_" + abTests[i].name + "_" + abTests[i].group);
            }
        }
    }

    #endregion

    #region Events

    public void LockUpdates()
    {
        updateLocks++;
    }

    public void UnlockUpdates()
    {
        // The count never drops below zero, so an extra unlock is harmless, and every call that
        // leaves it at zero replays deferred events.
        if (updateLocks > 0)
        {
            updateLocks--;
        }
        if (updateLocks == 0)
        {
            FlushDeferredEvents();
        }
    }

    public void TriggerPromotionEvent(string eventName)
    {
        if (deferEvents || UpdatesLocked)
        {
            deferredEvents.Add(eventName);
            return;
        }
        triggeredEvents.Add(eventName);
        Debug.Log("Promotion event " + eventName);
        DateTime now = DateTime.UtcNow;
        for (int i = 0; i < promotions.Count; i++)
        {
            Promotion promotion = promotions[i];
            // An active promotion is not restarted, so a repeated event does not extend it, and a
            // bought one waits for a restart.
            if (!promotion.isActive && !promotion.isPurchased && promotion.triggerEvent == eventName)
            {
                StartPromotion(promotion, now);
            }
        }
    }

    private void FlushDeferredEvents()
    {
        if (deferEvents || UpdatesLocked)
        {
            return;
        }
        // The list is copied and cleared before the replay, so any event deferred again during the
        // loop lands in the fresh list, not the one being walked.
        List<string> pending = new List<string>(deferredEvents);
        deferredEvents.Clear();
        for (int i = 0; i < pending.Count; i++)
        {
            TriggerPromotionEvent(pending[i]);
        }
    }

    private void StartPromotion(Promotion promotion, DateTime now)
    {
        promotion.isActive = true;
        promotion.startTime = now;
        // A durationSecs of 0 or less makes the promotion end on the next unlocked Update.
        promotion.endTime = now.AddSeconds(promotion.durationSecs);
        if (!string.IsNullOrEmpty(promotion.panelName) && PromoManager.Instance != null)
        {
            PromoManager.Instance.ShowPromoPanel(promotion.panelName);
        }
    }

    private void EndPromotion(Promotion promotion)
    {
        promotion.isActive = false;
        if (!string.IsNullOrEmpty(promotion.panelName) && PromoManager.Instance != null)
        {
            PromoManager.Instance.RemovePromoPanel(promotion.panelName);
        }
    }

    #endregion

    #region Shop and purchases

    public void OnEnteringShop()
    {
        isInShop = true;
    }

    public void OnExitingShop()
    {
        isInShop = false;
    }

    public void OnLeavingShop()
    {
        isInShop = false;
        // Unlike OnExitingShop, this also fires EXIT_SHOP, which can start promotions keyed to it.
        TriggerPromotionEvent("EXIT_SHOP");
    }

    public void OnPurchaseFinished(string productId, bool success)
    {
        if (!success)
        {
            return;
        }
        for (int i = 0; i < promotions.Count; i++)
        {
            Promotion promotion = promotions[i];
            // Only active promotions for that product are ended and marked bought; a failed
            // purchase changes nothing.
            if (promotion.isActive && promotion.productId == productId)
            {
                promotion.isPurchased = true;
                EndPromotion(promotion);
            }
        }
    }

    #endregion

    #region Queries

    /// <summary>
    /// Ids come back in list order, and SoccerPom takes the first configured match from this order.
    /// </summary>
    public List<string> GetAllActivePromoIds()
    {
        List<string> ids = new List<string>();
        for (int i = 0; i < promotions.Count; i++)
        {
            if (promotions[i].isActive)
            {
                ids.Add(promotions[i].id);
            }
        }
        return ids;
    }

    /// <summary>
    /// Seconds the badge of a running promotion still shows; 0 when it is not running.
    /// </summary>
    public float GetBadgeRemainingTimeForPromo(string promoId)
    {
        Promotion promotion = GetPromotion(promoId);
        if (promotion == null || !promotion.isActive)
        {
            return 0f;
        }
        // For example, a promotion started 100 s ago with duration 3600 and badge 600 has 500 s of
        // badge left. A badge of 7200 is capped at the end, giving 3500 s, and a badge of 0 uses
        // the end directly.
        DateTime badgeEnd = promotion.badgeDurationSecs > 0f ? promotion.startTime.AddSeconds(promotion.badgeDurationSecs) : promotion.endTime;
        if (badgeEnd > promotion.endTime)
        {
            badgeEnd = promotion.endTime;
        }
        // Once the badge time has passed, the result stays at 0 instead of going negative.
        return Mathf.Max(0f, (float)(badgeEnd - DateTime.UtcNow).TotalSeconds);
    }

    /// <summary>
    /// The local notifications of one kind for the running and coming promotions, with the seconds
    /// from now at which each should show.
    /// </summary>
    public List<PromoNotification> GetNotifications(PromoNotification.NotificationType type)
    {
        List<PromoNotification> notifications = new List<PromoNotification>();
        DateTime now = DateTime.UtcNow;
        for (int i = 0; i < promotions.Count; i++)
        {
            Promotion promotion = promotions[i];
            // Promotions that are not running, or are already bought, give no notifications.
            if (!promotion.isActive || promotion.isPurchased)
            {
                continue;
            }
            switch (type)
            {
                case PromoNotification.NotificationType.BEFORE_BEGINNING:
                    AddNotification(notifications, type, promotion.beforeBeginningTextTag, (promotion.startTime - now).TotalSeconds - promotion.beforeBeginningSecs);
                    break;
                case PromoNotification.NotificationType.BEGIN:
                    AddNotification(notifications, type, promotion.beginTextTag, (promotion.startTime - now).TotalSeconds);
                    break;
                case PromoNotification.NotificationType.END:
                    // For example, a promotion ending in 90.7 s gives an END notification at 90 s.
                    AddNotification(notifications, type, promotion.endTextTag, (promotion.endTime - now).TotalSeconds);
                    break;
            }
        }
        return notifications;
    }

    private static void AddNotification(List<PromoNotification> notifications, PromoNotification.NotificationType type, string textTag, double secondsDelay)
    {
        // An empty tag, or a delay at or below zero, adds nothing; other delays are truncated to
        // whole seconds.
        if (string.IsNullOrEmpty(textTag) || secondsDelay <= 0)
        {
            return;
        }
        notifications.Add(new PromoNotification(type, textTag, (int)secondsDelay));
    }

    #endregion

    #region Panels and badges

    public void RegisterPromoBadgeController(UIPromoBadgeController controller)
    {
        // Null and repeated registrations are ignored.
        if (controller != null && !badgeControllers.Contains(controller))
        {
            badgeControllers.Add(controller);
        }
    }

    public void ShowPromoPanel(string panelName)
    {
        // With no PromoManager present, showing and unloading panels do nothing.
        if (PromoManager.Instance != null)
        {
            PromoManager.Instance.ShowPromoPanel(panelName);
        }
    }

    public void UnloadAllPromoPanel()
    {
        if (PromoManager.Instance != null)
        {
            PromoManager.Instance.RemoveAllPromoPanels();
        }
    }

    #endregion
}
