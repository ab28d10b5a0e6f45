public class SpinAndWinData
{
    public class SpinPrize
    {
        public string type;
        public int amount;
        public int cat;
    }

    /// <summary>
    /// A wheel category's row of the distribution: the game server draws the category with option1Chance percent.
    /// </summary>
    public class SpinPrizeProbability
    {
        public int option1;
        public int option2;
        public int option1Chance;
    }
}
