/// <summary>
/// An int kept apart from plain ints so that memory readers cannot find it by value; here a plain
/// wrapper with the conversions and operations its callers use.
/// </summary>
public struct OInt
{
    private int value;

    public OInt(int value)
    {
        this.value = value;
    }

    public int Value
    {
        get { return value; }
    }

    public void Set(int newValue)
    {
        value = newValue;
    }

    public void Add(int amount)
    {
        value += amount;
    }

    public static implicit operator OInt(int value)
    {
        return new OInt(value);
    }

    public static implicit operator int(OInt o)
    {
        return o.value;
    }

    public override bool Equals(object obj)
    {
        return obj is OInt && ((OInt)obj).value == value;
    }

    public override int GetHashCode()
    {
        return value.GetHashCode();
    }

    public override string ToString()
    {
        return value.ToString();
    }
}
