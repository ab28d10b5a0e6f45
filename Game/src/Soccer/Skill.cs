namespace Soccer
{
    /// <summary>
    /// A player skill: its configuration, its level and the upgrade cards the player holds.
    /// </summary>
    public class Skill
    {
        public SkillData SkillData { get; private set; }
        public int Quantity { get; set; }
        public int Level { get; set; }

        public Skill(SkillData skillData, int quantity, int level)
        {
            SkillData = skillData;
            Quantity = quantity;
            Level = level;
        }

        public int ID
        {
            get { return SkillData.ID; }
        }

        public SkillTypes Type
        {
            get { return SkillData.Type; }
        }

        public int Value
        {
            get { return SkillData.GetValueAtLevel(Level); }
        }

        public bool IsMaxLevel
        {
            get { return Level >= SkillData.MaxLevel; }
        }

        /// <summary>
        /// The upgrade price of the next level from the skill's product price list, or -1 at the
        /// top level.
        /// </summary>
        public int NextLevelPrice
        {
            get
            {
                if (IsMaxLevel || SkillData.ProductData == null || SkillData.ProductData.priceList == null || SkillData.ProductData.priceList.Length == 0)
                {
                    return -1;
                }
                int[] prices = SkillData.ProductData.priceList;
                return prices[System.Math.Min(Level - 1 < 0 ? 0 : Level - 1, prices.Length - 1)];
            }
        }

        public bool CanUpgrade
        {
            get { return !IsMaxLevel && Quantity > 0; }
        }
    }
}
