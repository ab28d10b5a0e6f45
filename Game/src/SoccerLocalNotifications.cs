/*
 * Schedules the game's local notifications from the current state of several game managers. The
 * base manager calls ScheduleGameNotifications, which rebuilds the localized text lists and then
 * runs each category scheduler. Each scheduler works out a delay in seconds and passes a text list
 * to ScheduleRandomNotification. Promo notifications are the exception and go through
 * ScheduleNotif. Career and promo delays can first be moved by GetNotifTimeCheckingProhibitedZone.
 * Special-event start times can be pinned to a configured clock time or custom date, with random
 * jitter added.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Mit_LocalNotifications;
using Mit_PromotionSystem.FoundationData;

public class SoccerLocalNotifications : LocalNotificationsManager
{
    /// <summary>
    /// Prefix for generic reminder ids, joined with the day number, so day 3 gives "reminder_3".
    /// </summary>
    private const string id_reminder = "reminder_";
    private const string id_free_coins = "free_coins";
    private const string id_daily_spin = "daily_spin";
    private const string id_leaderboards = "leaderboards";
    private const string id_career_infinite_matches = "career_infinite_matches";
    private const string id_career_full_matches = "career_full_matches";
    private const string id_timed_bags_ready = "timed_bags_ready";
	private const string id_test = "test_";
	private const string id_promo = "promo";
	/// <summary>
	/// These three segments go between id_promo and the text tag when AnalyzeMcPromoNotifications
	/// builds a promo id.
	/// </summary>
	private const string id_promo_before_begin = "_before_begin_";
	private const string id_promo_begin = "_begin_";
	private const string id_promo_end = "_end_";

    private const string id_se_start = "cup_event_start";
    private const string id_se_end = "cup_event_end";
	
    /// <summary>
    /// Days from scheduling at which generic reminders fire. Index i pairs with
    /// genericLocalNotifications[i], so both lists must keep the same length.
    /// </summary>
    List<int> genericNotificationsScheduledDays = new List<int>();
    
    List<notification_data> genericLocalNotifications = new List<notification_data>();
    
    /// <summary>
    /// Each category list stays empty until SetupNotificationStrings replaces it with localized
    /// entries.
    /// </summary>
    List<notification_data> freeCash_LocalNotifications = new List<notification_data>();

    List<notification_data> dailyBonus_LocalNotifications = new List<notification_data>();

    List<notification_data> competition_LocalNotifications = new List<notification_data>();

    List<notification_data> promo_LocalNotifications = new List<notification_data>();

    List<notification_data> career_FullLifes_LocalNotifications = new List<notification_data>();
    List<notification_data> career_InfiniteMatches_LocalNotifications = new List<notification_data>();

    List<notification_data> timedBagsReady_LocalNotifications = new List<notification_data>();

    List<notification_data> testNotifications = new List<notification_data>();

    // Up to 60 minutes in seconds
    private static int NotificationTimeOffset = 3600;

    void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Runs on every scheduling pass, so texts come from the locale active at that moment. The test
    /// entries are fixed English strings and are not localized.
    /// </summary>
    private void SetupNotificationStrings()
    {
        genericNotificationsScheduledDays = new List<int>()
        {
            1,
            3,
            7
        };

        genericLocalNotifications = new List<notification_data>()
        {
			new notification_data(id_reminder+"1", LocalizationManager.Instance.GetLocaleString("notif_generic_1")),
			new notification_data(id_reminder+"3", LocalizationManager.Instance.GetLocaleString("notif_generic_2")),
			new notification_data(id_reminder+"7", LocalizationManager.Instance.GetLocaleString("notif_generic_3"))
        };
        
        freeCash_LocalNotifications = new List<notification_data>()
        {
            new notification_data(id_free_coins, LocalizationManager.Instance.GetLocaleString("notif_freecoins_1"))
        };
        
        dailyBonus_LocalNotifications = new List<notification_data>()
        {
            new notification_data(id_daily_spin, LocalizationManager.Instance.GetLocaleString("notif_dailybonus_1"))
        };

        career_FullLifes_LocalNotifications = new List<notification_data>()
        {
            new notification_data(id_career_full_matches, LocalizationManager.Instance.GetLocaleString("career_full_lifes_notification_text")),
        };

        career_InfiniteMatches_LocalNotifications = new List<notification_data>()
        {
            new notification_data(id_career_infinite_matches, LocalizationManager.Instance.GetLocaleString("career_infinite_matches_notification_text")),
        };

        competition_LocalNotifications = new List<notification_data>()
        {
			new notification_data(id_leaderboards, LocalizationManager.Instance.GetLocaleString("notif_competition_1"))
        };
        
        promo_LocalNotifications = new List<notification_data>()
        {
			new notification_data(id_promo, LocalizationManager.Instance.GetLocaleString("notif_promo_1"))
        };

        timedBagsReady_LocalNotifications = new List<notification_data>()
        {
            new notification_data(id_timed_bags_ready, LocalizationManager.Instance.GetLocaleString("notif_bag_ready_1"))
        };

        testNotifications = new List<notification_data>()
        {
            new notification_data("test_1", "Test notification 1"),
            new notification_data("test_2", "Test notification 2"),
            new notification_data("test_3", "Test notification 3"),
            new notification_data("test_4", "Test notification 4")
        };
    }
    
    /// <summary>
    /// Texts must be built first because every scheduler below reads these lists. Free cash and
    /// daily bonus run only when a GameManager exists; the other schedulers check their own
    /// managers.
    /// </summary>
    protected override void ScheduleGameNotifications()
    {
		SetupNotificationStrings();

        ScheduleGenericNotifications();
        
        if (GameManager.Instance != null)
        {
            ScheduleFreeCashNotification();
            
            ScheduleDailyBonusNotification();
        }

		ScheduleMcPromoNotifications();
        
        ScheduleCareerNotifications();

        ScheduleTimedBagsNotification();

        ScheduleSpecialEventNotification();
    }
	
    private void ScheduleGenericNotifications()
    {
        // Days 1, 3 and 7 become 86400, 259200 and 604800 seconds. Each reminder goes in its own
        // one-item list, so exactly that text is used.
        for( int i = 0; i < genericNotificationsScheduledDays.Count; ++i)
        {
            List<notification_data> l = new List<notification_data>();
            l.Add(genericLocalNotifications[i]);

            ScheduleRandomNotification(l, genericNotificationsScheduledDays[i] * 24 * 3600);
        }
    }

    private void ScheduleTestNotification()
    {
    }

    private void ScheduleFreeCashNotification()
    {
        if(GameManager.Instance != null)
        {
            // Skipped when the bonus can already be claimed. Otherwise the remaining time,
            // truncated to whole seconds, is the delay.
            if(!GameManager.Instance.IsFreeCoinsBonusReady(false))
            {
				ScheduleRandomNotification(freeCash_LocalNotifications, (int)GameManager.Instance.TimeToNextFreeCoinsBonus());
            }
        }
    }
    
    private void ScheduleDailyBonusNotification()
    {
        if(GameManager.Instance != null)
        {
            // A time of zero or less means the spin is available now, so nothing is scheduled.
            if(GameManager.Instance.TimeToNextFreeSpin() > 0)
            {
				ScheduleRandomNotification(dailyBonus_LocalNotifications, (int)GameManager.Instance.TimeToNextFreeSpin());
            }
        }
    }
    
    private void ScheduleTimedBagsNotification()
    {
        // Only a bag that is currently opening produces a notification, timed for when the opening
        // finishes.
        if (Manager<TimedBagManager>.Get() != null && Manager<TimedBagManager>.Get().IsThereBagOpening())
        {
            ScheduleRandomNotification(timedBagsReady_LocalNotifications, (int) Manager<TimedBagManager>.Get().TimeToOpeningBags());
        }
    }
	
    private void ScheduleCompetionNotification()
    {
        if(GameManager.Instance != null)
        {
            // Both a pending competition time and participation in the current competition are
            // required.
            if(GameManager.Instance.TimeToNextCompetitionNotification() > 0
            && GameManager.Instance.PlayedInCurrentCompetition)
            {
                // The integer Random.Range excludes its upper bound, so this adds 0 to 3599
                // seconds.
                int randomOffset = UnityEngine.Random.Range(0, NotificationTimeOffset);
                
				ScheduleRandomNotification(competition_LocalNotifications, (int)GameManager.Instance.TimeToNextCompetitionNotification() + randomOffset);
            }
        }
    }

    private void ScheduleCareerNotifications()
    {
        // While infinite matches run, the player is warned before they expire, unless they are
        // endless. Otherwise a notification fires when lives are full again.
        if (CareerManager.Instance != null)
        {
            if (CareerManager.Instance.IsInfiniteMatchesActive())
            {
                if (!CareerManager.Instance.IsEndlessInfiniteMatchesActive())
                {
                    int infiniteMatchesNotificationTime = (int)CareerManager.Instance.CareerInfiniteMatchesElapsedTime();
                    // Lead time before expiry. Above one hour, notify an hour early (7200 becomes
                    // 3600). From 301 to 3600, notify at 80 percent (1000 becomes 800). At 300 or
                    // less the value is set to -1 and dropped.
                    if (infiniteMatchesNotificationTime > 0)
                    {
                        if (infiniteMatchesNotificationTime > 3600)
                        {
                            infiniteMatchesNotificationTime -= 3600;
                        }
                        else if (infiniteMatchesNotificationTime > 300)
                        {
                            infiniteMatchesNotificationTime = (int)(infiniteMatchesNotificationTime * 0.80f);
                        }
                        else
                        {
                            infiniteMatchesNotificationTime = -1;
                        }
                    }
                    // A value of -1 or 0 stays non-positive here and is skipped below.
                    infiniteMatchesNotificationTime = GetNotifTimeCheckingProhibitedZone(infiniteMatchesNotificationTime, 0);
                    if (infiniteMatchesNotificationTime > 0)
                    {
                        ScheduleRandomNotification(career_InfiniteMatches_LocalNotifications, infiniteMatchesNotificationTime);
                    }
                }
            }
            else
            {
                float timeTofullLifes = CareerManager.Instance.TimeToFullLifes();
                if (timeTofullLifes > 0f)
                {
                    ScheduleRandomNotification(career_FullLifes_LocalNotifications, (int)timeTofullLifes);
                }
            }
        }
    }

    private void ScheduleSpecialEventNotification()
    {
        // Without the special-events manager, no event notification is attempted.
        if(Manager<SpecialEventsManager>.Get() == null) return;

        ActiveEventState aesActive = Manager<SpecialEventsManager>.Get().GetActiveEvent(true);
        ActiveEventState aesNext = Manager<SpecialEventsManager>.Get().GetNextEvent();

        // An active event that has not started yet gets a start notification; one already running
        // gets its end notifications. The next event is checked separately, so one pass can
        // schedule both.
        if(aesActive != null)
        {
            if(aesActive.IsNotificable() && aesActive.thisEvent != null 
            && !string.IsNullOrEmpty(aesActive.thisEvent.startPushTextId) && aesActive.secsToStart > 0f)
            {
                HandleEventStartNotification(aesActive);
            }
            else if(aesActive.IsInOngoingState(false) && aesActive.thisEvent != null)
            {
                HandleEventEndNotification(aesActive);
            }
        }
        if(aesNext != null && aesNext.IsNotificable() && aesNext.thisEvent != null 
        && !string.IsNullOrEmpty(aesNext.thisEvent.startPushTextId) && aesNext.secsToStart > 0f)
        {
            HandleEventStartNotification(aesNext);
        }
    }
    
    private void HandleEventStartNotification(ActiveEventState aes)
    {
        string text;
        // The existence check prevents scheduling an empty text. The string is then fetched again
        // for the notification itself.
        if(!LocalizationManager.Instance.TryGetLocaleString(aes.thisEvent.startPushTextId, out text) 
        || string.IsNullOrEmpty(text)) 
        {
            return;
        }
        
        List<notification_data> lNotif = new List<notification_data>()
        {
            new notification_data(id_se_start, LocalizationManager.Instance.GetLocaleString(aes.thisEvent.startPushTextId))
        };

        // dtNow begins as the event's start time, not the current time.
        DateTime dtNow = DateTime.Now.AddSeconds(aes.secsToStart);        
        DateTime dtValue = dtNow;

        string sTime = aes.thisEvent.startNotifTime;
        // An "H:M" startNotifTime pins the notification to that clock time. For example, an event
        // starting at 14:30 with "9:00" notifies at 09:00 the next day; one starting at 07:00
        // notifies at 09:00 the same day.
        if(!string.IsNullOrEmpty(sTime) && sTime.Contains(":"))
        {
            string[] aTime = sTime.Split(':');
            int iHours = 9;
            int iMins = 0;

            if(aTime.Length > 1 
            && int.TryParse(aTime[0], out iHours)
            & int.TryParse(aTime[1], out iMins))
            {
                // A custom date supplies only the day here; the hour and minute come from
                // startNotifTime.
                if(aes.thisEvent.startNotifCustomDate != null && aes.thisEvent.startNotifCustomDate != null)
                {
                    dtNow = (DateTime)aes.thisEvent.startNotifCustomDate;
                }
                else
                {
                    TimeSpan now = new TimeSpan(dtNow.Hour, dtNow.Minute, 0);
                    TimeSpan setTime = new TimeSpan(iHours, iMins, 0);
                    if(now > setTime) 
                    { 
                        dtNow = dtNow.AddDays(1);
                    }
                }

                dtValue = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, iHours, iMins, 0);
            }
        }
        else if(aes.thisEvent.startNotifCustomDate != null && aes.thisEvent.startNotifCustomDate != null)
        {
            dtValue = (DateTime)aes.thisEvent.startNotifCustomDate;
        }

        // Random jitter of up to startNotifMaxDelaySec seconds spreads out delivery.
        dtValue = dtValue.AddSeconds(UnityEngine.Random.Range(0, aes.thisEvent.startNotifMaxDelaySec));

        // Times already past are dropped. The remaining seconds are rounded up, so a fraction of a
        // second never becomes zero.
        TimeSpan tsNotifyRemainingTime = dtValue - DateTime.Now;
        if(tsNotifyRemainingTime.TotalSeconds > 0)
        {
            ScheduleRandomNotification(lNotif, Convert.ToInt32(Math.Ceiling(tsNotifyRemainingTime.TotalSeconds)));
        }
    }

    private void HandleEventEndNotification(ActiveEventState aes)
    {
        int secs;

        // Before-end warnings go only to unfinished or endless events. The after-end notification
        // below does not depend on this check.
        if(!aes.IsCompleted() || aes.thisEvent.isEndless)
        {
            if(!string.IsNullOrEmpty(aes.thisEvent.endPushTextId))
            {
                // For example, 10800 seconds to session end with beforeEndNotifHours 1 gives 7200,
                // minus a random offset drawn from 0 to beforeEndMaxPrevSecs + 1.
                secs = Mathf.CeilToInt(aes.secsToEndSession - (aes.thisEvent.beforeEndNotifHours*3600) - UnityEngine.Random.Range(0, aes.thisEvent.beforeEndMaxPrevSecs + 1));
                if(secs > 0)
                {
                    List<notification_data> lNotif = new List<notification_data>()
                    {
                        new notification_data(id_se_end, LocalizationManager.Instance.GetLocaleString(aes.thisEvent.endPushTextId))
                    };
                    
                    ScheduleRandomNotification(lNotif, secs);
                }
            }
        }
        if(!string.IsNullOrEmpty(aes.thisEvent.afterEndPushTextId))
        {
            // Session end plus afterEndNotifHours hours plus a random delay. Both end
            // notifications share the id id_se_end.
            secs = Mathf.CeilToInt(aes.secsToEndSession + (aes.thisEvent.afterEndNotifHours*3600) + UnityEngine.Random.Range(0, aes.thisEvent.afterEndDelaySecs + 1));
            if(secs > 0)
            {
                List<notification_data> lNotif = new List<notification_data>()
                {
                    new notification_data(id_se_end, LocalizationManager.Instance.GetLocaleString(aes.thisEvent.afterEndPushTextId))
                };
                
                ScheduleRandomNotification(lNotif, secs);
            }
        }
    }
		
	public int GetPromoPackNotifTime()
	{
        return -1;
	}

    /// <summary>
    /// If the delay lands in the prohibited span and is more than 30 minutes away, the target time
    /// is moved to 1–29 minutes before 22:00 on the evening at or before it. The new delay is
    /// measured from now plus addHoursToNow. Negative results become -1.
    /// </summary>
    public int GetNotifTimeCheckingProhibitedZone(int notifSecs, int addHoursToNow = 0)
    {
        if (IsInProhibitedTimeSpan(notifSecs) 
            && (notifSecs/60) > 30) // if is less than 30 min just show it in the prohibited time span
        {
            DateTime nowPlusHours = DateTime.Now;
            nowPlusHours = nowPlusHours.AddHours(addHoursToNow);

            // For example, a target of 23:40 gives hours 1: clearing the minutes makes 23:00, one
            // hour back is 22:00, then 1–29 random minutes are subtracted. A target of 03:15 gives
            // hours 5, which lands at 22:00 the previous day.
            DateTime notifTime = DateTime.Now.AddSeconds(notifSecs);
            int hours = 0;
            if (notifTime.Hour >= 22)
            {
                hours = notifTime.Hour - 22; // 23 - 22 = 1
            }
            else if (notifTime.Hour == 0)
            {
                hours = 2;
            }
            else
            {
                hours = notifTime.Hour + 2;
            }

            DateTime newNotifTime = notifTime.AddMinutes(-notifTime.Minute);
            newNotifTime = newNotifTime.AddHours(-hours);
            newNotifTime = newNotifTime.AddMinutes(-(UnityEngine.Random.Range(1, 30)));

            TimeSpan secstnLeft = newNotifTime - nowPlusHours;

            // Truncated toward zero. A moved time that is already past becomes negative and is
            // caught below.
            notifSecs = (int)secstnLeft.TotalSeconds;
        }

        // Any negative delay collapses to -1; zero is returned unchanged.
        if (notifSecs < 0)
        {
            notifSecs = -1;
        }
        return notifSecs;
    }
	
    private void  SchedulePromoPackNotification()
	{
	}
    
	public string GetPromoPackNotifText()
	{
		return string.Empty;
	}
	
    ///schedule a notification based on the promo/offers notification analysis list
    private void AnalyzeMcPromoNotifications(List<PromoNotification> promoLocalNotificationList)
    {
        bool firstNotif = true;

        for (int i = 0, count = promoLocalNotificationList.Count; i < count; i++)
        {
            PromoNotification localNotif = promoLocalNotificationList[i];
            int secsToShowNotif = localNotif.SecondsDelay;
            
            // Only positive delays are checked against the prohibited zone. The check can turn a
            // delay into -1, which then drops it below.
            if (secsToShowNotif > 0 && firstNotif)
            {
                secsToShowNotif = GetNotifTimeCheckingProhibitedZone(secsToShowNotif);
            }
            
            if (secsToShowNotif > 0)
            {
                string locStr = LocalizationManager.Instance.GetLocaleString(localNotif.TextTag);
                string id = id_promo;
                // The id is "promo", then a type segment, then the text tag. An unlisted type adds
                // no segment.
                switch (localNotif.Type)
                {
                    case PromoNotification.NotificationType.BEFORE_BEGINNING:
                        id += id_promo_before_begin;
                        break;
                    case PromoNotification.NotificationType.BEGIN:
                        id += id_promo_begin;
                        break;
                    case PromoNotification.NotificationType.END:
                        id += id_promo_end;
                        break;
                    default:
                        break;
                }

                id += localNotif.TextTag;

                // Unlike the other categories, promos go through ScheduleNotif with a fixed
                // "special_offers" first argument and the computed id.
                ScheduleNotif("special_offers", id, locStr, (int)secsToShowNotif);
            }
        }
    }

    /// <summary>
    /// Public, so it can also run outside ScheduleGameNotifications. SoccerPromotions.Instance must
    /// be set, because it is used without a null check.
    /// </summary>
    public void ScheduleMcPromoNotifications()
    {
        //Main event just begins
        AnalyzeMcPromoNotifications(SoccerPromotions.Instance.GetNotifications(PromoNotification.NotificationType.BEGIN));
        //Main event about to begin
        AnalyzeMcPromoNotifications(SoccerPromotions.Instance.GetNotifications(PromoNotification.NotificationType.BEFORE_BEGINNING));
        //Main event just ended
        AnalyzeMcPromoNotifications(SoccerPromotions.Instance.GetNotifications(PromoNotification.NotificationType.END));
    }

    /// <summary>
    /// The Conditional attributes remove every call unless UNITY_EDITOR or MIT_DEBUG is defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("MIT_DEBUG")]
    private static void Log(string logStr)
    {
    }
}
