using System;

// One prize of a lucky shot board: what it gives, how much, its icon, and whether it was won.
[Serializable]
public class PrizeData
{
    public int prizeAmount;
    public soccer.user_info_update.type_enum prizeType;
    // The bag (or other item) given, for item prizes.
    public int bagId;
    public int iconId;
    public bool collected;

    public PrizeData(int prizeAmount, soccer.user_info_update.type_enum prizeType, int itemId, int iconId)
    {
        this.prizeAmount = prizeAmount;
        this.prizeType = prizeType;
        bagId = itemId;
        this.iconId = iconId;
    }
}
