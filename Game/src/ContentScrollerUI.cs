/*
 * Setup fills the list at once when wait is zero or less or the object is inactive in the
 * hierarchy, since coroutines do not run on inactive objects; otherwise it fills after a delay. A
 * new Setup stops any delayed fill still waiting. Fill creates items from the prefab only past
 * those already made and hides the surplus, which stays in Items for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The balls panel's list: one ball item per ball, created from the prefab (reusing the items
/// already there) after the given wait.
/// </summary>
public class ContentScrollerUI : MonoBehaviour
{
    public UIBallItem itemPrefab;

    public Transform content;

    private readonly List<UIBallItem> items = new List<UIBallItem>();

    private Coroutine setupCoroutine;

    public IList<UIBallItem> Items
    {
        get { return items; }
    }

    public void Setup(List<BallObj> entries, float wait)
    {
        if (setupCoroutine != null)
        {
            StopCoroutine(setupCoroutine);
        }
        if (wait <= 0f || !gameObject.activeInHierarchy)
        {
            Fill(entries);
            return;
        }
        setupCoroutine = StartCoroutine(SetupAfter(entries, wait));
    }

    private IEnumerator SetupAfter(List<BallObj> entries, float wait)
    {
        yield return new WaitForSeconds(wait);
        setupCoroutine = null;
        Fill(entries);
    }

    private void Fill(List<BallObj> entries)
    {
        Transform parent = content != null ? content : transform;
        for (int i = 0; i < entries.Count; i++)
        {
            if (i >= items.Count)
            {
                if (itemPrefab == null)
                {
                    // Without a prefab, entries beyond the existing items get no item.
                    break;
                }
                items.Add(Instantiate(itemPrefab, parent, false));
            }
            items[i].gameObject.SetActive(true);
            items[i].Setup(entries[i]);
        }
        // With five items and three entries, items 3 and 4 are hidden.
        for (int i = entries.Count; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(false);
        }
    }

    public void UpdateAllChildren()
    {
        foreach (UIBallItem item in items)
        {
            // Only shown items refresh their status.
            if (item.gameObject.activeSelf)
            {
                item.SetupStatus();
            }
        }
    }

    public void DisableAllChildren()
    {
        foreach (UIBallItem item in items)
        {
            item.gameObject.SetActive(false);
        }
    }
}
