public static class StringExtensions
{
    /// <summary>The text with its first letter upper-cased, the rest as it is.</summary>
    public static string Capitalize(this string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return text.Substring(0, 1).ToUpper() + text.Substring(1);
    }

    /// <summary>
    /// Splits the text at separator; with trim, each part is trimmed and empty parts are left out.
    /// </summary>
    public static System.Collections.Generic.List<string> GetStringsFromCSV(this string text, char separator, bool trim)
    {
        System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
        if (string.IsNullOrEmpty(text))
        {
            return result;
        }
        string[] parts = text.Split(separator);
        for (int i = 0; i < parts.Length; i++)
        {
            string part = trim ? parts[i].Trim() : parts[i];
            if (!trim || part.Length > 0)
            {
                result.Add(part);
            }
        }
        return result;
    }
}
