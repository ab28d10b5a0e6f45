/*
 * Protobuf-net message for a target: type and category enums, two position members, a grid index
 * and a float spawn_time.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class target
    {
        /// <summary>
        /// Both enums start at 1, so an unset type or category reads as 0, which neither enum
        /// names.
        /// </summary>
        public enum type_enum
        {
            BLUE = 1
        }

        public enum class_enum
        {
            FIXED = 1
        }

        [ProtoMember(1)]
        public type_enum type;

        [ProtoMember(2)]
        public class_enum category;
    

        [ProtoMember(3)]
        public position end_pos;

        [ProtoMember(4)]
        public int grid_idx;

        [ProtoMember(5)]
        public position pos;

        [ProtoMember(6)]
        public float spawn_time;
    }
}
