/*
 * Message with two repeated fields, items won and products. Both lists start empty, so a missing
 * field still reads as an empty list.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bag_response
    {
        [ProtoMember(1)]
        public List<item_won> items_won = new List<item_won>();

        [ProtoMember(2)]
        public List<product_info> products = new List<product_info>();
    }
}
