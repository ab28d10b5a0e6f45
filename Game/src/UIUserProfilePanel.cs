/*
 * Shows the local player's own profile from the stored player data. On show, it writes the name,
 * level, records and win rate, sets the avatar or the default one, sets the country flag, and
 * plays the enter animation and a panel sound. The back signal only clears the shown state and
 * plays a click unless forced. Closing the panel goes through the close signal, which asks the
 * root to remove the profile; the back action also uses this signal.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's own profile: name, level, avatar, country, and the match and tournament records.
/// </summary>
public class UIUserProfilePanel : MonoBehaviour
{
    public Text tfName;

    public Text tfLevel;

    public Image avatar;

    public Image flag;

    public Text tfGamesPlayed;

    public Text tfGamesWon;

    public Text tfWinRate;

    public Text tfTournamentsPlayed;

    public Text tfTournamentsWon;

    public Text tfGoalsScored;

    public Text tfTotalWinnings;

    public Animator anim;

    public bool IsShown { get; private set; }

    public void Signal_OnShow()
    {
        IsShown = true;
        PlayerData.UserData data = PlayerData.Instance.userData;
        // The display name is used when set; otherwise the user name is shown.
        SetText(tfName, string.IsNullOrEmpty(data.diplay_name) ? data.user_name : data.diplay_name);
        SetText(tfLevel, data.level.ToString());
        SetText(tfGamesPlayed, data.gamesPlayed.ToString());
        SetText(tfGamesWon, data.gamesWon.ToString());
        // Rounded percentage, for example 3 wins in 4 games gives 75%. Zero games shows 0% instead
        // of dividing by zero.
        SetText(tfWinRate, (data.gamesPlayed > 0 ? Mathf.RoundToInt(100f * data.gamesWon / data.gamesPlayed) : 0) + "%");
        SetText(tfTournamentsPlayed, data.tournaments_played.ToString());
        SetText(tfTournamentsWon, data.tournaments_won.ToString());
        SetText(tfGoalsScored, data.goals_scored.ToString());
        SetText(tfTotalWinnings, data.total_winnings.ToString());
        if (avatar != null)
        {
            // Players without their own avatar get the default sprite.
            avatar.sprite = data.avatar != null ? data.avatar : Manager<UIData>.Get().DefaultAvatarSprite;
        }
        if (flag != null)
        {
            flag.sprite = Manager<UIData>.Get().GetCountryFlagSprite(data.country_code);
        }
        if (anim != null)
        {
            anim.Play("PopupEnter", 0, 0f);
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnBackRelease(bool forced = false)
    {
        // Only the first back while shown acts; later ones return until the panel is shown again.
        if (!IsShown)
        {
            return;
        }
        IsShown = false;
        // A forced back is silent; a back from the player plays a click.
        if (!forced)
        {
            GameAudioManager.Instance.PlaySound("click");
        }
    }

    public void Signal_OnCloseRelease()
    {
        UIRoot.Instance.RemoveUserProfile();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    private static void SetText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
