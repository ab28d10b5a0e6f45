/*
 * Protobuf record of a referral reward that holds an integer coin count.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class referral_reward_info
    {
        [ProtoMember(1)]
        public int coins;
    }
}
