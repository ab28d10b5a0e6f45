using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vertical list that scrolls by whole items: its content's children are the item pool, the
/// scroll position is an item index (fractional while dragging), and with snapping on it settles
/// on the nearest item. When the item at the top changes, the owner hears
/// Signal_OnActualItemChanged(index).
/// </summary>
public class ScrollerController : MonoBehaviour
{
    public GameObject scrollerContent;

    public float itemSize = 100f;

    public float itemsSpace = 10f;

    public int offset;

    public bool snappingOn = true;

    public bool disactivateItemsOutOfScroll;

    public float snapSpeed = 10f;

    private readonly List<GameObject> pool = new List<GameObject>();

    private bool poolCollected;

    private int itemsCount;

    private float position;

    private float minDragIdx;

    private float maxDragIdx;

    private int actualItemIdx = -1;

    public int ItemsCount
    {
        get { return itemsCount; }
    }

    public float Position
    {
        get { return position; }
    }

    public List<GameObject> ItemsPool()
    {
        CollectPool();
        return pool;
    }

    /// <summary>The items in the content now: those parked out of it since the last Init are no longer counted.</summary>
    public int ItemsPoolSize()
    {
        poolCollected = false;
        CollectPool();
        return pool.Count;
    }

    public GameObject GetItemFromPool(int idx, bool activate)
    {
        CollectPool();
        if (idx < 0 || idx >= pool.Count)
        {
            return null;
        }
        GameObject item = pool[idx];
        if (activate)
        {
            item.SetActive(true);
        }
        return item;
    }

    public void DeattachChild(int idx)
    {
        CollectPool();
        if (idx < 0 || idx >= pool.Count)
        {
            return;
        }
        GameObject item = pool[idx];
        pool.RemoveAt(idx);
        item.transform.SetParent(null, false);
        Destroy(item);
    }

    /// <summary>
    /// Takes the content's children as the pool again, for a list of count items, scrolled to
    /// startIdx.
    /// </summary>
    public void Init(int count, int startIdx)
    {
        poolCollected = false;
        CollectPool();
        itemsCount = count;
        minDragIdx = 0f;
        maxDragIdx = Mathf.Max(0, count - 1);
        actualItemIdx = -1;
        SetScrollActualItemIdx(startIdx);
    }

    public void SetupMinMaxDragIdx(float min, float max)
    {
        minDragIdx = min;
        maxDragIdx = max;
    }

    /// <summary>
    /// Scrolls to the item and tells the owner its index, even when it was already the top item.
    /// </summary>
    public void SetScrollActualItemIdx(int idx)
    {
        position = Mathf.Clamp(idx, Mathf.Max(0f, minDragIdx), Mathf.Max(0f, maxDragIdx));
        actualItemIdx = -1;
        ApplyPosition();
    }

    public int GetActualItemIdx()
    {
        return Mathf.Max(0, actualItemIdx);
    }

    public Vector3 IdxToLocalPosition(float idx)
    {
        return new Vector3(0f, offset - idx * (itemSize + itemsSpace), 0f);
    }

    /// <summary>
    /// Moves the list by a drag of the given height (positive moves the items up).
    /// </summary>
    public void Drag(float delta)
    {
        position = Mathf.Clamp(position + delta / (itemSize + itemsSpace), minDragIdx, maxDragIdx);
        ApplyPosition();
    }

    private void Update()
    {
        if (!snappingOn)
        {
            return;
        }
        float target = Mathf.Clamp(Mathf.Round(position), Mathf.Max(0f, minDragIdx), Mathf.Max(0f, maxDragIdx));
        if (!Mathf.Approximately(target, position))
        {
            position = Mathf.Lerp(position, target, Mathf.Clamp01(Time.unscaledDeltaTime * snapSpeed));
            if (Mathf.Abs(position - target) < 0.001f)
            {
                position = target;
            }
            ApplyPosition();
        }
    }

    private void CollectPool()
    {
        if (poolCollected && pool.Count > 0)
        {
            return;
        }
        pool.Clear();
        Transform content = scrollerContent != null ? scrollerContent.transform : transform;
        foreach (Transform child in content)
        {
            pool.Add(child.gameObject);
        }
        poolCollected = true;
    }

    private void ApplyPosition()
    {
        if (scrollerContent != null)
        {
            scrollerContent.transform.localPosition = new Vector3(scrollerContent.transform.localPosition.x, position * (itemSize + itemsSpace), scrollerContent.transform.localPosition.z);
        }
        if (disactivateItemsOutOfScroll)
        {
            for (int i = 0; i < pool.Count; i++)
            {
                float y = pool[i].transform.localPosition.y + position * (itemSize + itemsSpace);
                pool[i].SetActive(Mathf.Abs(y - offset) <= (itemSize + itemsSpace) * (itemsCount + 1));
            }
        }
        int idx = Mathf.RoundToInt(position);
        if (idx != actualItemIdx)
        {
            actualItemIdx = idx;
            SendMessageUpwards("Signal_OnActualItemChanged", idx, SendMessageOptions.DontRequireReceiver);
        }
    }
}
