namespace Soccer.Targets
{
    // The ring of a target a ball went through.
    public enum TargetPart
    {
        Inner,
        Outer,
        Border
    }
}
