/*
 * Declares video_ads_end_request as a contract that protobuf-net can serialize and deserialize.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class video_ads_end_request
    {
    }
}
