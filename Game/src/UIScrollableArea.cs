using UnityEngine;

/// <summary>
/// One section of a UIRoyaleScroller. The scroller creates it from a prefab, then calls
/// OnInstantiate and OnShow with a rising phase, one phase a frame, until each returns true.
/// </summary>
public abstract class UIScrollableArea : MonoBehaviour
{
    protected float scrollAnchor = 0.5f;

    public string AreaName { get; set; }

    public float ScrollAnchor
    {
        get { return scrollAnchor; }
    }

    public abstract void OnCreate(object data, UIRoyaleScroller royaleScrollerReference);

    public abstract bool OnInstantiate(int phase);

    public abstract bool OnShow(int phase = 0);

    public abstract void OnHide();

    public abstract void OnScroll(float from, float to);

    public abstract void OnRefreshData(object data);

    public abstract void OnDestroy();
}
