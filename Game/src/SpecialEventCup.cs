/// <summary>
/// The cup a special event stage awards; None means the stage has no cup.
/// </summary>
public enum SpecialEventCup
{
    None,
    Bronze,
    Silver,
    Gold
}
