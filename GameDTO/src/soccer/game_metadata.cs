/*
 * Message describing a game. It has two enums with no named values, a flag for leaderboard
 * winnings, a float fireball decrease multiplier, the tier id and the weather condition as a
 * string.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class game_metadata
    {
        public enum game_type_enum
        {
        }

        public enum tournament_progress_enum
        {
        }

        [ProtoMember(1)]
        public game_type_enum game_type;

        [ProtoMember(2)]
        public tournament_progress_enum tournament_progress;
    

        [ProtoMember(3)]
        public bool eligible_for_leaderboard_winnings;

        [ProtoMember(4)]
        public float fireball_decrease_multiplier;

        [ProtoMember(5)]
        public int tier_id;

        [ProtoMember(6)]
        public string weather_condition;
    }
}
