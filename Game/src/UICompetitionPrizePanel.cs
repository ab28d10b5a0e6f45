/*
 * Shows how many competition results were passed in; the list is kept while the panel is up and
 * replaced by an empty one on hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prizes won in the competitions (leaderboards) that just ended.
/// </summary>
public class UICompetitionPrizePanel : MonoBehaviour
{
    public Text tfCount;

    private List<soccer.leaderboard_result> results = new List<soccer.leaderboard_result>();

    public IList<soccer.leaderboard_result> Results
    {
        // Returns the held list itself, the same object given to OnShow.
        get { return results; }
    }

    public void OnShow(List<soccer.leaderboard_result> leaderboardResults)
    {
        // A null argument is treated as no results, showing "0".
        results = leaderboardResults ?? new List<soccer.leaderboard_result>();
        if (tfCount != null)
        {
            tfCount.text = results.Count.ToString();
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void OnHide()
    {
        results = new List<soccer.leaderboard_result>();
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveCompetitionPrizePanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
