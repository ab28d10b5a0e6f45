/*
 * Protobuf-net message carrying a list of user_info_update entries under tag 1. The list starts
 * empty, so a message without entries still yields an empty list.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class video_ads_response
    {
        public enum video_result_id
        {
        }

        public enum placement_id
        {
        }
    

        [ProtoMember(1)]
        public List<user_info_update> product_updates = new List<user_info_update>();
    }
}
