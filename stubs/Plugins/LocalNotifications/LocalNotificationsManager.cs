// Stand-in for the local-notifications SDK (Mit_LocalNotifications): when the app goes to the background the
// game's notifications are scheduled, when it comes back they are cancelled. Scheduling fills a list that can
// be read back; nothing reaches a device.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mit_LocalNotifications
{
    public abstract class LocalNotificationsManager : MonoBehaviour
    {
        public const string DefaultCategory = "default";
        public const int ProhibitedHoursStart = 22;
        public const int ProhibitedHoursEnd = 9;

        protected static LocalNotificationsManager instance;

        readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

        public static LocalNotificationsManager Instance
        {
            get { return instance; }
        }

        public List<ScheduledNotification> ScheduledNotifications
        {
            get { return scheduled; }
        }

        protected void Awake()
        {
            instance = this;
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                ScheduleNotifications();
            }
            else
            {
                CancelAllNotifications();
            }
        }

        void OnApplicationQuit()
        {
            ScheduleNotifications();
        }

        /// <summary>Replaces whatever is scheduled with the game's current notifications.</summary>
        public void ScheduleNotifications()
        {
            CancelAllNotifications();
            ScheduleGameNotifications();
        }

        public void CancelAllNotifications()
        {
            scheduled.Clear();
        }

        protected abstract void ScheduleGameNotifications();

        /// <summary>Schedules one notification picked at random from the list, after the given seconds.</summary>
        protected void ScheduleRandomNotification(List<notification_data> notifications, int secondsFromNow)
        {
            if (notifications == null || notifications.Count == 0)
            {
                return;
            }
            notification_data picked = notifications[UnityEngine.Random.Range(0, notifications.Count)];
            ScheduleNotif(DefaultCategory, picked.id, picked.text, secondsFromNow);
        }

        protected void ScheduleNotif(string category, string id, string text, int secondsFromNow)
        {
            if (secondsFromNow <= 0)
            {
                return;
            }
            scheduled.RemoveAll(n => n.Id == id);
            scheduled.Add(new ScheduledNotification
            {
                Category = category,
                Id = id,
                Text = text,
                SecondsFromNow = secondsFromNow,
                FireTime = DateTime.Now.AddSeconds(secondsFromNow)
            });
            Debug.Log("[LocalNotifications] " + id + " in " + secondsFromNow + "s: " + text);
        }

        /// <summary>Whether a notification that many seconds from now would land at night (22:00 to 9:00).</summary>
        protected bool IsInProhibitedTimeSpan(int secondsFromNow)
        {
            int hour = DateTime.Now.AddSeconds(secondsFromNow).Hour;
            return hour >= ProhibitedHoursStart || hour < ProhibitedHoursEnd;
        }
    }
}
