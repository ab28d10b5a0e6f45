/*
 * Compares floats within a fixed absolute tolerance of 0.0001, so 1.00005 counts as equal to 1.
 */
using UnityEngine;

public static class FloatExtensions
{
    private const float Tolerance = 0.0001f;

    public static bool AlmostEqual(this float value, float other)
    {
        return Mathf.Abs(value - other) < Tolerance;
    }

    public static bool AlmostZero(this float value)
    {
        return Mathf.Abs(value) < Tolerance;
    }
}
