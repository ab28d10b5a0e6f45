using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class session_state
    {
        public enum current_game_state_enum
        {
        }

        public enum daily_bonus_enum
        {
        }
    }
}
