/*
 * Contract with no fields; it encodes as an empty message.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class free_gift
    {
    }
}
