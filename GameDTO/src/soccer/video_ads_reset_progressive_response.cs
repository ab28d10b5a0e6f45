/*
 * Protobuf-net message returning a video_progressive under tag 201, which is null when absent,
 * alongside two nested enums.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class video_ads_reset_progressive_response
    {
        public enum video_result_id
        {
        }

        public enum placement_id
        {
        }

        [ProtoMember(201)]
        public video_progressive progressive;
    }
}
