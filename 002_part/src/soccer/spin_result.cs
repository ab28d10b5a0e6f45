using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class spin_result
    {
        public enum result_enum
        {
        }

        [ProtoMember(201)]
        public long secs_until_next_free_spin;
    }
}
