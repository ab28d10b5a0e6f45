namespace soccer
{
    /// <summary>
    /// The customization data slots as the server numbers them.
    /// </summary>
    public static class PlayerCustomizationData
    {
        public static class DataSlot
        {
            public const int BALL = 1;
            public const int STRIKER = 2;
            public const int GOALKEEPER = 3;
        }
    }
}
