/*
 * Shows a long list with no more instances than visibleEntries. Populate sizes the content to
 * entryHeight per item and grows the pool of entry instances as needed. Refresh then gives pooled
 * entry i the item at firstIndex + i and places it at that item's height. ScrollToIndex moves
 * firstIndex and repeats that assignment. Spare entries are hidden rather than destroyed. Only
 * Clear destroys them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List that keeps only as many entries as fit its viewport and refills them with the data items
/// their position shows as the list scrolls.
/// </summary>
public class PoolingScroller : MonoBehaviour
{
    public PoolingSliderEntry entryPrefab;

    public RectTransform content;

    /// <summary>
    /// The vertical slot of one item. The content is entryHeight times count tall.
    /// </summary>
    public float entryHeight = 100f;

    /// <summary>
    /// Caps the pool size.
    /// </summary>
    public int visibleEntries = 8;

    private readonly List<PoolingSliderEntry> pool = new List<PoolingSliderEntry>();

    private List<object> data = new List<object>();

    /// <summary>
    /// Example: itemCount 50 with 30 data items gives 30, so indexing never runs past data.
    /// </summary>
    private int count;

    /// <summary>
    /// The data index shown by the first pooled entry.
    /// </summary>
    private int firstIndex;

    public int Count
    {
        get { return count; }
    }

    public int FirstIndex
    {
        get { return firstIndex; }
    }

    public IList<PoolingSliderEntry> Entries
    {
        get { return pool; }
    }

    public void Populate(List<object> items, int itemCount)
    {
        data = items ?? new List<object>();
        count = Mathf.Min(itemCount, data.Count);
        if (content != null)
        {
            content.sizeDelta = new Vector2(content.sizeDelta.x, entryHeight * count);
        }
        int needed = Mathf.Min(count, visibleEntries);
        Transform parent = content != null ? (Transform)content : transform;
        // The pool only grows. Entries left over from a larger list are hidden by Refresh.
        while (pool.Count < needed && entryPrefab != null)
        {
            pool.Add(Object.Instantiate(entryPrefab, parent, false));
        }
        // Every Populate starts back at the top.
        firstIndex = 0;
        Refresh();
    }

    public void Clear()
    {
        foreach (PoolingSliderEntry entry in pool)
        {
            if (entry != null)
            {
                Destroy(entry.gameObject);
            }
        }
        pool.Clear();
        data = new List<object>();
        count = 0;
        firstIndex = 0;
    }

    public void ScrollToIndex(int index)
    {
        // Clamps so the last page stays full. With 30 items and 8 entries the highest first index
        // is 22. With fewer items than entries it is 0.
        firstIndex = Mathf.Clamp(index, 0, Mathf.Max(0, count - pool.Count));
        Refresh();
    }

    private void Refresh()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            int index = firstIndex + i;
            PoolingSliderEntry entry = pool[i];
            bool used = index < count;
            // Entries past the last item are deactivated.
            entry.gameObject.SetActive(used);
            if (used)
            {
                entry.SetValues(data[index], index);
                RectTransform rect = entry.GetComponent<RectTransform>();
                if (rect != null)
                {
                    // Places the item by its data index: index 3 at height 100 gives y = -300.
                    rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -entryHeight * index);
                }
            }
        }
    }
}
