/// <summary>
/// A plain holder for one video ad's settings. The constructor sets only Id; every other field
/// keeps its default until the caller assigns it.
/// </summary>
public class VideoAdsData
{
    public enum VideoAdsType
    {
        FreeCoins,
        FreeCash,
        DoubleReward,
        SpinAndWin,
        TimedBag
    }

    public int Id;
    public VideoAdsType Type;
    public bool IsEnabled;
    public int Prize;
    public int Chance;
    public int DailyMax;
    public int MinDay;
    public int TimeFromLast;

    public VideoAdsData(int id)
    {
        Id = id;
    }
}
