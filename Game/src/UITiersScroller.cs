/*
 * Lays out the tier cards of one gameplay type side by side and tracks the current card. Setup
 * destroys any old cards and spawns one card per tier at a fixed horizontal spacing. It then
 * selects the start card, clamped into range. Selecting a card shifts the content left by the same
 * spacing, so the chosen card sits at the origin. A static table keyed by gameplay type keeps the
 * selected index across pages, but only when SaveLastScrollerIdx is called.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Horizontal list of the tier cards of one gameplay type; remembers, per gameplay type, the
/// card last played so the list reopens on it.
/// </summary>
public class UITiersScroller : MonoBehaviour
{
    /// <summary>
    /// Shared by every scroller instance and kept for the whole session; a missing type reads as 0.
    /// </summary>
    private static readonly Dictionary<GameManager.GameplayTypes, int> lastIdx = new Dictionary<GameManager.GameplayTypes, int>();

    public UITierItem tierItemPrefab;

    public RectTransform content;

    /// <summary>
    /// The distance between card origins; the content offset uses the same value, so one step moves
    /// exactly one card.
    /// </summary>
    public float itemSpacing = 520f;

    private readonly List<UITierItem> items = new List<UITierItem>();

    private GameManager.GameplayTypes gameplayType;

    public int ActualIdx { get; private set; }

    public IList<UITierItem> Items
    {
        get { return items; }
    }

    public UITierItem ActualItem
    {
        get { return ActualIdx >= 0 && ActualIdx < items.Count ? items[ActualIdx] : null; }
    }

    public static int GetLastScrollerIdx(GameManager.GameplayTypes type)
    {
        int idx;
        return lastIdx.TryGetValue(type, out idx) ? idx : 0;
    }

    public void Setup(GameManager.GameplayTypes type, List<TierData> tiers, int startIdx)
    {
        Clear();
        gameplayType = type;
        // Cards go under the content rect when one is assigned, else under this object.
        Transform parent = content != null ? (Transform)content : transform;
        for (int i = 0; i < tiers.Count; i++)
        {
            UITierItem item = Instantiate(tierItemPrefab, parent, false);
            item.gameObject.SetActive(true);
            RectTransform rect = item.GetComponent<RectTransform>();
            if (rect != null)
            {
                rect.anchoredPosition = new Vector2(itemSpacing * i, 0f);
            }
            // Each card gets this scroller's object along with its tier.
            item.Setup(tiers[i], gameObject);
            items.Add(item);
        }
        // For example, a start index of 5 with 3 cards selects card 2. With no cards, the index
        // becomes 0 and nothing is selected.
        SetActualIdx(Mathf.Clamp(startIdx, 0, Mathf.Max(0, items.Count - 1)));
    }

    public void SetActualIdx(int idx)
    {
        if (items.Count == 0)
        {
            ActualIdx = 0;
            return;
        }
        idx = Mathf.Clamp(idx, 0, items.Count - 1);
        if (idx != ActualIdx)
        {
            // Every card is told of a change only when the index really moves. This happens before
            // ActualIdx is updated, so the cards still read the old index.
            foreach (UITierItem item in items)
            {
                item.OnScrollerActualItemChanged();
            }
        }
        ActualIdx = idx;
        if (content != null)
        {
            // For example, with a spacing of 520, index 2 moves the content to x = -1040 and keeps
            // its y.
            content.anchoredPosition = new Vector2(-itemSpacing * idx, content.anchoredPosition.y);
        }
    }

    public void Next()
    {
        // Next and Previous clamp at the ends, so at the last card Next keeps the same card.
        SetActualIdx(ActualIdx + 1);
    }

    public void Previous()
    {
        SetActualIdx(ActualIdx - 1);
    }

    public void SaveLastScrollerIdx()
    {
        lastIdx[gameplayType] = ActualIdx;
    }

    /// <summary>
    /// ActualIdx is not reset here; Setup sets it after rebuilding the cards.
    /// </summary>
    public void Clear()
    {
        foreach (UITierItem item in items)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        items.Clear();
    }
}
