/*
 * Fills the record texts of another player's profile from server user data. ResetData clears the
 * stored data and shows a dash in every field. FillData stores the data and writes each field;
 * with null it stores nothing more and leaves the texts as they were. The win rate is derived from
 * games won and played, and the total winnings are formatted with a group separator.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The records of a player's profile popup: matches played and won, win rate, streaks, goals,
/// tournaments, career and winnings.
/// </summary>
public class UIUserDataContent : MonoBehaviour
{
    public Text tfGamesPlayed;

    public Text tfGamesWon;

    public Text tfWinRate;

    public Text tfBestWinStreak;

    public Text tfGoalsScored;

    public Text tfTournamentsPlayed;

    public Text tfTournamentsWon;

    public Text tfCareerStars;

    public Text tfTotalWinnings;

    public soccer.user_data Data { get; private set; }

    public void ResetData()
    {
        Data = null;
        // The same list of fields is used for every reset, so a field added to the class must be
        // added to Texts too.
        foreach (Text text in Texts())
        {
            if (text != null)
            {
                text.text = "-";
            }
        }
    }

    public void FillData(soccer.user_data data)
    {
        Data = data;
        // Null leaves the dashes from a previous ResetData in place.
        if (data == null)
        {
            return;
        }
        SetText(tfGamesPlayed, data.games_played.ToString());
        SetText(tfGamesWon, data.games_won.ToString());
        // Computed as a percentage rounded to the nearest whole number. For example, 7 wins in 9
        // games gives 77.8, shown as 78%. Zero games gives 0% and avoids dividing by zero.
        SetText(tfWinRate, (data.games_played > 0 ? Mathf.RoundToInt(100f * data.games_won / data.games_played) : 0) + "%");
        SetText(tfBestWinStreak, data.best_win_streak.ToString());
        SetText(tfGoalsScored, data.goals_scored.ToString());
        SetText(tfTournamentsPlayed, data.tournaments_played.ToString());
        SetText(tfTournamentsWon, data.tournaments_won.ToString());
        SetText(tfCareerStars, data.career_stars.ToString());
        SetText(tfTotalWinnings, DALTETEC.Core.StringUtils.FormatGroupSeparator(data.total_winnings));
    }

    private Text[] Texts()
    {
        return new[] { tfGamesPlayed, tfGamesWon, tfWinRate, tfBestWinStreak, tfGoalsScored, tfTournamentsPlayed, tfTournamentsWon, tfCareerStars, tfTotalWinnings };
    }

    private static void SetText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
