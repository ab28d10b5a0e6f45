/// <summary>
/// Pairs a target type with two point values, innerPoints and outerPoints.
/// </summary>
public class TargetData
{
    public Soccer.Targets.TargetType type;
    public int innerPoints;
    public int outerPoints;
}
