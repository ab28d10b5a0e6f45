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
    }
}
