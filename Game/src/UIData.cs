/*
 * Holds the sprites and colours the screens share, and is read through Manager<UIData>.Get().
 * Lookups by name go through FindByName, which scans a list for a sprite with exactly that name. A
 * missing match returns null, except for country flags, which fall back to
 * DefaultCountryFlagSprite. Bags, tiers and ball categories each have their own fallback rules.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprites and colours the screens share: currency icons, avatars, flags, tier logos, bags
/// and the ball categories' looks. The scene sets them on this object.
/// </summary>
public class UIData : Manager<UIData>
{
    public Sprite DefaultAvatarSprite;
    public Sprite DefaultCountryFlagSprite;
    public Sprite[] softCurrencyIcons = new Sprite[3];
    public Sprite[] hardCurrencyIcons = new Sprite[3];
    public Sprite softCurrencyBaseIcon;
    public Sprite hardCurrencyBaseIcon;
    public Sprite shopBannerRibbonSprite;
    public Sprite[] IngameSpeedArrows = new Sprite[3];

    public Sprite CommonBagSprite;
    public Sprite PremiumBagSprite;
    public Sprite VipBagSprite;
    public Sprite TimedCommonBagSprite;
    public Sprite TimedPremiumBagSprite;
    public Sprite TimedVipBagSprite;

    public Sprite SpecialEventCupIcon;
    public Sprite SpecialEventTicketIcon;

    public List<Sprite> countryFlagSprites = new List<Sprite>();
    public List<Sprite> tierLogoSprites = new List<Sprite>();
    public List<Sprite> tierSnapSprites = new List<Sprite>();
    public List<BallsManager.UIBallCategoryData> ballCategories = new List<BallsManager.UIBallCategoryData>();

    /// <summary>
    /// Flags are named after the country code in capitals.
    /// </summary>
    public bool IsCountryFlagDefined(string countryCode)
    {
        // The code is compared as given. GetCountryFlagSprite upper-cases it first, so "fr" here
        // matches only a sprite named "fr".
        return FindByName(countryFlagSprites, countryCode) != null;
    }

    public Sprite GetCountryFlagSprite(string countryCode)
    {
        // A null code, or one with no matching sprite, returns DefaultCountryFlagSprite, which may
        // itself be unset.
        Sprite flag = FindByName(countryFlagSprites, countryCode != null ? countryCode.ToUpper() : null);
        return flag != null ? flag : DefaultCountryFlagSprite;
    }

    public Sprite GetTierLogoSprite(TierData tierData)
    {
        // A null tier, or a logoImage with no matching sprite, returns null and no default.
        return tierData != null ? FindByName(tierLogoSprites, tierData.logoImage) : null;
    }

    public Color GetTierTitleColor(TierData tierData)
    {
        // A null tier gets white.
        return tierData != null ? tierData.titleBackgroundColor : Color.white;
    }

    public Sprite GetTierSnapSprite(string imageId)
    {
        return FindByName(tierSnapSprites, imageId);
    }

    public Sprite GetSpecialEventCupIcon()
    {
        return SpecialEventCupIcon;
    }

    public Sprite GetSpecialEventTicketIcon()
    {
        return SpecialEventTicketIcon;
    }

    public Sprite GetTimedBadSprite(BagData.BagCategory category)
    {
        // Each timed category uses its own sprite when one is set, and otherwise the untimed
        // sprite of the same kind. Promo categories share the plain premium and vip sprites.
        // Common and any other category get CommonBagSprite.
        switch (category)
        {
            case BagData.BagCategory.timedPremium:
                return TimedPremiumBagSprite != null ? TimedPremiumBagSprite : PremiumBagSprite;
            case BagData.BagCategory.timedVip:
                return TimedVipBagSprite != null ? TimedVipBagSprite : VipBagSprite;
            case BagData.BagCategory.premium:
            case BagData.BagCategory.premiumPromo:
                return PremiumBagSprite;
            case BagData.BagCategory.vip:
            case BagData.BagCategory.vipPromo:
                return VipBagSprite;
            case BagData.BagCategory.timedCommon:
                return TimedCommonBagSprite != null ? TimedCommonBagSprite : CommonBagSprite;
            default:
                return CommonBagSprite;
        }
    }

    /// <summary>
    /// The look of a ball category; an unset category gets the first one defined.
    /// </summary>
    public BallsManager.UIBallCategoryData GetBallCategoryData(BallJsonData.BallCategory category)
    {
        // The first entry with a matching category wins, so later duplicates are never returned.
        for (int i = 0; i < ballCategories.Count; i++)
        {
            if (ballCategories[i].category == category)
            {
                return ballCategories[i];
            }
        }
        // With no match, the first entry is used, or a new default if the list is empty. Its
        // category field is then overwritten with the requested category before it is returned.
        BallsManager.UIBallCategoryData fallback = ballCategories.Count > 0 ? ballCategories[0] : new BallsManager.UIBallCategoryData();
        fallback.category = category;
        return fallback;
    }

    private static Sprite FindByName(List<Sprite> sprites, string spriteName)
    {
        // A null or empty name matches nothing, not even a sprite whose name is empty.
        if (string.IsNullOrEmpty(spriteName))
        {
            return null;
        }
        for (int i = 0; i < sprites.Count; i++)
        {
            // Null entries are skipped. The name test uses string ==, which is an exact,
            // case-sensitive comparison, and the first match in list order is returned.
            if (sprites[i] != null && sprites[i].name == spriteName)
            {
                return sprites[i];
            }
        }
        return null;
    }
}
