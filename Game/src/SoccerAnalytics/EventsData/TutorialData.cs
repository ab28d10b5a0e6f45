/*
 * Accumulates tutorial analytics until Clear: a paid-open flag, a count of wrong shots, and a
 * result string set by whichever of the four match callbacks ran last. ParametersBuilder.Tutorial
 * reads all of them.
 */
namespace SoccerAnalytics.EventsData
{
    public class TutorialData
    {
        /// <summary>
        /// Public so callers can set it directly; it is sent under the "state" key.
        /// </summary>
        public string State = string.Empty;
        public string result = string.Empty;
        public bool userPaidToOpen;
        public int wrongShots;

        public void OnUserPayToOpen()
        {
            userPaidToOpen = true;
        }

        public void OnWrongShot()
        {
            wrongShots++;
        }

        public void OnMatchWin()
        {
            result = "win";
        }

        public void OnMatchLost()
        {
            result = "lost";
        }

        public void OnMatchDisconnected()
        {
            result = "disconnected";
        }

        public void OnMatchQuit()
        {
            result = "quit";
        }

        public void Clear()
        {
            State = string.Empty;
            result = string.Empty;
            userPaidToOpen = false;
            wrongShots = 0;
        }
    }
}
