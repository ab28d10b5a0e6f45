/*
 * Protobuf-net contract that declares only the nested payment_plaform_enum.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class validate_transaction
    {
        public enum payment_plaform_enum
        {
        }
    }
}
