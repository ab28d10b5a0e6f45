/*
 * Declares tournament_queue_progress as a contract that protobuf-net can serialize and
 * deserialize.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class tournament_queue_progress
    {
    }
}
