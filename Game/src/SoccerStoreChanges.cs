/*
 * Loads from PlayerPrefs a comma-separated list of promo ids that have official-kit store changes,
 * and serves that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoccerStoreChanges : MonoBehaviour
{
    public static SoccerStoreChanges Instance { get; private set; }

    private readonly List<string> promoIdsWithChangesForOfficialKits = new List<string>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void RefreshReplacements()
    {
        // The list is cleared first, so a missing or empty stored value leaves no stale ids.
        promoIdsWithChangesForOfficialKits.Clear();
        string stored = PlayerPrefs.GetString("store_changes_official_kits", string.Empty);
        if (stored == string.Empty)
        {
            return;
        }
        string[] ids = stored.Split(',');
        for (int i = 0; i < ids.Length; i++)
        {
            // Empty pieces are dropped: "a,,b," gives a and b.
            if (ids[i].Length > 0)
            {
                promoIdsWithChangesForOfficialKits.Add(ids[i]);
            }
        }
    }

    public List<string> GetPromoIdsWithStoreChangesForOfficialKits()
    {
        // The list itself is returned, so the next RefreshReplacements changes what callers
        // already hold.
        return promoIdsWithChangesForOfficialKits;
    }
}
