/*
 * Declares shot_setup as a contract that protobuf-net can serialize and deserialize.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class shot_setup
    {
    }
}
