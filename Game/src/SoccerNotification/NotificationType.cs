/*
 * Kinds of notification; RemoveNotificationsOfType picks queued ones by these values.
 */
namespace SoccerNotification
{
    public enum NotificationType
    {
        Generic,
        FriendChallange
    }
}
