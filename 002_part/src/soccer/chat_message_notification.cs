using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class chat_message_notification
    {
    }
}
