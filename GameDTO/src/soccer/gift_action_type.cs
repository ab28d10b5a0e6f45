/*
 * Plain enum with no protobuf attribute, naming three gift actions valued 0 to 2.
 */
namespace soccer
{
    public enum gift_action_type
    {
        SEND_GIFT,
        REQUEST_GIFT,
        ACCEPT_GIFT
    }
}
