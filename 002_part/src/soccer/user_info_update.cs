using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class user_info_update
    {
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
    }
}
