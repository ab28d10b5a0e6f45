/// <summary>
/// One product won from a bag: the product id, how many, the id given instead when it was a
/// duplicate, and the product type told from the id range.
/// </summary>
public class BagsProduct
{
    public int id;
    public int quantity;
    public int duplicateId;
    public string productType = string.Empty;

    public void setproductTypeById()
    {
        if (PlayerData.ProductIsSoftCurrency(id))
        {
            productType = "type_coins";
        }
        else if (PlayerData.ProductIsHardCurrency(id))
        {
            productType = "type_cash";
        }
        else if (PlayerData.ProductIsBall(id) || PlayerData.ProductIsBallQuantity(id))
        {
            productType = "type_ball";
        }
        else if (PlayerData.ProductIsSkill(id) || PlayerData.ProductIsSkillQuantity(id))
        {
            productType = "type_skill";
        }
        else if (PlayerData.ProductIsCustomizationItem(id))
        {
            productType = "type_customization";
        }
        else if (PlayerData.ProductIsPomItem(id))
        {
            productType = "type_pom";
        }
        else if (PlayerData.ProductIsSpecialEventItem(id))
        {
            productType = "type_special_event";
        }
        else if (PlayerData.ProductIsCupItem(id))
        {
            productType = "type_cup";
        }
        else if (PlayerData.ProductIsPromotion(id))
        {
            productType = "type_promotion";
        }
        else
        {
            productType = "type_unknown";
        }
    }
}
