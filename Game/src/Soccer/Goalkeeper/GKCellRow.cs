/*
 * Goal rows low, middle and high, plus Outside.
 */
namespace Soccer.Goalkeeper
{
    public enum GKCellRow
    {
        Low,
        Middle,
        High,
        Outside
    }
}
