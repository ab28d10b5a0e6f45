using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class enter_game_queue_request
    {
        public enum game_type_enum
        {
            NORMAL = 1,
            FORCE_BOT
        }
    }
}
