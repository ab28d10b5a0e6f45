using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class minigame_response
    {
        public enum result_enum
        {
            WIN = 1
        }
    }
}
