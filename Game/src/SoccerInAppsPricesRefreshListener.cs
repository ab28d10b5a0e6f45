/// <summary>
/// A single-method contract: implementers refresh their prices when RefreshPrices is called.
/// </summary>
public interface SoccerInAppsPricesRefreshListener
{
    void RefreshPrices();
}
