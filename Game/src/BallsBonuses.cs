/*
 * Turns per-category ball bonus configuration into current bonus values and display data. Setup
 * stores the configuration and immediately calls UpdateBonuses. UpdateBonuses adds up the Level of
 * every ball that BallsManager lists for each category and converts that total into a clamped
 * value cached in ballBonusesValues. The getters read either the stored configuration (icons,
 * texts, step) or that cache, and return null or 0 when a category is missing. UpdateBonuses must
 * be called again whenever ball levels change, or the cached values fall behind.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallsBonuses : Manager<BallsBonuses> {

    [SerializeField]
    private Sprite[] perkIcons = null;
    private Dictionary<BallJsonData.BallCategory, BallCategoryBonus> allBonusesByCategory;
    /// <summary>
    /// Computed bonus per category, rebuilt by UpdateBonuses; a category without configuration gets
    /// no entry, so lookups for it return 0.
    /// </summary>
    private Dictionary<BallJsonData.BallCategory, float> ballBonusesValues = new Dictionary<BallJsonData.BallCategory, float>();

    /// <summary>
    /// Piecewise-linear bonus table: levels holds band thresholds, treated as ascending, and values
    /// holds the rate per level for each band. values needs one more entry than levels whenever the
    /// total level can reach the last threshold.
    /// </summary>
    public class BallCategoryBonus {
        public BallJsonData.BallCategory category;
        public float step = 0f;
        public float maxValue = 0f;
        public BallBonusType prize;
        public float[] levels;
        public float[] values;

        public BallCategoryBonus(BallJsonData.BallCategory category, float step, float maxValue, BallBonusType prize, float[] levels, float[] values) {
            this.category = category;
            this.step = step;
            this.maxValue = maxValue;
            this.prize = prize;
            this.levels = levels;
            this.values = values;
        }
    }
    public class BallBonusTexts {
        public string title;
        public string description;
        public string perk;
    }

    /// <summary>
    /// The integer value of each type indexes perkIcons, and its lower-case name forms the
    /// localization keys used by GetBallCategoryBonusTexts.
    /// </summary>
    public enum BallBonusType {
        none,
        coins,
        xp,
        loss,
        winnings
    }

    public BallsBonuses() { }

    /// <summary>
    /// Must run before UpdateBonuses, because UpdateBonuses reads allBonusesByCategory without a
    /// null check.
    /// </summary>
    public void Setup(Dictionary<BallJsonData.BallCategory, BallCategoryBonus> allBonusesByCategory) {
        this.allBonusesByCategory = allBonusesByCategory;
        UpdateBonuses();
    }

    public void UpdateBonuses() {
        if (ballBonusesValues == null) {
            ballBonusesValues = new Dictionary<BallJsonData.BallCategory, float>();
        } else {
            ballBonusesValues.Clear();
        }

        // Only category values 0 to 3 are examined; a configured category outside that range never
        // gets a computed value.
        for(int catInd = 0; catInd <= 3; ++catInd) {
            BallJsonData.BallCategory cat = (BallJsonData.BallCategory)catInd;
            if (!allBonusesByCategory.ContainsKey(cat)) {
                continue;
            }

            float currentBonusValue = 0f;

            int categoryLevel = 0;
            BallCategoryBonus bonus = allBonusesByCategory[cat];

            List<BallObj> itemsInCategory = Manager<BallsManager>.Get().GetBallListByCategory(cat);
            for (int i = 0; i < itemsInCategory.Count; ++i) {
                categoryLevel += itemsInCategory[i].Level;
            }

            // Walks the bands, adding width times rate for each band fully passed and the
            // remainder in the band that holds the total. Example with levels [10,20] and values
            // [1,2,3]: a total of 15 gives 10*1 + 5*2 = 20. A total of 25 gives 10*1 + 10*2 + 5*3
            // = 45, where the part past the last threshold uses values[i+1]. An empty levels array
            // leaves the value at 0.
            for (int i = 0; i < bonus.levels.Length; ++i) {
                if (categoryLevel < bonus.levels[i]) {
                    if (i == 0) {
                        float bonusForLevel = categoryLevel * bonus.values[i];
                        currentBonusValue += bonusForLevel;
                    } else {
                        float bonusForLevel = (categoryLevel - bonus.levels[i-1]) * bonus.values[i];
                        currentBonusValue += bonusForLevel;
                    }
                    break;
                } else if (i == bonus.levels.Length - 1) {
                    float bonusForLevel1 = (bonus.levels[i] - (i == 0 ? 0f : bonus.levels[i-1])) * bonus.values[i];
                    float bonusForLevel2 = (categoryLevel - bonus.levels[i]) * bonus.values[i+1];

                    currentBonusValue += bonusForLevel1;
                    currentBonusValue += bonusForLevel2;
                } else {
                    float bonusForLevel = (bonus.levels[i] - (i == 0 ? 0f : bonus.levels[i-1])) * bonus.values[i];
                    currentBonusValue += bonusForLevel;
                }
            }

            // A non-negative maxValue keeps the bonus within 0 and max. A negative one keeps it
            // between max and 0, e.g. max -5 turns -8 into -5 and 3 into 0.
            if (bonus.maxValue >= 0) {
                ballBonusesValues[cat] = Mathf.Clamp(currentBonusValue, 0f, bonus.maxValue);
            } else if (bonus.maxValue <= 0) {
                ballBonusesValues[cat] = Mathf.Clamp(currentBonusValue, bonus.maxValue, 0f);
            }
        }
    }

    public BallCategoryBonus GetBallCategoryBonusDescription(BallJsonData.BallCategory category) {
        if (allBonusesByCategory == null || !allBonusesByCategory.ContainsKey(category)) {
            return null;
        }
        return allBonusesByCategory[category];
    }

    public Sprite GetBallCategoryBonusSprite(BallJsonData.BallCategory category) {
        if (allBonusesByCategory == null || !allBonusesByCategory.ContainsKey(category)) {
            return null;
        }
        // perkIcons must follow BallBonusType order, so none uses index 0 and coins index 1; an
        // array too short for the index yields null.
        int prizeIndex = (int)allBonusesByCategory[category].prize;
        if (perkIcons == null || perkIcons.Length <= prizeIndex) {
            return null;
        }

        return perkIcons[prizeIndex];
    }

    public float GetBallCategoryBonusValue(BallJsonData.BallCategory category) {
        if (ballBonusesValues == null || !ballBonusesValues.ContainsKey(category)) {
            return 0f;
        }
        return ballBonusesValues[category];
    }

    public float GetBallBonusValueByType(BallBonusType bonusType) {
        if (bonusType == BallBonusType.none || allBonusesByCategory == null || ballBonusesValues == null) {
            return 0f;
        }
        // Returns the first category, in dictionary enumeration order, whose prize matches; if
        // several categories share a type, only one value is reported.
        foreach (KeyValuePair<BallJsonData.BallCategory, BallCategoryBonus> pair in allBonusesByCategory) {
            if (pair.Value.prize == bonusType && ballBonusesValues.ContainsKey(pair.Value.category)) {
                return ballBonusesValues[pair.Value.category];
            }
        }
        return 0f;
    }

    public BallBonusTexts GetBallCategoryBonusTexts(BallJsonData.BallCategory category) {
        if (allBonusesByCategory == null || !allBonusesByCategory.ContainsKey(category) || ballBonusesValues == null || !ballBonusesValues.ContainsKey(category)) {
            return null;
        }
        BallCategoryBonus catBonusJSON = allBonusesByCategory[category];
        float catBonusValue = ballBonusesValues[category];
        BallBonusTexts bonusesTexts = new BallBonusTexts();
        bonusesTexts.perk = LocalizationManager.Instance.GetLocaleString("balls_" + catBonusJSON.prize.ToString().ToLower() + "_bonus");
        // The value replaces the $ placeholder and every hyphen is then removed, so a value of -5
        // displays as 5.
        bonusesTexts.perk = bonusesTexts.perk.Replace("$", catBonusValue.ToString()).Replace("-", string.Empty);
        bonusesTexts.description = LocalizationManager.Instance.GetLocaleString("balls_" + catBonusJSON.prize.ToString().ToLower() + "_bonus_descr");
        // The description shows the configured step rather than the current value.
        bonusesTexts.description = bonusesTexts.description.Replace("$", catBonusJSON.step.ToString());
        bonusesTexts.title = LocalizationManager.Instance.GetLocaleString("balls_" + catBonusJSON.prize.ToString().ToLower() + "_bonus_title");

        return bonusesTexts;
    }
}
