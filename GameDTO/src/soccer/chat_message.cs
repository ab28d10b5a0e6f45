/*
 * Message addressed by user_id_to, with two integers for the message's category and type.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class chat_message
    {
        [ProtoMember(1)]
        public int message_category;

        [ProtoMember(2)]
        public int message_type;

        [ProtoMember(3)]
        public string user_id_to;
    }
}
