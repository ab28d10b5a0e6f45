using UnityEngine;

// Builds the rich text tags of the UI and the log (<b>, <color=#rrggbb> ...).
public static class RichTextTag
{
    public const string Bold = "b";
    public const string Italic = "i";

    public static string Color(Color color)
    {
        return "color=#" + ColorUtility.ToHtmlStringRGB(color);
    }

    public static string Size(int size)
    {
        return "size=" + size;
    }

    // Wraps text in the tags, the first one outermost.
    public static string AddRichTextTags(string text, params string[] tags)
    {
        string result = text;
        for (int i = tags.Length - 1; i >= 0; --i)
        {
            string tag = tags[i];
            int eq = tag.IndexOf('=');
            string name = eq >= 0 ? tag.Substring(0, eq) : tag;
            result = "<" + tag + ">" + result + "</" + name + ">";
        }
        return result;
    }
}
