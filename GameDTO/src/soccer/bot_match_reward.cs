/*
 * Message whose one field nests a timed_bag_info, which stays null when omitted.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bot_match_reward
    {
        [ProtoMember(1)]
        public timed_bag_info timed_bag_info;
    }
}
