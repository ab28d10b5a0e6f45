/*
 * Protobuf pair of a language code string and a region code string.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class locale_info
    {
        [ProtoMember(1)]
        public string language_code;

        [ProtoMember(2)]
        public string region_code;
    }
}
