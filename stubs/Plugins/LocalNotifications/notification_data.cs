// Stand-in for the local-notifications SDK (Mit_LocalNotifications): a notification's id and text.
namespace Mit_LocalNotifications
{
    public class notification_data
    {
        public string id;
        public string text;

        public notification_data(string id, string text)
        {
            this.id = id;
            this.text = text;
        }
    }
}
