using System.Collections.Generic;

/// <summary>
/// The key-value map the server sends with the session state; configuration entries keyed by a
/// map name read the value stored under that name.
/// </summary>
public class KVMapHolderManager : Manager<KVMapHolderManager>
{
    private readonly Dictionary<string, string> values = new Dictionary<string, string>();

    public void RegisterKeyValues(IEnumerable<soccer.kv_map> keyValues)
    {
        values.Clear();
        if (keyValues == null)
        {
            return;
        }
        foreach (soccer.kv_map entry in keyValues)
        {
            if (entry != null && !string.IsNullOrEmpty(entry.key))
            {
                values[entry.key] = entry.value;
            }
        }
    }

    public void SetValueForKey(string key, string value)
    {
        values[key] = value;
    }

    public string GetValueForKey(string key)
    {
        string value;
        if (key != null && values.TryGetValue(key, out value))
        {
            return value;
        }
        return null;
    }
}
