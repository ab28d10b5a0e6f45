using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rules of the prize wheel, for a free spin (the welcome-back popup, which leads on to the wheel) or a paid one.
/// </summary>
public class UIInfoWheelPanel : MonoBehaviour
{
    public Text tfDescr;

    public bool FreeSpin { get; private set; }

    public void OnShow(bool freeSpin)
    {
        FreeSpin = freeSpin;
        if (tfDescr != null)
        {
            tfDescr.text = LocalizationManager.Instance.GetLocaleString(freeSpin ? "wheel_info_free_spin" : "wheel_info_spin");
        }
    }

    public void OnHide()
    {
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveInfoWheelPanel();
    }

    /// <summary>The welcome-back free spin's button: on to the wheel.</summary>
    public void Signal_OnSpinRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveInfoWheelPanel();
        UIRoot.Instance.ShowWheelPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
