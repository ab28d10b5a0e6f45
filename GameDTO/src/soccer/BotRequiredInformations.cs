namespace soccer
{
    /// <summary>
    /// What the client knows of a bot opponent after a match, from which a bot profile is made up.
    /// </summary>
    public class BotRequiredInformations
    {
        public string botName;
        public string botId;
        public int botLevel;
        public string botCountryCode;
        public int botLastMatchScore;
        public global::Soccer.Soccer.AISkillLevel botDifficulty;
        public int ballId;
    }
}
