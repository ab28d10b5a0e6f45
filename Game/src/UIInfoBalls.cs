/*
 * Fills the title and description from fixed localization keys on show and plays the panel sound.
 * Close and back both remove the panel through UIRoot.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The explanation of balls: what their skills do and how they level up.
/// </summary>
public class UIInfoBalls : MonoBehaviour
{
    public Text tfTitle;

    public Text tfDescr;

    public void OnShow()
    {
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("info_balls_title");
        }
        if (tfDescr != null)
        {
            tfDescr.text = LocalizationManager.Instance.GetLocaleString("info_balls_descr");
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveInfoBallsPanel();
    }

    protected void OnBackButtonAction()
    {
        // Back behaves exactly like the close button.
        Signal_OnCloseRelease();
    }
}
