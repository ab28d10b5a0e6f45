/*
 * Holds one product record whose prices and currencies are kept in parallel arrays.
 */
using UnityEngine;

public class OtherProductData {
    public int id;
    public string type;
    public int productId;
    public int[] priceList;
    public string[] currencyList;
    public OtherProductData()
    {
    }
    /// <summary>
    /// Builds comma-terminated lists in local strings; for example, prices {5,10} give "5,10,".
    /// Throws if either array is null.
    /// </summary>
    public void PrintDatas()
    {
        string mtemp = string.Empty;
        foreach (int i in priceList)
        {
            mtemp = mtemp + i.ToString() + ",";
        }
        string mtemp2 = string.Empty;
        foreach (string i in currencyList)
        {
            mtemp2 = mtemp2 + i + ",";
        }
    }
}
