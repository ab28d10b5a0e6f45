/*
 * Declares user_mission_progress as a contract that protobuf-net can serialize and deserialize.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class user_mission_progress
    {
    }
}
