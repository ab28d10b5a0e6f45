/*
 * Builds the achievement rows lazily. Configure and InvalidateAchievementsUI mark the list stale.
 * OnEnter rebuilds only when it is stale, and InvalidateAchievementsUI rebuilds at once if the
 * menu is already on screen. Rebuild destroys all old rows and makes new ones from a sorted copy
 * of the manager's achievements. The showingMyData flag decides whether description, progress and
 * reward are filled or blanked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The achievements list: one row per visible achievement with its title, description, progress
/// and reward; for another player (custom data) only the title and completion show.
/// </summary>
public class UIAchievementsMenu : MonoBehaviour
{
    public GameObject rowPrefab;

    public Transform rowsContainer;

    public Text tfTitle;

    private readonly List<GameObject> rows = new List<GameObject>();

    private bool showingMyData = true;

    private soccer.user_data customData;

    /// <summary>
    /// Starts true so the first OnEnter always builds the rows.
    /// </summary>
    private bool invalid = true;

    public int RowCount
    {
        get { return rows.Count; }
    }

    public bool ShowingMyData
    {
        get { return showingMyData; }
    }

    public void Configure(bool bShowingMyData, soccer.user_data kCustomData)
    {
        showingMyData = bShowingMyData;
        customData = kCustomData;
        invalid = true;
    }

    public void InvalidateAchievementsUI()
    {
        invalid = true;
        // While the menu is inactive the rebuild is deferred to the next OnEnter, which sees
        // invalid still set.
        if (gameObject.activeInHierarchy)
        {
            Rebuild();
        }
    }

    private void OnEnter(UIPopup popup)
    {
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("menu_achievements");
        }
        if (invalid)
        {
            Rebuild();
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveAchievementsMenu();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    private void Rebuild()
    {
        // Cleared first, so even an early return below counts as built until the next
        // invalidation.
        invalid = false;
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
        if (rowPrefab == null || AchievementsManager.Instance == null)
        {
            return;
        }
        // Sorting a new list leaves the manager's own collection in its original order; rows
        // follow ascending sortingOrder.
        List<Achievement> achievements = new List<Achievement>(AchievementsManager.Instance.GetAchievements());
        achievements.Sort((a, b) => a.sortingOrder.CompareTo(b.sortingOrder));
        foreach (Achievement achievement in achievements)
        {
            // Hidden achievements stay out until completed, then show like any other.
            if (achievement.hidden && !achievement.IsCompleted)
            {
                continue;
            }
            GameObject row = Instantiate(rowPrefab, rowsContainer != null ? rowsContainer : transform, false);
            row.SetActive(true);
            SetChildText(row, "tfTitle", achievement.GetTitle());
            if (showingMyData)
            {
                SetChildText(row, "tfDescription", achievement.GetDescription());
                // Example: progress 3 with objective 10 reads "3/10".
                SetChildText(row, "tfProgress", achievement.progress + "/" + achievement.CurrentObjective);
                Achievement.AchiReward reward = achievement.CurrentReward;
                // With no current reward the reward text is left empty.
                SetChildText(row, "tfReward", reward != null ? reward.amount.ToString() : string.Empty);
            }
            else
            {
                SetChildText(row, "tfDescription", string.Empty);
                // For another player's data, only a completed achievement gets the "stats_max"
                // text; the others show nothing.
                SetChildText(row, "tfProgress", achievement.IsCompleted ? LocalizationManager.Instance.GetLocaleString("stats_max") : string.Empty);
                SetChildText(row, "tfReward", string.Empty);
            }
            rows.Add(row);
        }
    }

    private static void SetChildText(GameObject row, string childName, string value)
    {
        // A prefab without one of the named children just leaves that field unset, with no error.
        Transform child = row.transform.Find(childName);
        Text text = child != null ? child.GetComponent<Text>() : null;
        if (text != null)
        {
            text.text = value;
        }
    }
}
