/*
 * Message carrying a list of user_info_update entries, which is empty unless the sender fills it.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class career_reward
    {
        [ProtoMember(1)]
        public List<user_info_update> product_updates = new List<user_info_update>();
    }
}
