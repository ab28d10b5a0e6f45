/*
 * Empty protobuf-net contract; nothing beyond its type is sent.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class friends_activity
    {
    }
}
