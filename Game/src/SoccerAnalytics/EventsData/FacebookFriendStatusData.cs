/*
 * Holds one friend-status notification analytics event: whether the screen was opened from a
 * notification, and the last of click, dismiss or expire. Each handler overwrites action, and only
 * Clear resets fromNotification.
 */
namespace SoccerAnalytics.EventsData
{
    public class FacebookFriendStatusData
    {
        public bool fromNotification;
        public string action = string.Empty;

        public void OnFacebookFriendStatusFromNotification()
        {
            fromNotification = true;
        }

        public void OnFacebookFriendStatusNotificationClick()
        {
            action = "click";
        }

        public void OnFacebookFriendStatusNotificationDismiss()
        {
            action = "dismiss";
        }

        public void OnFacebookFriendStatusNotificationExpire()
        {
            action = "expire";
        }

        public void Clear()
        {
            fromNotification = false;
            action = string.Empty;
        }
    }
}
