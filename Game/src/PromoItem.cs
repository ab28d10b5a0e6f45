/// <summary>
/// One item of a promo as its POM item shows it: the store product to buy, how many of it the
/// player has and needs, its value multiplier, and the button index that buys it.
/// </summary>
public class PromoItem
{
    public int ButtonIdx { get; private set; }

    public string ProductId { get; private set; }

    public int NumOwnedItems { get; private set; }

    public int NumRequiredItems { get; private set; }

    public int MultiplierValue { get; private set; }

    public PromoItem(int buttonIdx, string productId, int numOwnedItems, int numRequiredItems, int multiplierValue)
    {
        ButtonIdx = buttonIdx;
        ProductId = productId;
        NumOwnedItems = numOwnedItems;
        NumRequiredItems = numRequiredItems;
        MultiplierValue = multiplierValue;
    }

    public PromoItem(int buttonIdx, SoccerPom.PromoItemData data)
        : this(buttonIdx, data.productId.ToString(), data.ownedQuantity, data.neededQuantity, data.valueMultiplier)
    {
    }

    public bool IsComplete
    {
        get { return NumOwnedItems >= NumRequiredItems; }
    }
}
