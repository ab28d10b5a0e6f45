/*
 * Protobuf purchase reply with a list of product updates, a purchase id and a result code. The
 * list starts empty.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class purchase_product_result
    {
        public enum result_enum
        {
            /// <summary>
            /// OK is 1, so a result that was never sent reads as 0 instead.
            /// </summary>
            OK = 1
        }
    

        [ProtoMember(1)]
        public List<user_info_update> product_updates = new List<user_info_update>();

        [ProtoMember(2)]
        public string purchase_id;

        [ProtoMember(3)]
        public result_enum result;
    }
}
