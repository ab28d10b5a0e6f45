/*
 * Shows each skill's level and localized title in the slot with the same index, in the order the
 * skills manager returns them. The static upgradingStat is reset on both show and hide. The info
 * and close buttons route through UIRoot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's skills (power, accuracy, curve, goalkeeping) with their levels; one can be shown
/// selected.
/// </summary>
public class UISkillsPanel : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance and readable without one.
    /// </summary>
    public static bool upgradingStat;

    public Text[] tfLevels = new Text[0];

    public Text[] tfNames = new Text[0];

    public Soccer.Skill SelectedSkill { get; private set; }

    public void OnShow(Soccer.Skill skill)
    {
        SelectedSkill = skill;
        upgradingStat = false;
        Refresh();
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Refresh()
    {
        // Without the manager, the texts are left untouched.
        if (Soccer.SkillsManager.Instance == null)
        {
            return;
        }
        List<Soccer.Skill> skills = Soccer.SkillsManager.Instance.GetAllSkills();
        // Skills beyond the arrays' lengths are skipped, and slots beyond the skill count keep
        // their old text.
        for (int i = 0; i < skills.Count; i++)
        {
            if (i < tfLevels.Length && tfLevels[i] != null)
            {
                tfLevels[i].text = skills[i].Level.ToString();
            }
            if (i < tfNames.Length && tfNames[i] != null)
            {
                tfNames[i].text = LocalizationManager.Instance.GetLocaleString(skills[i].SkillData.Title);
            }
        }
    }

    public void OnHide()
    {
        upgradingStat = false;
        SelectedSkill = null;
    }

    public void Signal_OnInfoRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.ShowInfoSkillsPanel(false);
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveSkillsPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
