using UnityEngine;

/// <summary>
/// A ball as the player holds it: its configuration, its level and the cards collected towards
/// the next level, with the skill values and upgrade cost that follow from the level.
/// </summary>
public class BallObj
{
    public BallJsonData BallData { get; private set; }
    public int Level;
    public int Quantity;
    public int PrevQuantity;

    public int SkillPower { get; private set; }
    public int SkillAccuracy { get; private set; }
    public int SkillCurve { get; private set; }

    public BallObj(BallJsonData ballData, int level, int quantity)
    {
        BallData = ballData;
        Level = level;
        Quantity = quantity;
        PrevQuantity = quantity;
        updateSkillValues();
    }

    public int ID
    {
        get { return BallData.id; }
    }

    /// <summary>
    /// The cost of the upgrade from the current level (the first upgrade while not unlocked).
    /// </summary>
    public int UpgradeCost
    {
        get
        {
            int[] costs = BallData.UpgradeCosts;
            return costs != null && costs.Length > 0 ? costs[UpgradeIndex(costs.Length)] : 0;
        }
    }

    public CostData.CurrencyType CostType
    {
        get
        {
            OtherProductData product = BallData.productData;
            if (product == null || product.currencyList == null || product.currencyList.Length == 0)
            {
                return CostData.CurrencyType.SoftCurrency;
            }
            return new CostData(UpgradeCost, product.currencyList[UpgradeIndex(product.currencyList.Length)]).currencyType;
        }
    }

    private int UpgradeIndex(int length)
    {
        return Mathf.Clamp(Level - 1, 0, length - 1);
    }

    public void updateSkillValues()
    {
        SkillPower = ValueAtLevel(BallData.PowerLevelString, Level);
        SkillAccuracy = ValueAtLevel(BallData.AccuracyLevelString, Level);
        SkillCurve = ValueAtLevel(BallData.CurveLevelString, Level);
    }

    /// <summary>
    /// The value a per-level table gives at a level (level 1 is the first entry); 0 below level 1,
    /// the last entry above the table.
    /// </summary>
    private static int ValueAtLevel(int[] table, int level)
    {
        if (table == null || table.Length == 0 || level <= 0)
        {
            return 0;
        }
        return table[Mathf.Min(level, table.Length) - 1];
    }

    public int NextUpgradePower(int extraLevels)
    {
        return ValueAtLevel(BallData.PowerLevelString, Level + 1 + extraLevels);
    }

    public int NextUpgradeAccuracy(int extraLevels)
    {
        return ValueAtLevel(BallData.AccuracyLevelString, Level + 1 + extraLevels);
    }

    public int NextUpgradeCurve(int extraLevels)
    {
        return ValueAtLevel(BallData.CurveLevelString, Level + 1 + extraLevels);
    }

    public int getStatsSum()
    {
        return SkillPower + SkillAccuracy + SkillCurve;
    }

    public int getCurrentLevel()
    {
        return Level;
    }

    public int getQuantity(bool previous)
    {
        return previous ? PrevQuantity : Quantity;
    }

    /// <summary>
    /// The cards needed to reach the level after the current one (plus extraLevels).
    /// </summary>
    public int getQuantityForTheNextLevel(int extraLevels)
    {
        return ValueAtLevel(BallData.levelValueList, Level + 1 + extraLevels);
    }

    public bool IsUnLoked()
    {
        return Level > 0;
    }

    public bool IsOwned()
    {
        return Level > 0 || Quantity > 0;
    }

    /// <summary>
    /// Owned, below its top level, with the cards for the next level and the currency to pay it.
    /// </summary>
    public bool CanLevelUp()
    {
        if (!IsUnLoked() || Level >= BallData.MaxLevel || Quantity < getQuantityForTheNextLevel(0))
        {
            return false;
        }
        return PlayerData.Instance == null || PlayerData.Instance.CanAfford(CostType, UpgradeCost);
    }

    public Sprite GetBallIconForUi()
    {
        BallsCustomizationDataManager looks = Manager<BallsCustomizationDataManager>.Get();
        BallCustomizationModelSO look = looks != null ? looks.GetBallLook(ID) : null;
        return look != null ? look.guiSprite : null;
    }
}
