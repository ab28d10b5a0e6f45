/*
 * Message with two integers: the career stage and the player's wins.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class career_sp_end
    {
        [ProtoMember(1)]
        public int career_stage;

        [ProtoMember(2)]
        public int player_wins;
    }
}
