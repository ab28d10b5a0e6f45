namespace SoccerAnalytics.EventsData
{
    public class FacebookDetailsData
    {
        public int friendsCount = -1;
        public int invitableCount = -1;

        /// <summary>
        /// True once both the friend count and the invitable count have arrived.
        /// </summary>
        public bool CanSend
        {
            get { return friendsCount >= 0 && invitableCount >= 0; }
        }

        public void OnFacebookFriendsUpdate(int count)
        {
            friendsCount = count;
        }

        public void OnFacebookInvitableUpdate(int count)
        {
            invitableCount = count;
        }

        public void Clear()
        {
            friendsCount = -1;
            invitableCount = -1;
        }
    }
}
