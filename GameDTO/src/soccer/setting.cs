/*
 * Protobuf setting that pairs a named switch with a setting_value.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class setting
    {
        public enum setting_enum
        {
            GIVE_ONLINE_STATUS = 1,
            /// <summary>
            /// RECEIVE_ONLINE_STATUS is 2 implicitly, and an unset name reads as 0, which names no
            /// member.
            /// </summary>
            RECEIVE_ONLINE_STATUS
        }

        [ProtoMember(1)]
        public setting_enum name;
    

        [ProtoMember(2)]
        public setting_value value;
    }
}
