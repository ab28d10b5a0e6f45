using System;

/// <summary>
/// The characters an item can be worn by. Male and Female are the older names of the striker and
/// the goalkeeper and stand for the same flags.
/// </summary>
[Flags]
public enum CharacterFilterFlag
{
    None = 0,
    Striker = 1,
    Goalkeeper = 2,
    Male = Striker,
    Female = Goalkeeper,
    All = Striker | Goalkeeper
}
