using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class purchase_product_result
    {
        public enum result_enum
        {
            OK = 1
        }
    }
}
