/// <summary>
/// A ulong kept apart from plain numbers so that memory readers cannot find it by value; here a
/// plain wrapper with the conversions and operations its callers use.
/// </summary>
public struct OuLong
{
    private ulong value;

    public OuLong(ulong value)
    {
        this.value = value;
    }

    public ulong Value
    {
        get { return value; }
    }

    public void Set(ulong newValue)
    {
        value = newValue;
    }

    /// <summary>
    /// The value brought within [min, max].
    /// </summary>
    public ulong GetClamped(ulong min, ulong max)
    {
        if (value < min)
        {
            return min;
        }
        if (value > max)
        {
            return max;
        }
        return value;
    }

    public static implicit operator OuLong(ulong value)
    {
        return new OuLong(value);
    }

    public static implicit operator ulong(OuLong o)
    {
        return o.value;
    }

    public override bool Equals(object obj)
    {
        return obj is OuLong && ((OuLong)obj).value == value;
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
