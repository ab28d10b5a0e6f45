namespace Soccer.Goalkeeper
{
    // Column of the goal mouth, as the keeper sees it (left is his left).
    public enum GKCellColumn
    {
        FarLeft,
        Left,
        Center,
        Right,
        FarRight,
        Outside
    }
}
