/*
 * Protobuf-net contract without fields, so it serializes to an empty message.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class gifting_exchange
    {
    }
}
