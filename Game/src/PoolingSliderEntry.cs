using UnityEngine;

/// <summary>
/// A row a PoolingScroller reuses: SetValues fills it with the item at an index of the data.
/// </summary>
public abstract class PoolingSliderEntry : MonoBehaviour
{
    public int Index { get; protected set; }

    public abstract void SetValues(object obj, int index);
}
