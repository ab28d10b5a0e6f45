namespace Soccer.Targets
{
    // The colours of the targets, numbered as the server's target.type_enum.
    public enum TargetType
    {
        None = 0,
        Blue = 1,
        Red = 2,
        Yellow = 3,
        Purple = 4,
        Gold = 5
    }
}
