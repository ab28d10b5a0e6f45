/// <summary>
/// Constant aliases for the two LuckyShotData wind directions, usable where a compile-time constant
/// is required.
/// </summary>
public static class LuckyShotWindDirection
{
    public const LuckyShotData.WindDirection LeftToRight = LuckyShotData.WindDirection.LeftToRight;
    public const LuckyShotData.WindDirection RightToLeft = LuckyShotData.WindDirection.RightToLeft;
}
