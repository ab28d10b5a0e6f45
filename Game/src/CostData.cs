/// <summary>
/// Pairs an integer cost with a currency name string and derives a CurrencyType from that name.
/// </summary>
public class CostData
{
	public enum CurrencyType
	{
		SoftCurrency,
		HardCurrency,
		Matrix,
		Coins = SoftCurrency,
		TOKEN = SoftCurrency,
		Cash = HardCurrency,
		CASH = HardCurrency,
		Gold = HardCurrency,
	};
	public CostData(int _cost,string _currency)
	{
		cost=_cost;
		currency=_currency;
	}
	public CurrencyType currencyType
	{
		get{
			// The comparison is exact and case-sensitive: "cash" gives HardCurrency, but "Cash" or
			// null give Matrix.
			if(currency=="coins")
				return CurrencyType.SoftCurrency;
			else if (currency=="cash")
				return CurrencyType.HardCurrency;
			else 
				return CurrencyType.Matrix;
		}
	}
	public int cost;
	public string currency;
}
