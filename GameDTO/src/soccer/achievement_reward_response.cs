/*
 * Protobuf-net message carrying a list of user_info_update entries. Its status_type enum declares
 * no values.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class achievement_reward_response
    {
        public enum status_type
        {
        }
    

        [ProtoMember(1)]
        public List<user_info_update> product_updates = new List<user_info_update>();
    }
}
