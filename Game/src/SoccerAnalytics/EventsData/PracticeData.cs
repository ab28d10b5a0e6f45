/*
 * Measures a practice session in real seconds: OnBegin stamps the time and zeroes duration, and
 * OnEnd stores the elapsed time, which MatchPractice reports.
 */
namespace SoccerAnalytics.EventsData
{
    public class PracticeData
    {
        public float beginTime;
        public float duration;

        public void OnBegin()
        {
            beginTime = UnityEngine.Time.realtimeSinceStartup;
            duration = 0f;
        }

        public void OnEnd()
        {
            duration = UnityEngine.Time.realtimeSinceStartup - beginTime;
        }

        public void Clear()
        {
            beginTime = 0f;
            duration = 0f;
        }
    }
}
