/*
 * Shows a localized title for one leaderboard category and tracks whether it is shown; close and
 * back both play a click and have the root remove it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The last results of a leaderboard category (world, country, friends).
/// </summary>
public class UILeaderboardLastResults : MonoBehaviour
{
    public Text tfTitle;

    public UILeaderboardPopup.LeaderboardCategories Category { get; private set; }

    public bool IsShown { get; private set; }

    public void OnShow(UILeaderboardPopup.LeaderboardCategories category)
    {
        Category = category;
        IsShown = true;
        if (tfTitle != null)
        {
            // The key is built from the enum name in lower case, so Country gives
            // leaderboard_last_results_country; a renamed enum value needs a matching locale
            // string.
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("leaderboard_last_results_" + category.ToString().ToLower());
        }
    }

    public void OnHide()
    {
        IsShown = false;
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveLeaderboardLastResultsPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
