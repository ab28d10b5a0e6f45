using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player an ad cannot be shown because targeted-ads consent was not given.
/// </summary>
public class UITargetAdsNegativeFeedbackPanel : MonoBehaviour
{
    public Text tfDescription;

    public bool IsShown { get; private set; }

    public void OnShow()
    {
        IsShown = true;
        if (tfDescription != null)
        {
            tfDescription.text = LocalizationManager.Instance.GetLocaleString("gdpr_ad_cannot_be_triggered");
        }
    }

    public void OnHide()
    {
        IsShown = false;
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveTargetAdsNegativeFeedbackPanel();
    }
}
