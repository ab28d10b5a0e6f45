/*
 * Declares video_cooldown as a contract that protobuf-net can serialize and deserialize.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class video_cooldown
    {
    }
}
