/*
 * Protobuf-net contract without fields; its encoded payload is empty.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class content_management_system_registration
    {
    }
}
