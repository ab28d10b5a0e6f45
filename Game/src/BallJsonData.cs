/// <summary>
/// Configuration record of a ball: ids, tag, category, unlock level, per-level stat tables, upgrade
/// costs and client limits. It adds helpers for the ball's level count and translated name.
/// </summary>
public class BallJsonData
{
    public enum BallCategory
    {
        standard,
        premium,
        vip,
        legendary,
        common
    }

    public int id;
    public int QuantityId;
    public int UpgradePurchaseId;
    public string Tag;
    public BallCategory category;
    public int levelToUnlock;
    public int[] AccuracyLevelString;
    public int[] CurveLevelString;
    public int[] PowerLevelString;
    public int[] levelValueList;
    public int cardNumber;
    public int MinClientVersion;
    public OtherProductData productData;
    public int MinTier;
    public int[] UpgradeCosts;
    public string package;

    /// <summary>Number of levels, one per value of the level tables.</summary>
    public int MaxLevel
    {
        get
        {
            // levelValueList wins when it has entries; otherwise the accuracy table's length is
            // used, and 0 when neither exists.
            if (levelValueList != null && levelValueList.Length > 0)
            {
                return levelValueList.Length;
            }
            return AccuracyLevelString != null ? AccuracyLevelString.Length : 0;
        }
    }

    /// <summary>The translated name of the ball, texts "ball_&lt;tag&gt;".</summary>
    public string BallName
    {
        get
        {
            string key = "ball_" + Tag;
            // Without a localization manager the raw tag is shown.
            return LocalizationManager.Instance != null ? LocalizationManager.Instance.GetLocaleString(key) : Tag;
        }
    }

    public string TagToLower()
    {
        // A null tag stays null instead of throwing.
        return Tag == null ? null : Tag.ToLower();
    }
}
