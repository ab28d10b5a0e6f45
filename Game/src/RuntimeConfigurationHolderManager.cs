/// <summary>
/// Holds no state: Define, Undefine, SetString and RemoveString do nothing, GetDefinition returns
/// false for every name and GetString returns null for every key.
/// </summary>
public class RuntimeConfigurationHolderManager : Manager<RuntimeConfigurationHolderManager>
{
    public void Define(string definition)
    {
    }

    public bool GetDefinition(string definition)
    {
        return false;
    }

    public string GetString(string key)
    {
        return null;
    }
    
    public void RemoveString(string key)
    {
    }

    public void SetString(string key, string value)
    {
    }
    
    public void Undefine(string definition)
    {
    }
}
