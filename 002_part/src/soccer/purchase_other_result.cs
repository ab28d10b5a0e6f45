using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class purchase_other_result
    {
        public enum result_enum
        {
            SUCCESS = 1
        }
    }
}
