/*
 * Lists the entries of one leaderboard category in a pool of row instances that only grows.
 * OnEnter asks the server for the leaderboard and selects the current category. The reply lands in
 * ServerConnection.LastLeaderboard. Update compares that object by reference with the one last
 * drawn and calls Refresh whenever a different object is there. SelectCategory redraws at once
 * from the same data. Refresh also stores the player's league in the static UserLeagueIdx.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The leaderboards: world, country and friends. Opening it asks the server for the leaderboard;
/// the rows show the entries of the chosen category as they arrive, the player's own row marked.
/// </summary>
public class UILeaderboardPopup : MonoBehaviour
{
    /// <summary>
    /// The order matters: tabs send their index, which is cast to this enum and also compared with
    /// each tab's position in the tabs list.
    /// </summary>
    public enum LeaderboardCategories
    {
        World,
        Country,
        Friends
    }

    public static int UserLeagueIdx;

    /// <summary>
    /// When true, the next OnEnter plays the idle state instead of the enter animation and then
    /// resets the flag, so it applies to one opening only.
    /// </summary>
    public static bool NoEnterAnim;

    public UILeaderboardItem itemPrefab;

    public Transform itemsContainer;

    public Animator anim;

    public Text tfTitle;

    public GameObject loading;

    public List<ButtonStateSwapper> tabs = new List<ButtonStateSwapper>();

    private readonly List<UILeaderboardItem> items = new List<UILeaderboardItem>();

    private soccer.leaderboard shownLeaderboard;

    public LeaderboardCategories Category { get; private set; }

    /// <summary>
    /// Counts active pooled rows; after Refresh this equals the entries drawn, since rows past the
    /// entry count are deactivated.
    /// </summary>
    public int ShownEntries
    {
        get
        {
            int count = 0;
            foreach (UILeaderboardItem item in items)
            {
                if (item.gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }
    }

    private void OnEnter(UIPopup popup)
    {
        shownLeaderboard = null;
        if (anim != null)
        {
            anim.Play(NoEnterAnim ? "PopupIdle" : "PopupEnter", 0, 0f);
        }
        NoEnterAnim = false;
        // Without a connection no request is sent, and the rows show whatever leaderboard the
        // connection already holds, or the loading object if it holds none.
        if (ServerConnection.Instance != null && ServerConnection.Instance.IsConnected())
        {
            ServerConnection.Instance.GetLeaderboardRequest();
        }
        SelectCategory(Category);
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    private void OnExit(UIPopup popup)
    {
        // Rows are only deactivated, so the pool is kept for the next opening.
        foreach (UILeaderboardItem item in items)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void Signal_OnCategoryRelease(int category)
    {
        GameAudioManager.Instance.PlaySound("click");
        // The int comes from the tab's button: 0 is World, 1 Country, 2 Friends.
        SelectCategory((LeaderboardCategories)category);
    }

    public void Signal_OnInfoRelease()
    {
        UIRoot.Instance.ShowLeaderboardInfoPanel(Category);
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIManager.Instance.RemovePopupFromStack(name);
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    public void SelectCategory(LeaderboardCategories category)
    {
        Category = category;
        // Only the tab whose list index equals the category's enum value is shown as selected.
        for (int i = 0; i < tabs.Count; i++)
        {
            if (tabs[i] != null)
            {
                tabs[i].SetSelected(i == (int)category);
            }
        }
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("ranking_" + category.ToString().ToLower());
        }
        shownLeaderboard = null;
        Refresh();
    }

    private void Update()
    {
        // This is a reference comparison. A new leaderboard object from the server triggers a
        // redraw. Changes inside the same object do not.
        if (ServerConnection.Instance != null && ServerConnection.Instance.LastLeaderboard != shownLeaderboard)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        soccer.leaderboard data = ServerConnection.Instance != null ? ServerConnection.Instance.LastLeaderboard : null;
        shownLeaderboard = data;
        if (loading != null)
        {
            // The loading object shows only while no leaderboard has arrived.
            loading.SetActive(data == null);
        }
        List<soccer.leaderboard_entry> entries = data != null ? EntriesOf(data, Category) : null;
        int count = entries != null ? entries.Count : 0;
        Transform parent = itemsContainer != null ? itemsContainer : transform;
        for (int i = 0; i < count; i++)
        {
            // Rows are instantiated on demand. With no prefab the loop stops, and only the rows
            // that already exist are filled.
            if (i >= items.Count)
            {
                if (itemPrefab == null)
                {
                    break;
                }
                items.Add(Instantiate(itemPrefab, parent, false));
            }
            items[i].gameObject.SetActive(true);
            soccer.leaderboard_entry entry = entries[i];
            bool isPlayer = entry.user_id == PlayerData.Instance.userData.id;
            items[i].Setup(entry, isPlayer, Category == LeaderboardCategories.Friends);
            // A rank of zero leaves the rank as Setup set it.
            if (entry.rank != 0)
            {
                items[i].SetRank((int)entry.rank);
            }
            // Only the player's own row updates UserLeagueIdx; if the player is not in the list,
            // the earlier value stays.
            if (isPlayer)
            {
                UserLeagueIdx = (int)entry.league;
            }
        }
        // Rows past the entry count are hidden, not destroyed. For example, 10 rows then 4 entries
        // leaves rows 4 to 9 inactive, ready for a longer list later.
        for (int i = count; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Any category other than Country and Friends reads the world list.
    /// </summary>
    private static List<soccer.leaderboard_entry> EntriesOf(soccer.leaderboard data, LeaderboardCategories category)
    {
        switch (category)
        {
            case LeaderboardCategories.Country:
                return data.country_leaderboard;
            case LeaderboardCategories.Friends:
                return data.friends_leaderboard;
            default:
                return data.world_leaderboard;
        }
    }
}
