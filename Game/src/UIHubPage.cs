/*
 * Runs the customization hub page. Signal_OnShow resets the static flag, refreshes the skill
 * display, shows the elements and turns inputs back on. The balls button hides
 * elementsHiddenByPanels before opening the balls panel, and EnableElementsAfterPanel brings them
 * back. The kits button writes prevPage and requestedSlot on UICustomizePage, then tells
 * GameManager and switches to the CustomizePage.
 */
using UnityEngine;

/// <summary>
/// The customization hub: the player's skills, the balls panel, and the kits of the striker and
/// the goalkeeper (which open the customize page on that slot).
/// </summary>
public class UIHubPage : MonoBehaviour
{
    /// <summary>
    /// Static, so it can be read without this page. It is true from a kits press until this page is
    /// shown again.
    /// </summary>
    public static bool goingToCustomizePanel;

    public PlayerStatsIndicatorUI statsIndicator;

    public GameObject[] elementsHiddenByPanels;

    public bool ElementsEnabled { get; private set; }

    private void Signal_OnShow(UIPage page)
    {
        goingToCustomizePanel = false;
        if (statsIndicator != null)
        {
            statsIndicator.LocalizeTexts();
            statsIndicator.UpdateSkillsValues();
        }
        EnableElementsAfterPanel();
        // Inputs are turned back on whenever the hub is shown, whatever turned them off.
        UIRoot.InputsEnabled = true;
    }

    public void DisableElementsForPanel()
    {
        SetElements(false);
    }

    public void EnableElementsAfterPanel()
    {
        SetElements(true);
        if (statsIndicator != null)
        {
            statsIndicator.UpdateSkillsValues();
        }
    }

    public void Signal_OnKitsRelease(UICustomizePage.SlotEnum slot)
    {
        // Kits and balls ignore presses while UIRoot inputs are off, but home does not check.
        if (!UIRoot.InputsEnabled)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        // The static fields are written before the page switch. GameManager is told before
        // UIManager changes the page.
        goingToCustomizePanel = true;
        UICustomizePage.prevPage = "HubPage";
        UICustomizePage.requestedSlot = slot;
        GameManager.Instance.OnChangingToPage("CustomizePage");
        UIManager.Instance.GoToPage("CustomizePage");
    }

    public void Signal_OnBallsRelease()
    {
        if (!UIRoot.InputsEnabled)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        // The elements are hidden before the panel opens. Bringing them back is left to a call to
        // EnableElementsAfterPanel.
        DisableElementsForPanel();
        UIRoot.Instance.ShowBallsPanel();
    }

    public void Signal_OnHomeRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        GameManager.Instance.OnChangingToPage("MainPage");
        UIManager.Instance.GoToPage("MainPage");
    }

    private void SetElements(bool enabled)
    {
        // ElementsEnabled is updated even when no elements are assigned.
        ElementsEnabled = enabled;
        if (elementsHiddenByPanels == null)
        {
            return;
        }
        foreach (GameObject element in elementsHiddenByPanels)
        {
            if (element != null)
            {
                element.SetActive(enabled);
            }
        }
    }
}
