public class SpinAndWinData
{
    public class SpinPrize
    {
        public string type;
        public int amount;
        public int cat;
    }

    /// <summary>
    /// A wheel category gives option1 with option1Chance percent, else option2.
    /// </summary>
    public class SpinPrizeProbability
    {
        public int option1;
        public int option2;
        public int option1Chance;
    }
}
