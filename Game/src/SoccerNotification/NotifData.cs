namespace SoccerNotification
{
    /// <summary>
    /// An in-game notification waiting in the queue: its type, the seconds to wait before showing
    /// it and the seconds it stays shown.
    /// </summary>
    public class NotifData
    {
        public NotificationType Type { get; private set; }
        public float Delay { get; private set; }
        public float Duration { get; private set; }

        public NotifData(NotificationType type, float delay, float duration)
        {
            Type = type;
            Delay = delay;
            Duration = duration;
        }

        public virtual string GetText()
        {
            return string.Empty;
        }

        public virtual void Accept()
        {
        }

        public virtual void Decline()
        {
        }
    }
}
