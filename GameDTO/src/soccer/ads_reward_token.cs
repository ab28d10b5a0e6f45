/*
 * Contract with no serialized fields; it only nests an enum that declares no values.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class ads_reward_token
    {
        public enum result_enum
        {
        }
    }
}
