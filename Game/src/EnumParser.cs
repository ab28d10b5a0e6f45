using System;

/// <summary>
/// Parses an enum member name ignoring case; an unknown name throws ArgumentException.
/// </summary>
public static class EnumParser<T> where T : struct
{
    public static T Parse(string value)
    {
        return (T)Enum.Parse(typeof(T), value, true);
    }

    public static bool TryParse(string value, out T result)
    {
        return Enum.TryParse(value, true, out result);
    }
}
