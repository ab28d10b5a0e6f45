/*
 * Protobuf-net contract that declares only a nested placement_id enum.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class video_ads_reset_progressive_request
    {
        public enum placement_id
        {
        }
    }
}
