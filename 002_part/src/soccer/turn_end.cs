using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class turn_end
    {
        public enum turn_end_type
        {
            ANNOUNCE = 1,
            CLEAR,
            OUT,
            TIMEOUT
        }
    }
}
