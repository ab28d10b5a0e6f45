/// <summary>
/// Holds a timed bag's configured values; the category is written only through setCategory and read
/// through Category, while every other field is public.
/// </summary>
public class TimedBagData
{
    public int id;
    public int ItemNumber;
    public int TimeMax;
    public string OpenPriceType;
    public int OpenPricePerTime;
    public int TimePerPrice;
    public int TierId;
    public string coinsPrizeDesc;
    public string cardsPrizeDesc;
    public string cashPrizeDesc;
    public bool canGetPremium;
    public bool canGetVip;

    private BagData.BagCategory category;

    public BagData.BagCategory Category
    {
        get { return category; }
    }

    public void setCategory(BagData.BagCategory bagCategory)
    {
        category = bagCategory;
    }
}
