using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class spin_result
    {
        public enum result_enum
        {
        }
    }
}
