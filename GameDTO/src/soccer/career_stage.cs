/*
 * Message pairing a stage id with its star count, both as integers.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class career_stage
    {
        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        public int stars;
    }
}
