/*
 * Protobuf record of how a login happened: an entry type, a notification type and an entry point
 * string.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class login_context
    {
        /// <summary>
        /// DIRECT_ACCESS is 1 and NOTIFICATION is 2. Fields of either enum start at 0, which names
        /// no member.
        /// </summary>
        public enum type_entry
        {
            DIRECT_ACCESS = 1,
            NOTIFICATION
        }

        public enum notification_type
        {
            TYPE_REMINDERS = 1,
            TYPE_FRIENDS_UPDATES
        }

        [ProtoMember(1)]
        public notification_type type;
    

        [ProtoMember(2)]
        public type_entry entry;

        [ProtoMember(3)]
        public string entry_point;
    }
}
