// Stand-in for the newsfeed service (Mit_McServices.Newsfeed): the settings the game hands to it.
namespace Mit_McServices.Newsfeed.Settings
{
    public class NewsfeedSettings
    {
        public string ApplicationId { get; set; }
        public bool IsSandbox { get; set; }
        public bool HasToShowBadge { get; set; }
        public int MinimumSessionDuration { get; set; }
    }
}
