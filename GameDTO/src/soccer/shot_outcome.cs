/*
 * Protobuf result of one shot. It records whether the turn ends, an extra turn follows or the game
 * ends, along with shot and total points, final points for both sides, a fireball percentage, the
 * scorer and winner ids and an extra time start.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class shot_outcome
    {
        /// <summary>
        /// TURN_END is 1, EXTRA_TURN is 2 and GAME_END is 3. A type that was never sent reads as 0,
        /// which matches none of them.
        /// </summary>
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

        /// <summary>
        /// Tags 201 to 203 hold three independent flags for post, crossbar and saved, and nothing
        /// here stops more than one being true.
        /// </summary>
        [ProtoMember(201)]
        public bool post;

        [ProtoMember(202)]
        public bool crossbar;

        [ProtoMember(203)]
        public bool saved;
    

        [ProtoMember(1)]
        public long extra_time_start;

        [ProtoMember(2)]
        public int final_opponent_points;

        [ProtoMember(3)]
        public int final_player_points;

        [ProtoMember(4)]
        public int fireball_percentage;

        [ProtoMember(5)]
        public string scoring_player_id;

        [ProtoMember(6)]
        public int shot_points;

        [ProtoMember(7)]
        public target_type_enum target_type;

        [ProtoMember(8)]
        public int total_points;

        [ProtoMember(9)]
        public type_enum type;

        [ProtoMember(10)]
        public string winner_id;
    }
}
