/// <summary>
/// Holds one prize row: the level and attempt ranges it covers, a prize id, amounts of coins, cards
/// and an extra item, and a popup text id.
/// </summary>
public struct SpecialEventLoopPrizeConfigurationInformations
{
    public string rewardId;
    public int fromLevel;
    public int toLevel;
    public int fromAttempt;
    public int toAttempt;
    public string prizeId;
    public int coins;
    public int commonCards;
    public int premiumCards;
    public int vipCards;
    public int randomCards;
    public int extraItemId;
    public int extraItemQuantity;
    public string infoPopupTextId;
}
