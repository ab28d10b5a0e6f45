/*
 * Protobuf purchase reply with a purchase id and a result code.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class purchase_other_result
    {
        public enum result_enum
        {
            /// <summary>
            /// SUCCESS is 1, so a result that was never sent reads as 0.
            /// </summary>
            SUCCESS = 1
        }
    

        [ProtoMember(1)]
        public string purchase_id;

        [ProtoMember(2)]
        public result_enum result;
    }
}
