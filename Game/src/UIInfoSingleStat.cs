/*
 * OnShow stores the skill and fills the title and description by looking up the skill's own Title
 * and Description as localization keys, and shows its level. OnHide clears the stored skill. Close
 * and back remove the panel through UIRoot.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The explanation of one skill: its name, description and the player's level in it.
/// </summary>
public class UIInfoSingleStat : MonoBehaviour
{
    public Text tfTitle;

    public Text tfDescr;

    public Text tfLevel;

    public Soccer.Skill CurrentSkill { get; private set; }

    public void OnShow(Soccer.Skill currSkill)
    {
        CurrentSkill = currSkill;
        // A null skill is stored, but the texts from the previous show stay as they were.
        if (currSkill == null)
        {
            return;
        }
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString(currSkill.SkillData.Title);
        }
        if (tfDescr != null)
        {
            tfDescr.text = LocalizationManager.Instance.GetLocaleString(currSkill.SkillData.Description);
        }
        if (tfLevel != null)
        {
            // The level is shown as a plain number.
            tfLevel.text = currSkill.Level.ToString();
        }
    }

    public void OnHide()
    {
        CurrentSkill = null;
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveInfoSingleStatPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
