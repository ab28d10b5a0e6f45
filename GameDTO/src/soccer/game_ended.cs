/*
 * Message with opponent points, a nested timed_bag_info and a type enum. The enum's values start
 * at 1 (ENDED, LEFT_GAME), so 0 is unnamed.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class game_ended
    {
        public enum type_enum
        {
            ENDED = 1,
            LEFT_GAME
        }
    

        [ProtoMember(1)]
        public int opponent_points;

        [ProtoMember(2)]
        public timed_bag_info timed_bag_info;

        [ProtoMember(3)]
        public type_enum type;
    }
}
