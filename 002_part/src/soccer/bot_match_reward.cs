using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bot_match_reward
    {
    }
}
