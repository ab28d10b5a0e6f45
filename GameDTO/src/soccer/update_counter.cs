/*
 * Declares update_counter as a contract that protobuf-net can serialize and deserialize.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class update_counter
    {
    }
}
