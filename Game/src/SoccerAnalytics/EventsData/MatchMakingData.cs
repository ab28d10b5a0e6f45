/*
 * Times one matchmaking attempt in real seconds and records how it ended, for
 * ParametersBuilder.MatchMaking. OnMatchMakingStart or OnMatchMakingRematch stamps the start,
 * OnMatchMakingEnd computes the duration, and Clear resets everything between attempts.
 */
namespace SoccerAnalytics.EventsData
{
    public class MatchMakingData
    {
        public bool isFreeKicks;
        public int tierId = -1;
        public string placement = string.Empty;
        public string result = string.Empty;
        public string matchId = string.Empty;
        public bool isRematch;
        public bool isBotMatch;
        public float startTime;
        public float duration;

        public void Clear()
        {
            isFreeKicks = false;
            tierId = -1;
            placement = string.Empty;
            result = string.Empty;
            matchId = string.Empty;
            isRematch = false;
            isBotMatch = false;
            startTime = 0f;
            duration = 0f;
        }

        public void OnMatchMakingStart(bool freeKicks, int tier, string lastPage)
        {
            isFreeKicks = freeKicks;
            tierId = tier;
            placement = lastPage;
            startTime = UnityEngine.Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Leaves isFreeKicks and tierId as an earlier start set them; isRematch stays true until
        /// Clear.
        /// </summary>
        public void OnMatchMakingRematch(string lastPage)
        {
            isRematch = true;
            placement = lastPage;
            startTime = UnityEngine.Time.realtimeSinceStartup;
        }

        public void OnMatchMakingEnd(string matchResult, string id)
        {
            result = matchResult;
            matchId = id;
            // For example, a start at 12.5 s and an end at 20.0 s give 7.5. If no start was
            // stamped since Clear, startTime is 0 and the whole time since startup is reported.
            duration = UnityEngine.Time.realtimeSinceStartup - startTime;
        }

        public void OnBotMatchStart(string id)
        {
            isBotMatch = true;
            matchId = id;
        }
    }
}
