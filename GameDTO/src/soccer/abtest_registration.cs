/*
 * Contract with no serialized fields, so it encodes as an empty message.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class abtest_registration
    {
    }
}
