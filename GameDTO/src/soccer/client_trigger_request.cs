/*
 * Protobuf-net contract with no fields; an instance encodes as an empty message.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class client_trigger_request
    {
    }
}
