/*
 * Protobuf reply to a minigame: attempts left, items won, a prize, product updates, a result and a
 * timed bag id. Both lists start empty, so they are never null after decoding.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class minigame_response
    {
        public enum result_enum
        {
            /// <summary>
            /// Only WIN, with the value 1, is named, so a result that was never sent reads as 0.
            /// </summary>
            WIN = 1
        }
    

        [ProtoMember(1)]
        public int attempts_left;

        [ProtoMember(2)]
        public List<item_won> items_won = new List<item_won>();

        [ProtoMember(3)]
        public user_info_update prize;

        [ProtoMember(4)]
        public List<user_info_update> product_updates = new List<user_info_update>();

        [ProtoMember(5)]
        public result_enum result;

        [ProtoMember(6)]
        public int timed_bag_id;
    }
}
