/*
 * Uses the same category and type tags as chat_message, and adds user_id_from under tag 201.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class chat_message_notification
    {
        [ProtoMember(201)]
        public string user_id_from;
    

        [ProtoMember(1)]
        public int message_category;

        [ProtoMember(2)]
        public int message_type;
    }
}
