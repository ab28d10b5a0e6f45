using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class achievement_reward_response
    {
        public enum status_type
        {
        }
    }
}
