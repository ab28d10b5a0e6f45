/*
 * Declares time_out as a contract that protobuf-net can serialize and deserialize.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class time_out
    {
    }
}
