namespace SoccerNotification
{
    /// <summary>
    /// Tells the player a match challenge went to a friend.
    /// </summary>
    public class ChallangeSentNotifData : NotifData
    {
        public soccer.friend_info Friend { get; private set; }

        public ChallangeSentNotifData(soccer.friend_info friend, float delay, float duration)
            : base(NotificationType.FriendChallange, delay, duration)
        {
            Friend = friend;
        }

        public override string GetText()
        {
            return LocalizationManager.Instance.GetLocaleString("notification_challenge_sent");
        }
    }
}
