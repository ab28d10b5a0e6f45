/*
 * Protobuf-net message with a single string member under tag 201, which takes a two-byte key.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class upgrade_guest
    {
        [ProtoMember(201)]
        public string facebook_token;
    }
}
