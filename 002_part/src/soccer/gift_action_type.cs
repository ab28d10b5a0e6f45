namespace soccer
{
    public enum gift_action_type
    {
    }
}
