/*
 * Protobuf contract that holds only a nested enum, so an instance encodes empty.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class offline_game_report
    {
        public enum type_enum
        {
        }
    }
}
