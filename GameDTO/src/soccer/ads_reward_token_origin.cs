/*
 * Field-less contract whose only member is an enum with no named values.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class ads_reward_token_origin
    {
        public enum ads_reward_origin_enum
        {
        }
    }
}
