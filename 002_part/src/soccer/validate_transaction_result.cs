using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class validate_transaction_result
    {
        public enum result_enum
        {
        }
    }
}
