/*
 * Protobuf-net contract declaring no fields, so it encodes as empty.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class career_sp_request
    {
    }
}
