// Stand-in for the newsfeed service (Mit_McServices.Newsfeed): a message of the feed.
namespace Mit_McServices.Newsfeed
{
    public class NewsfeedMessage
    {
        public string Id;
        public bool IsUrgent;
        public bool IsRead;

        public NewsfeedMessage(string id, bool isUrgent)
        {
            Id = id;
            IsUrgent = isUrgent;
        }
    }
}
