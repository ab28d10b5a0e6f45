using System;
using UnityEngine;

public static class GameUtils
{
    /// <summary>
    /// The outermost Canvas above the transform, the one whose size and scale factor the UI uses.
    /// </summary>
    public static Canvas GetCanvas(this Transform transform)
    {
        Canvas canvas = null;
        for (Transform current = transform; current != null; current = current.parent)
        {
            Canvas found = current.GetComponent<Canvas>();
            if (found != null)
            {
                canvas = found;
            }
        }
        return canvas;
    }

    /// <summary>
    /// Sets the distances of the edges from their anchors; an infinite value keeps that edge.
    /// </summary>
    public static void SetRectTransform(this RectTransform rectTransform, float top, float bottom, float left, float right)
    {
        Vector2 offsetMin = rectTransform.offsetMin;
        Vector2 offsetMax = rectTransform.offsetMax;
        if (!float.IsInfinity(top))
        {
            offsetMax.y = -top;
        }
        if (!float.IsInfinity(bottom))
        {
            offsetMin.y = bottom;
        }
        if (!float.IsInfinity(left))
        {
            offsetMin.x = left;
        }
        if (!float.IsInfinity(right))
        {
            offsetMax.x = -right;
        }
        rectTransform.offsetMin = offsetMin;
        rectTransform.offsetMax = offsetMax;
    }

    /// <summary>
    /// Destroys the whole subtree below parent, deepest objects first; parent itself stays.
    /// </summary>
    public static void DestroyChildrenRecursive(Transform parent, bool immediate = false)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            DestroyChildrenRecursive(child, immediate);
            if (immediate)
            {
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            }
            else
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Puts the objects back in the pose of the first frame of the default clip.
    /// </summary>
    public static void Reset(Animation animation)
    {
        if (animation.clip != null)
        {
            animation.clip.SampleAnimation(animation.gameObject, 0);
        }
    }

    public static DateTime GetDateTimeFromUnixMillisecondsTimestamp(ulong milliseconds)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
    }

    public static double GetUnixMillisecondsTimestampFromDateTime(DateTime dateTime)
    {
        return (dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
    }

    /// <summary>
    /// The most coins the wallet shows; above it (or wrapped below zero by an int cast) the bar
    /// shows this value with a "+".
    /// </summary>
    public const int MAX_SHOWN_CURRENCY = 999999999;

    public static bool IsCurrencyOver(long amount)
    {
        return amount < 0 || amount > MAX_SHOWN_CURRENCY;
    }

    public static bool IsCurrencyOver(ulong amount)
    {
        return amount > MAX_SHOWN_CURRENCY;
    }

    public static int CurrencyTrim(long amount)
    {
        return IsCurrencyOver(amount) ? MAX_SHOWN_CURRENCY : (int)amount;
    }

    public static int CurrencyTrim(ulong amount)
    {
        return IsCurrencyOver(amount) ? MAX_SHOWN_CURRENCY : (int)amount;
    }

    /// <summary>
    /// The text before the last occurrence of separator; the whole text when it has none.
    /// </summary>
    public static string GetSubstringBeforeLastOcurrenceOf(string text, string separator)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(separator))
        {
            return text;
        }
        int index = text.LastIndexOf(separator, StringComparison.Ordinal);
        return index < 0 ? text : text.Substring(0, index);
    }

    /// <summary>
    /// The MD5 of the UTF-8 text as 32 lowercase hex digits.
    /// </summary>
    public static string Md5Sum(string text)
    {
        byte[] hash;
        using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
        System.Text.StringBuilder builder = new System.Text.StringBuilder(hash.Length * 2);
        for (int i = 0; i < hash.Length; i++)
        {
            builder.Append(hash[i].ToString("x2"));
        }
        return builder.ToString();
    }

    /// <summary>
    /// The first descendant of parent with the name, searching each child's subtree in order;
    /// null when there is none.
    /// </summary>
    public static Transform FindChildRecursive(Transform parent, string name)
    {
        if (parent == null || name == null)
        {
            return null;
        }
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChildRecursive(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void Shuffle<T>(System.Collections.Generic.IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }

    /// <summary>The local date and time of a count of seconds since 1970-01-01 UTC.</summary>
    public static System.DateTime GetDateTimeFromUnixTimestamp(long seconds)
    {
        return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
    }

    /// <summary>Deactivates every direct child of the transform.</summary>
    public static void DeactivateChildren(Transform parent)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>Activates the direct child with the given name, if there is one.</summary>
    public static void ActivateChild(Transform parent, string childName)
    {
        Transform child = parent.Find(childName);
        if (child != null)
        {
            child.gameObject.SetActive(true);
        }
    }

    /// <summary>Whole calendar days from one date to the other (negative when to is earlier).</summary>
    public static int ComputeDayPassed(System.DateTime from, System.DateTime to)
    {
        return (int)(to.Date - from.Date).TotalDays;
    }

    /// <summary>
    /// Whether a screen point lies on the UI, so a touch there is the UI's and not the game's.
    /// </summary>
    public static bool IsPointerOverUIObject(Vector2 screenPosition)
    {
        UnityEngine.EventSystems.EventSystem eventSystem = UnityEngine.EventSystems.EventSystem.current;
        return eventSystem != null && eventSystem.IsPointerOverGameObject();
    }
}
