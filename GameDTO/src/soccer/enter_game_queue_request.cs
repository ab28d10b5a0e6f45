/*
 * Request to join the game queue. It carries flags for bot logic, challenge and rematch, the last
 * career stage, an opponent id, two player_customization messages, the tier and a cash-conversion
 * flag.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class enter_game_queue_request
    {
        public enum game_type_enum
        {
            /// <summary>
            /// Values start at 1, so an unset game_type reads as 0, which matches neither NORMAL
            /// nor FORCE_BOT.
            /// </summary>
            NORMAL = 1,
            FORCE_BOT
        }
    

        [ProtoMember(1)]
        public bool disable_bot_logics;

        [ProtoMember(2)]
        public game_type_enum game_type;

        [ProtoMember(3)]
        public bool is_challenge;

        [ProtoMember(4)]
        public bool is_rematch;

        [ProtoMember(5)]
        public int last_career_stage;

        [ProtoMember(6)]
        public string opponent_id;

        [ProtoMember(7)]
        public player_customization player_back_writing;

        [ProtoMember(8)]
        public player_customization player_customization;

        [ProtoMember(9)]
        public int tier_id;

        [ProtoMember(10)]
        public bool use_cash_conversion;
    }
}
