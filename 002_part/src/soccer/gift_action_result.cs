using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class gift_action_result
    {
        public enum status_type
        {
        }
    }
}
