/*
 * Message with a single flag, active, which is false when absent.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class extra_time
    {
        [ProtoMember(1)]
        public bool active;
    }
}
