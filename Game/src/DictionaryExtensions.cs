using System.Collections.Generic;

/// <summary>
/// Helpers for dictionaries that hold a list of values per key.
/// </summary>
public static class DictionaryExtensions
{
    /// <summary>
    /// Adds value to the list under key, making the list when the key is new; with unique, a value
    /// already in the list is not added again.
    /// </summary>
    public static void AddElement<TKey, TValue>(this Dictionary<TKey, List<TValue>> dictionary, TKey key, TValue value, bool unique)
    {
        List<TValue> list;
        if (!dictionary.TryGetValue(key, out list))
        {
            list = new List<TValue>();
            dictionary.Add(key, list);
        }
        if (!unique || !list.Contains(value))
        {
            list.Add(value);
        }
    }

    /// <summary>
    /// Takes the first value under key out of its list; the key goes when its list is left empty.
    /// </summary>
    public static TValue DequeueElement<TKey, TValue>(this Dictionary<TKey, List<TValue>> dictionary, TKey key)
    {
        List<TValue> list = dictionary[key];
        TValue value = list[0];
        list.RemoveAt(0);
        if (list.Count == 0)
        {
            dictionary.Remove(key);
        }
        return value;
    }
}
