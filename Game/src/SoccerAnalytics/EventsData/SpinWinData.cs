/*
 * Holds the state of one spin-and-win offer for ParametersBuilder.SpinWin. Placement is set
 * separately, a received prize sets action to "spin" along with its details, and a dismissal sets
 * action to "dismiss".
 */
namespace SoccerAnalytics.EventsData
{
    public class SpinWinData
    {
        public string placement = string.Empty;
        public string action = string.Empty;
        public bool isGoldSpin;
        public string prizeType = string.Empty;
        public int prizeAmount;
        public bool isDone;

        public void Clear()
        {
            placement = string.Empty;
            action = string.Empty;
            isGoldSpin = false;
            prizeType = string.Empty;
            prizeAmount = 0;
            isDone = false;
        }

        public void SetPlacement(string newPlacement)
        {
            placement = newPlacement;
        }

        public void OnSpinAndWinReceived(bool gold, string type, int amount)
        {
            action = "spin";
            isGoldSpin = gold;
            prizeType = type;
            prizeAmount = amount;
        }

        public void OnSpinAndWinDone()
        {
            isDone = true;
        }

        public void OnSpinAndWinDismissed()
        {
            // Only action changes, so prize fields from an earlier OnSpinAndWinReceived stay until
            // Clear; whichever of the two calls ran last decides action.
            action = "dismiss";
        }
    }
}
