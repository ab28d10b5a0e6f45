/*
 * Shows one of four privacy texts chosen by type, plus a decline button for every type except the
 * plain policy. The type picks a locale id, and its _title and _descr keys give the two texts.
 * Accept and decline both go through Answer. Answer passes the choice to the video ads service as
 * the targeted-ads consent only when the type asks for consent, then removes the panel through the
 * root.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The privacy policy notice, in its variants: the policy alone, the policy with the ad consent
/// (with or without rewarded videos), or the targeted-ads consent. Accepting or declining closes
/// it; the consent variants record the choice.
/// </summary>
public class UIPrivacyPolicyPanel : MonoBehaviour
{
    public enum PrivacyPolicyType
    {
        JustPrivacyPolicy,
        TargetedAds,
        AdConsentWithRewards,
        AdConsentJustInterstitials
    }

    public Text tfTitle;

    public Text tfDescription;

    public GameObject declineButton;

    public PrivacyPolicyType CurrentType { get; private set; }

    public bool IsShown { get; private set; }

    /// <summary>
    /// Every type except JustPrivacyPolicy asks for consent, including both ad consent types.
    /// </summary>
    public bool AsksConsent
    {
        get { return CurrentType != PrivacyPolicyType.JustPrivacyPolicy; }
    }

    public void OnShow(PrivacyPolicyType popupType)
    {
        CurrentType = popupType;
        IsShown = true;
        string id;
        // For example, TargetedAds gives gdpr_targeted_ads, so the title key is
        // gdpr_targeted_ads_title; any unlisted value uses the plain policy id.
        switch (popupType)
        {
            case PrivacyPolicyType.TargetedAds:
                id = "gdpr_targeted_ads";
                break;
            case PrivacyPolicyType.AdConsentWithRewards:
                id = "gdpr_ad_consent_rewards";
                break;
            case PrivacyPolicyType.AdConsentJustInterstitials:
                id = "gdpr_ad_consent_interstitials";
                break;
            default:
                id = "gdpr_privacy_policy";
                break;
        }
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString(id + "_title");
        }
        if (tfDescription != null)
        {
            tfDescription.text = LocalizationManager.Instance.GetLocaleString(id + "_descr");
        }
        if (declineButton != null)
        {
            // The plain policy offers only accept.
            declineButton.SetActive(AsksConsent);
        }
    }

    public void OnHide()
    {
        IsShown = false;
    }

    public void Signal_OnAcceptRelease()
    {
        Answer(true);
    }

    public void Signal_OnDeclineRelease()
    {
        Answer(false);
    }

    public void Signal_OnPrivacyPolicyLinkRelease()
    {
        if (SoccerGDPR.Instance != null)
        {
            SoccerGDPR.Instance.OpenLinkToPrivacyPolicy();
        }
    }

    public void DismissPanel()
    {
        UIRoot.Instance.RemovePrivacyPolicyPanel();
    }

    private void Answer(bool accepted)
    {
        GameAudioManager.Instance.PlaySound("click");
        // For the plain policy, accept only closes the panel and records nothing.
        if (AsksConsent && SoccerVideoAds.Instance != null)
        {
            SoccerVideoAds.Instance.SetTargetedAdsConsentState(accepted);
        }
        DismissPanel();
    }
}
