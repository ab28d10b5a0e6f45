/*
 * Protobuf-net contract with no serialized members.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class engagement_bonus
    {
    }
}
