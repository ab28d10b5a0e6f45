/*
 * Builds a ranked list of country rows from the league manager's Countries list. While enabled,
 * the panel listens for OnLeaderboardUpdated and rebuilds on each raise. Refresh always discards
 * every row it made, then instantiates fresh copies of rowPrefab, filling their named child texts
 * and flag image.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The countries' ranking of the world championship league: one row per country (rank, flag,
/// points), refreshed when the league's leaderboard arrives.
/// </summary>
public class WclCountryRankPanel : MonoBehaviour
{
    public GameObject rowPrefab;

    public Transform rowsContainer;

    /// <summary>
    /// Caps how many rows are built. Zero or less builds none.
    /// </summary>
    public int maxRows = 10;

    private readonly List<GameObject> rows = new List<GameObject>();

    public int RowCount
    {
        get { return rows.Count; }
    }

    private void OnEnable()
    {
        if (Manager<WclManager>.Get() != null)
        {
            // The handler is added on enable and removed on disable, so a hidden panel is not
            // rebuilt. If the manager is missing at enable time, the panel shows nothing and gets
            // no updates.
            Manager<WclManager>.Get().OnLeaderboardUpdated += OnLeaderboardUpdated;
        }
        Refresh();
    }

    private void OnDisable()
    {
        if (Manager<WclManager>.Get() != null)
        {
            Manager<WclManager>.Get().OnLeaderboardUpdated -= OnLeaderboardUpdated;
        }
    }

    private void OnLeaderboardUpdated(object sender, EventArgs e)
    {
        Refresh();
    }

    public void Refresh()
    {
        // Unity's Destroy takes effect at the end of the frame, so the old rows stay in the
        // container until then.
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
        WclManager manager = Manager<WclManager>.Get();
        if (manager == null || rowPrefab == null)
        {
            return;
        }
        // Example: maxRows 10 with 25 countries builds 10 rows; with 3 countries it builds 3.
        int count = Mathf.Min(maxRows, manager.Countries.Count);
        for (int i = 0; i < count; i++)
        {
            soccer.leaderboard_country_entry entry = manager.Countries[i];
            // Rows go under rowsContainer, or under the panel itself when it is unset. Passing
            // false keeps the prefab's local layout instead of its world position.
            GameObject row = Instantiate(rowPrefab, rowsContainer != null ? rowsContainer : transform, false);
            // Activated explicitly so that an inactive prefab kept as a template still shows.
            row.SetActive(true);
            SetChildText(row, "tfRank", entry.rank.ToString());
            SetChildText(row, "tfCountry", LocalizationManager.Instance.GetLocaleString(entry.country_code));
            SetChildText(row, "tfPoints", entry.winnings.ToString());
            Transform flag = row.transform.Find("flag");
            Image flagImage = flag != null ? flag.GetComponent<Image>() : null;
            if (flagImage != null && Manager<UIData>.Get() != null)
            {
                flagImage.sprite = Manager<UIData>.Get().GetCountryFlagSprite(entry.country_code);
            }
            rows.Add(row);
        }
    }

    private static void SetChildText(GameObject row, string childName, string value)
    {
        // Rows that lack the named child or its Text are skipped quietly, so a prefab may leave
        // out any field.
        Transform child = row.transform.Find(childName);
        Text text = child != null ? child.GetComponent<Text>() : null;
        if (text != null)
        {
            text.text = value;
        }
    }
}
