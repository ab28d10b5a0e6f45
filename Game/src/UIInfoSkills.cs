/*
 * Shows the skills explanation. OnShow sets the text and, in the tutorial, hides the close button;
 * IsTutorial then also blocks the back button. Both ways out play a click and let UIRoot remove
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The explanation of the skills; in the tutorial it cannot be closed before its step ends.
/// </summary>
public class UIInfoSkills : MonoBehaviour
{
    public Text tfDescr;

    public GameObject closeButton;

    public bool IsTutorial { get; private set; }

    public void OnShow(bool isTutorial)
    {
        IsTutorial = isTutorial;
        if (tfDescr != null)
        {
            tfDescr.text = LocalizationManager.Instance.GetLocaleString("info_skills_descr");
        }
        if (closeButton != null)
        {
            closeButton.SetActive(!isTutorial);
        }
    }

    public void OnHide()
    {
        IsTutorial = false;
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveInfoSkillsPanel();
    }

    protected void OnBackButtonAction()
    {
        // In the tutorial the back button is ignored, to match the hidden close button.
        if (!IsTutorial)
        {
            Signal_OnCloseRelease();
        }
    }
}
