/// <summary>
/// Five frequency levels, ordered from Never (0) to Always (4).
/// </summary>
public enum Rate
{
    Never,
    Rarely,
    Sometimes,
    Often,
    Always
}
