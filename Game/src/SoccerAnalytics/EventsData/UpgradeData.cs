/*
 * Describes the latest stat or ball upgrade. Both public methods pass through Set with the type
 * label "stat" or "ball", and each call overwrites every field.
 */
namespace SoccerAnalytics.EventsData
{
    public class UpgradeData
    {
        public string upgradeType = string.Empty;
        public int id;
        /// <summary>
        /// ParametersBuilder.Upgrade maps this to "cash" when true and "coins" when false.
        /// </summary>
        public bool isHardCurrency;
        public int cost;

        public void OnUpgradeStat(int statId, bool hardCurrency, int upgradeCost)
        {
            Set("stat", statId, hardCurrency, upgradeCost);
        }

        public void OnUpgradeBall(int ballId, bool hardCurrency, int upgradeCost)
        {
            Set("ball", ballId, hardCurrency, upgradeCost);
        }

        private void Set(string type, int itemId, bool hardCurrency, int upgradeCost)
        {
            upgradeType = type;
            id = itemId;
            isHardCurrency = hardCurrency;
            cost = upgradeCost;
        }
    }
}
