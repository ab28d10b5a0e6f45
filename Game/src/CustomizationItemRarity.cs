/// <summary>
/// Rarity tiers of a customization item, fixed to the values 0, 1 and 2.
/// </summary>
public enum CustomizationItemRarity
{
    normal = 0,
    premium = 1,
    vip = 2
}
