/*
 * Protobuf-net record of one change: a delta_amount and a final_amount, an id, a product_id and a
 * type_enum.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class user_info_update
    {
        /// <summary>
        /// SOFT_CURRENCY through vip take the values 1 to 15 in order. The later names are aliases
        /// of 1 to 4, so COINS, coins and CURRENCY_TYPE_SOFT are identical to SOFT_CURRENCY on the
        /// wire, and ToString on such a value may return any one of its aliases. Inserting a member
        /// before vip shifts every later value.
        /// </summary>
        public enum type_enum
        {
            SOFT_CURRENCY = 1,
            HARD_CURRENCY,
            PRODUCT,
            ADDITION,
            BALLS,
            CHIPS,
            EXPERIENCE,
            INVENTORY_ITEM,
            LEVEL,
            SCOIN,
            TIMED_BAG,
            bag,
            fifa_card,
            material,
            vip,
            COINS = SOFT_CURRENCY,
            coins = SOFT_CURRENCY,
            CURRENCY_TYPE_SOFT = SOFT_CURRENCY,
            CASH = HARD_CURRENCY,
            cash = HARD_CURRENCY,
            CURRENCY_TYPE_HARD = HARD_CURRENCY,
            PRODUCTS = PRODUCT,
            ADD_ITEM = ADDITION
        }

        public enum origin_enum
        {
        }
    

        [ProtoMember(1)]
        public int delta_amount;

        [ProtoMember(2)]
        public int final_amount;

        [ProtoMember(3)]
        public string id;

        [ProtoMember(4)]
        public int product_id;

        [ProtoMember(5)]
        public type_enum type;
    }
}
