using System;

/// <summary>
/// One reward of a special event's stage: coins, or an extra item.
/// </summary>
[Serializable]
public class SpecialEventReward
{
    public enum Type
    {
        Currency,
        ExtraItem
    }

    public Type type;

    public int quantity;

    public string infoTextId;
}
