/*
 * Records one visit to the customization screen. OnEnter stores the page the user came from, the
 * category and the entry time; OnExit derives the duration from realtimeSinceStartup, which
 * Time.timeScale does not affect.
 */
namespace SoccerAnalytics.EventsData
{
    public class CustomizationData
    {
        public bool isInCustomization;
        public string placement = string.Empty;
        public string category = string.Empty;
        public float enterTime;
        public float duration;

        public void OnEnter(string lastPage, string newCategory)
        {
            isInCustomization = true;
            placement = lastPage;
            category = newCategory;
            enterTime = UnityEngine.Time.realtimeSinceStartup;
        }

        public void OnExit()
        {
            isInCustomization = false;
            // Calling this without an earlier OnEnter measures from enterTime 0, that is, since
            // startup.
            duration = UnityEngine.Time.realtimeSinceStartup - enterTime;
        }

        public void Clear()
        {
            isInCustomization = false;
            placement = string.Empty;
            category = string.Empty;
            enterTime = 0f;
            duration = 0f;
        }
    }
}
