/*
 * Asks for targeted-ads consent, either to give it or to revoke it. On show, the mode picks which
 * localized description appears. Allow and deny both go through one answer path. That path plays a
 * click, passes the choice to the video ads service when one exists, and always asks the root to
 * remove the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The targeted-ads consent asked from the options (to give it, or to revoke it).
/// </summary>
public class UITargetAdsPanel : MonoBehaviour
{
    public Text tfDescription;

    public bool IsRevokingConsent { get; private set; }

    public bool IsShown { get; private set; }

    public void OnShow(bool isRevokingConsent)
    {
        IsRevokingConsent = isRevokingConsent;
        IsShown = true;
        if (tfDescription != null)
        {
            // The revoke mode and the grant mode share the same buttons; only this description
            // tells them apart.
            tfDescription.text = LocalizationManager.Instance.GetLocaleString(isRevokingConsent ? "gdpr_revoke_consent_descr" : "gdpr_targeted_ads_descr");
        }
    }

    public void OnHide()
    {
        // Only clears the flag; removing the panel is left to the root through DismissPanel.
        IsShown = false;
    }

    public void Signal_OnAllowRelease()
    {
        Answer(true);
    }

    public void Signal_OnDenyRelease()
    {
        Answer(false);
    }

    public void DismissPanel()
    {
        UIRoot.Instance.RemoveTargetAdsPanel();
    }

    private void Answer(bool consent)
    {
        GameAudioManager.Instance.PlaySound("click");
        // Without an ads service the answer is dropped, but the panel is still dismissed.
        if (SoccerVideoAds.Instance != null)
        {
            SoccerVideoAds.Instance.SetTargetedAdsConsentState(consent);
        }
        DismissPanel();
    }
}
