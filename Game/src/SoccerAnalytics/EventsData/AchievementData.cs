/*
 * Holds the fields of one achievement analytics event. OnAchieve and OnCollect overwrite all four
 * fields through Set, using the action "achieve" or "collect", and Clear returns them to empty
 * strings, zero and false.
 */
namespace SoccerAnalytics.EventsData
{
    public class AchievementData
    {
        public string achievementId = string.Empty;
        public string action = string.Empty;
        public int rewardAmount;
        public bool isHardCurrency;

        public void OnAchieve(string id, int amount, bool hardCurrency)
        {
            Set("achieve", id, amount, hardCurrency);
        }

        public void OnCollect(string id, int amount, bool hardCurrency)
        {
            Set("collect", id, amount, hardCurrency);
        }

        private void Set(string newAction, string id, int amount, bool hardCurrency)
        {
            action = newAction;
            achievementId = id;
            rewardAmount = amount;
            isHardCurrency = hardCurrency;
        }

        public void Clear()
        {
            achievementId = string.Empty;
            action = string.Empty;
            rewardAmount = 0;
            isHardCurrency = false;
        }
    }
}
