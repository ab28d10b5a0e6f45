using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class shot_outcome
    {
        public enum type_enum
        {
            TURN_END = 1,
            EXTRA_TURN,
            GAME_END
        }

        public enum target_type_enum
        {
        }

        public enum target_part_enum
        {
        }
    }
}
