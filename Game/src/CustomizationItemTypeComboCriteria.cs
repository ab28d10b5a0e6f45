/// <summary>
/// How items of one type combine when more than one is equipped: Single keeps one, Exclusive keeps
/// one and takes off the others, Multiple lets several be worn together.
/// </summary>
public enum CustomizationItemTypeComboCriteria
{
    Single = 0,
    Exclusive = 1,
    Multiple = 2
}
