/*
 * Holds one incentivization popup analytics event: the popup type, the page it appeared on and
 * whether it was clicked or dismissed. Both handlers overwrite all three fields through Set, and
 * Clear empties them.
 */
namespace SoccerAnalytics.EventsData
{
    public class IncentivizationData
    {
        public string type = string.Empty;
        public string placement = string.Empty;
        public string action = string.Empty;

        public void OnIncentivizationPopupClick(string popupType, string lastPage)
        {
            Set(popupType, lastPage, "click");
        }

        public void OnIncentivizationPopupDismiss(string popupType, string lastPage)
        {
            Set(popupType, lastPage, "dismiss");
        }

        private void Set(string popupType, string lastPage, string popupAction)
        {
            type = popupType;
            placement = lastPage;
            action = popupAction;
        }

        public void Clear()
        {
            type = string.Empty;
            placement = string.Empty;
            action = string.Empty;
        }
    }
}
