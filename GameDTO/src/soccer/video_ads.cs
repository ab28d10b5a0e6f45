/*
 * Protobuf-net message with two ad flags and a video_progressive, all under two-byte tags 201 to
 * 203.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class video_ads
    {
        [ProtoMember(201)]
        public bool video_ads_enabled;

        [ProtoMember(202)]
        public bool interstitials_enabled;

        [ProtoMember(203)]
        public video_progressive progressive;
    }
}
