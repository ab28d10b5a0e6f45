/*
 * Protobuf-net report of a finished bot match. It carries the career stage, the match id, the
 * points and best-points of each side, the player's shots and wins, the pot, a quit flag and the
 * tier. All fields except match_id are ints or a bool, so an absent one reads as 0 or false.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bot_match_end
    {
        [ProtoMember(1)]
        public int career_stage;

        [ProtoMember(2)]
        public string match_id;

        [ProtoMember(3)]
        public int opponent_points;

        [ProtoMember(4)]
        public int opponent_points_for_best;

        [ProtoMember(5)]
        public int player_points;

        [ProtoMember(6)]
        public int player_points_for_best;

        [ProtoMember(7)]
        public int player_shots;

        [ProtoMember(8)]
        public int player_wins;

        [ProtoMember(9)]
        public int pot;

        [ProtoMember(10)]
        public bool quit_requested;

        [ProtoMember(11)]
        public int tier_id;
    }
}
