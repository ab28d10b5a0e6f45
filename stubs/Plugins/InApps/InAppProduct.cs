// Stand-in for the in-app billing SDK (Mit_InApps): a product as the store lists it.
namespace Mit_InApps.Utils
{
    public class InAppProduct
    {
        public string productId;
        public string priceString;
        public string currencyCode;
        public double numericPrice;

        public InAppProduct(string productId, string priceString, string currencyCode, double numericPrice)
        {
            this.productId = productId;
            this.priceString = priceString;
            this.currencyCode = currencyCode;
            this.numericPrice = numericPrice;
        }
    }
}
