/*
 * Message giving a display name and the reason for a disconnect.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class disconnect
    {
        public enum reason_enum
        {
            /// <summary>
            /// Values start at 1 and run to 6, so an unset reason reads as 0, which names no
            /// reason.
            /// </summary>
            AT_BAD_CREDENTIALS = 1,
            AT_CLIENT_NOT_READY,
            AT_MULTILOGIN,
            AT_USER_BANNED,
            new_software_available,
            new_software_available_from_store
        }
    

        [ProtoMember(1)]
        public string display_name;

        [ProtoMember(2)]
        public reason_enum reason;
    }
}
