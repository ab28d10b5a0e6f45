/*
 * Wraps one friend's match request as a notification. Its text comes from the localisation table,
 * and both answers hand that same request to PlayWithFriendsManager.
 */
namespace SoccerNotification
{
    /// <summary>
    /// Tells the player a friend's match challenge arrived; accepting plays it, declining drops it.
    /// </summary>
    public class ChallengeReceivedNotifData : NotifData
    {
        public soccer.match_request Request { get; private set; }

        /// <summary>
        /// FriendChallange, the type passed to the base, is what RemoveNotificationsOfType matches
        /// when it clears challenges.
        /// </summary>
        public ChallengeReceivedNotifData(soccer.match_request request, float delay, float duration)
            : base(NotificationType.FriendChallange, delay, duration)
        {
            Request = request;
        }

        public override string GetText()
        {
            return LocalizationManager.Instance.GetLocaleString("notification_challenge_received");
        }

        public override void Accept()
        {
            PlayWithFriendsManager.Instance.AcceptChallenge(Request);
        }

        public override void Decline()
        {
            PlayWithFriendsManager.Instance.DeclineChallenge(Request);
        }
    }
}
