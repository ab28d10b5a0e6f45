/*
 * Shows why a mini game stopped, from a static reason set before the panel opens. Giving up
 * removes the panel and ends the mini game.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when a mini game runs out of time or lives: the player gives up, which ends the mini
/// game as lost.
/// </summary>
public class UIContinuePlayPanel : MonoBehaviour
{
    public enum LoseReason
    {
        LifeLimit,
        TimeLimit
    }

    public static LoseReason CurrentLoseReason { get; private set; }

    public Text tfTitle;

    public Text tfDescription;

    public static void SetupLoseReason(LoseReason loseReason)
    {
        CurrentLoseReason = loseReason;
    }

    public void OnShow()
    {
        // TimeLimit uses "continue_play_time_over"; LifeLimit, and any other value, uses
        // "continue_play_no_lives". The description key adds "_descr".
        string id = CurrentLoseReason == LoseReason.TimeLimit ? "continue_play_time_over" : "continue_play_no_lives";
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString(id);
        }
        if (tfDescription != null)
        {
            tfDescription.text = LocalizationManager.Instance.GetLocaleString(id + "_descr");
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void OnHide()
    {
    }

    public void Signal_OnGiveUpRelease()
    {
        // Presses while UIRoot input is not valid are ignored, with no sound.
        if (!UIRoot.IsInputValid)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveContinuePlayPanel();
        // The panel is removed first, then the mini game ends with 0.
        Manager<Soccer.GameplayManager>.Get().ShowEndMinigame(0);
    }
}
