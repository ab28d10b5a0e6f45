/*
 * Protobuf reply holding a bag_response and the user's timed bags. The list starts empty, so it is
 * never null after decoding.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class open_timed_bag_for_product_response
    {
        public enum result_enum
        {
        }
    

        [ProtoMember(1)]
        public bag_response bag_response_data;

        [ProtoMember(2)]
        public List<user_timed_bag> user_timed_bags = new List<user_timed_bag>();
    }
}
