using System.Collections.Generic;

public static class ListExtensions
{
    public static T GetLastItem<T>(this List<T> list)
    {
        return list[list.Count - 1];
    }

    /// <summary>
    /// Inserts the item after every element that does not compare greater, keeping the list
    /// sorted by the type's default ordering.
    /// </summary>
    public static void InsertSort<T>(this List<T> list, T item)
    {
        Comparer<T> comparer = Comparer<T>.Default;
        int index = list.Count;
        while (index > 0 && comparer.Compare(list[index - 1], item) > 0)
        {
            index--;
        }
        list.Insert(index, item);
    }

    public static bool InsertIfNotPresent<T>(this List<T> list, T item)
    {
        if (list.Contains(item))
        {
            return false;
        }
        list.Add(item);
        return true;
    }

    /// <summary>
    /// A new list with the same elements (the elements themselves are not copied); null stays null.
    /// </summary>
    public static List<T> SoftClone<T>(this List<T> list)
    {
        return list != null ? new List<T>(list) : null;
    }

    public static List<T> SubList<T>(this List<T> list, int index, int count)
    {
        return list.GetRange(index, count);
    }

    /// <summary>
    /// The elements as text, joined by the separator; for example 3, 7 and "," give "3,7".
    /// </summary>
    public static string Log<T>(List<T> list, string separator)
    {
        if (list == null)
        {
            return string.Empty;
        }
        return string.Join(separator, list.ConvertAll(item => item == null ? string.Empty : item.ToString()).ToArray());
    }
}
