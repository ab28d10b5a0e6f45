/*
 * Protobuf-net message whose user_timed_bags list starts empty, so an absent list deserializes as
 * empty rather than null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class start_timed_bag_for_slot_response
    {
        public enum result_enum
        {
        }
    

        [ProtoMember(1)]
        public List<user_timed_bag> user_timed_bags = new List<user_timed_bag>();
    }
}
