/*
 * Protobuf-net message returning a list of user_info_update entries; the list is empty rather than
 * null when none arrive.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class validate_transaction_result
    {
        public enum result_enum
        {
        }
    

        [ProtoMember(1)]
        public List<user_info_update> product_updates = new List<user_info_update>();
    }
}
