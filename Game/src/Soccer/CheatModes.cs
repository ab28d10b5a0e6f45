namespace Soccer
{
    // Who the debug cheat helps: the striker, the goalkeeper or both.
    public enum CheatModes
    {
        Striker,
        GoalKeeper,
        Both
    }
}
