/*
 * Holds one Facebook challenge analytics event. OnChallengeClick sets the placement, and a send or
 * a receive sets the direction, mode and tier; only a receive also sets the offgame, postponed and
 * action fields.
 */
namespace SoccerAnalytics.EventsData
{
    public class FacebookChallengeData
    {
        public string placement = string.Empty;
        public string direction = string.Empty;
        public bool isFreeKicks;
        /// <summary>
        /// Stays -1 until a challenge is sent or received.
        /// </summary>
        public int tier = -1;
        public bool isOffgame;
        public bool isPostponed;
        public string action = string.Empty;

        public void OnChallengeClick(string newPlacement)
        {
            placement = newPlacement;
        }

        public void OnChallengeSend(bool freeKicks, int tierId)
        {
            // A send leaves isOffgame, isPostponed and action as any earlier receive set them.
            direction = "sent";
            isFreeKicks = freeKicks;
            tier = tierId;
        }

        public void OnChallengeReceived(bool freeKicks, int tierId, bool offgame, bool postponed, string receivedAction)
        {
            direction = "received";
            isFreeKicks = freeKicks;
            tier = tierId;
            isOffgame = offgame;
            isPostponed = postponed;
            action = receivedAction;
        }

        public void Clear()
        {
            placement = string.Empty;
            direction = string.Empty;
            isFreeKicks = false;
            tier = -1;
            isOffgame = false;
            isPostponed = false;
            action = string.Empty;
        }
    }
}
