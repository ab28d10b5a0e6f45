/*
 * Message with a single 64-bit integer, uid, in field 1.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class client_trigger_response
    {
        [ProtoMember(1)]
        public long uid;
    }
}
