/// <summary>
/// Configuration record of a bag: its id, tag, category (plain, timed, promo or tutorial), item
/// count, and VIP and premium card counts.
/// </summary>
public class BagData
{
    public enum BagCategory
    {
        common,
        premium,
        vip,
        timedCommon,
        timedPremium,
        timedVip,
        commonPromo,
        premiumPromo,
        vipPromo,
        tutorial
    }

    public int id;
    public string tag;
    public BagCategory category;
    public int ItemNumber;
    public int vipCards;
    public int premiumCards;
}
