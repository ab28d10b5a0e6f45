/*
 * Holds one named value together with its Type; the constructor only stores the three arguments.
 */
using System;

public class TypedParameter
{
    public string name;
    public Type type;
    public object value;

    public TypedParameter(string name, Type type, object value)
    {
        this.name = name;
        this.type = type;
        this.value = value;
    }
}
