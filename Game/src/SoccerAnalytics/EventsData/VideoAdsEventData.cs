/*
 * Counts the video-ad popups shown since the last Clear; nothing else is recorded.
 */
namespace SoccerAnalytics.EventsData
{
    public class VideoAdsEventData
    {
        public int popupsShown;

        public void OnVideoAdsPopupShown()
        {
            popupsShown++;
        }

        public void Clear()
        {
            popupsShown = 0;
        }
    }
}
