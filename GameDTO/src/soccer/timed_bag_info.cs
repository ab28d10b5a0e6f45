/*
 * Protobuf-net message holding a user_timed_bag, which is null when absent, and a
 * would_have_won_timed_bag flag.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class timed_bag_info
    {
        [ProtoMember(1)]
        public user_timed_bag new_user_timed_bag;

        [ProtoMember(2)]
        public bool would_have_won_timed_bag;
    }
}
