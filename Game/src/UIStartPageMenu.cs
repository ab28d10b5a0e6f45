/*
 * Runs the main page's game-mode menu. The button states are set from one connection flag: the
 * flag is true only when the server is connected and the player is not in offline mode. The free
 * kicks, friends and lucky shot buttons need that flag; career depends on the player level; play
 * and mini games are always enabled. Each button signal forwards to the main page, using the
 * assigned page or else the root's main page. Two static flags outlive the menu: one hides the
 * mini games badge once the lucky shot is declined, and the other is re-armed on each entry and
 * cleared when the lucky shot is opened.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main page's game-mode menu: Play (the shooting race, practice when offline), free kicks,
/// career, play with friends, lucky shot and mini games. Its buttons hand over to the main page.
/// </summary>
public class UIStartPageMenu : MonoBehaviour
{
    /// <summary>
    /// When true, the mini games badge stays hidden even while a free lucky shot is available.
    /// </summary>
    public static bool luckyShotDeclined;

    /// <summary>
    /// Re-armed to true each time the menu is entered and set to false when the lucky shot button
    /// is pressed.
    /// </summary>
    public static bool canBeSetAsDeclined = true;

    public UIMainPage mainPage;

    public Animator anim;

    public Button playButton;

    public Button freeKicksButton;

    public Button careerButton;

    public Button friendsButton;

    public Button luckyShotButton;

    public Button minigamesButton;

    public GameObject minigamesBadge;

    public GameObject offlineLabel;

    public bool Connected { get; private set; }

    public bool IsShown { get; private set; }

    private UIMainPage Page
    {
        // Falls back to the root's main page when no page is assigned in the inspector, so the
        // signals still reach a page.
        get { return mainPage != null ? mainPage : UIRoot.Instance.MainPage; }
    }

    public void InitGameModeButtons()
    {
        // Online means the server is connected and the login is not in offline mode; either one
        // failing disables the online buttons.
        InitGameModeButtons(ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode);
    }

    public void InitGameModeButtons(bool connected)
    {
        Connected = connected;
        SetInteractable(playButton, true);
        SetInteractable(freeKicksButton, connected);
        // Career unlocks by player level alone, so it is enabled offline too. For example, a
        // player whose level equals CAREER_UNLOCK_LEVEL can press it.
        SetInteractable(careerButton, PlayerData.Instance.userData.level >= CareerManager.CAREER_UNLOCK_LEVEL);
        SetInteractable(friendsButton, connected);
        SetInteractable(luckyShotButton, connected);
        SetInteractable(minigamesButton, true);
        if (offlineLabel != null)
        {
            offlineLabel.SetActive(!connected);
        }
        // Refreshed here so the badge follows the current lucky shot state whenever the buttons
        // are rebuilt.
        UpdateMinigamesBadge();
    }

    public void EnterStartPageMenu()
    {
        gameObject.SetActive(true);
        canBeSetAsDeclined = true;
        InitGameModeButtons();
        StartMenuEnterAnim();
    }

    public void StartMenuEnterAnim()
    {
        IsShown = true;
        if (anim != null)
        {
            anim.Play("StartMenuEnter", 0, 0f);
        }
    }

    public void StartMenuExitAnim()
    {
        IsShown = false;
        if (anim != null)
        {
            anim.Play("StartMenuExit", 0, 0f);
        }
    }

    public void UpdateMinigamesBadge()
    {
        if (minigamesBadge != null)
        {
            // The badge shows only when the lucky shot manager exists, a free shot is available
            // and the player has not declined it.
            minigamesBadge.SetActive(Manager<LuckyShotManager>.Get() != null && Manager<LuckyShotManager>.Get().FreeShotAvailable && !luckyShotDeclined);
        }
    }

    public void Signal_OnPlayRelease()
    {
        Page.PlayMultiplayerShootingRace();
    }

    public void Signal_OnFreeKicksRelease()
    {
        Page.PlayMultiplayerFreeKicks();
    }

    public void Signal_OnCareerRelease()
    {
        Page.PlayCareerClick();
    }

    public void Signal_OnPracticeRelease()
    {
        Page.PlayPracticeClick();
    }

    public void Signal_OnFriendsRelease()
    {
        Page.PlayWithFriendsClick();
    }

    public void Signal_OnLuckyShotRelease()
    {
        // Cleared before the main page handles the lucky shot, so the flag is already false while
        // it does so.
        canBeSetAsDeclined = false;
        Page.OnLuckyShot();
    }

    public void Signal_OnMinigamesRelease()
    {
        Page.PlayMinigamesClick();
    }

    private static void SetInteractable(Button button, bool value)
    {
        if (button != null)
        {
            button.interactable = value;
        }
    }
}
