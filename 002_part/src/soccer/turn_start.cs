using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class turn_start
    {
        public enum role_type
        {
        }
    }
}
