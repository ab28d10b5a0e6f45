using System.ComponentModel;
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

        /// <summary>The category of the wheel's prize drawn; -1 when the spin is refused.</summary>
        [ProtoMember(1), DefaultValue(-1)]
        public int prize_category = -1;
    }
}
