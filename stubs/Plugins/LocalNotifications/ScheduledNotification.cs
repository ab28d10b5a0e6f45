// Stand-in for the local-notifications SDK (Mit_LocalNotifications): a notification as scheduled on the device.
using System;

namespace Mit_LocalNotifications
{
    public class ScheduledNotification
    {
        public string Category;
        public string Id;
        public string Text;
        public int SecondsFromNow;
        public DateTime FireTime;
    }
}
