// Stand-in for the promotion system SDK (Mit_PromotionSystem.FoundationData): a notification a promotion asks for.
namespace Mit_PromotionSystem.FoundationData
{
    public class PromoNotification
    {
        public enum NotificationType
        {
            BEFORE_BEGINNING,
            BEGIN,
            END
        }

        public NotificationType Type { get; private set; }
        public string TextTag { get; private set; }
        public int SecondsDelay { get; private set; }

        public PromoNotification(NotificationType type, string textTag, int secondsDelay)
        {
            Type = type;
            TextTag = textTag;
            SecondsDelay = secondsDelay;
        }
    }
}
