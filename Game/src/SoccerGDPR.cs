/*
 * Plugs the game's UI, analytics and ad settings into the base GDPR manager. It hands over three
 * small adapter objects in Awake and an environment source in Start. Each adapter passes
 * base-manager requests on to a game singleton. UserInterface opens and closes the privacy and
 * targeted-ads panels, Analytics reports consent events to SoccerAnalyticsEvents, and
 * GameInteractions reads and sets ad state on SoccerVideoAds.
 */
using Mit_McServices.CompanyInfo;
using UnityEngine;

public class SoccerGDPR : GDPRManager
{
	public SoccerGDPR()
	{
	}
	
	public static SoccerGDPR Instance
	{
		get {
			return (SoccerGDPR) GDPRManager.instance;
		}
	}
	
	void Awake ()
	{
		base.Awake ();

		// Unity runs Awake before Start, so the adapters are in place before the environment
		// getter is set.
		SetImplementations(new Analytics(), new UserInterface(), new GameInteractions());
	}

	void Start ()
	{
		SetEnvironmentGetter(ServicesEnvironments.Instance);
	}

	public void OpenLinkToPrivacyPolicy()
	{
		// Opening the policy link also records an analytics event.
		CompanyInfoManager.Instance.DisplayPrivacyPolicy ();
		SoccerAnalyticsEvents.Instance.TrackGdprPrivacyPolicyLink ();
	}

	#region Custom Interfaces
	
	public class UserInterface : GDPRUserInterface
	{
		public UserInterface ()
		{
		}
		
		public void ShowPrivacyPolicyPopup()
		{
			UIPrivacyPolicyPanel.PrivacyPolicyType panelType;
			// The ad-consent variant shows rewards unless only interstitials are enabled;
			// otherwise only the plain policy is shown. For example, with the variation on and
			// rewarded videos enabled, the result is AdConsentWithRewards.
			if (Instance.ShouldUseVariationPolicyWithAdConsent)
			{
				if (!SoccerVideoAds.Instance.JustInterstitialsAreEnabled)
				{
				panelType = UIPrivacyPolicyPanel.PrivacyPolicyType.AdConsentWithRewards;
				}
				else
				{
				panelType = UIPrivacyPolicyPanel.PrivacyPolicyType.AdConsentJustInterstitials;
				}
			}
			else
			{
				panelType = UIPrivacyPolicyPanel.PrivacyPolicyType.JustPrivacyPolicy;
			}
			UIRoot.Instance.ShowPrivacyPolicyPanel(panelType);
		}
		
		public void DismissPrivacyPolicyPopup()
		{
			// The panel is dismissed only when it exists and is active, so calling this while it
			// is closed does nothing.
			if ((UIRoot.Instance.privacyPolicyPanel != null) && (UIRoot.Instance.privacyPolicyPanel.gameObject.activeSelf))
				UIRoot.Instance.privacyPolicyPanel.GetComponent<UIPrivacyPolicyPanel>().DismissPanel();
		}
		
		public void ShowTargetedAdsPopup(bool isRevokingConsent)
		{
			// Revoking consent opens the dedicated targeted-ads panel; granting it reuses the
			// privacy panel in TargetedAds mode.
			if (isRevokingConsent)
				UIRoot.Instance.ShowTargetAdsPanel(isRevokingConsent);
			else
				UIRoot.Instance.ShowPrivacyPolicyPanel(UIPrivacyPolicyPanel.PrivacyPolicyType.TargetedAds);
		}
		
		public void DismissTargetedAdsPopup()
		{
			if ((UIRoot.Instance.privacyPolicyPanel != null) && (UIRoot.Instance.privacyPolicyPanel.gameObject.activeSelf))
				UIRoot.Instance.privacyPolicyPanel.GetComponent<UIPrivacyPolicyPanel>().DismissPanel();
			// Both panels are checked on their own, so whichever one is open gets closed.
			if ((UIRoot.Instance.targetAdsPanel != null) && (UIRoot.Instance.targetAdsPanel.gameObject.activeSelf))
				UIRoot.Instance.targetAdsPanel.GetComponent<UITargetAdsPanel>().DismissPanel();
		}
		
		public void ShowAdCannotBeTriggeredPopup()
		{
			UIRoot.Instance.ShowTargetAdsNegativeFeedbackPanel();
		}
	}
	
	
	public class Analytics : GDPRAnalytics
	{
		public Analytics()
		{
		}
		
		public void TrackUserSawPrivacyPolicyPopup()
		{
			SoccerAnalyticsEvents.Instance.TrackGdprPrivacyPolicyPopupSeen();
		}
		
		public void TrackPrivacyPolicyAdPermission(bool adConsentIsGiven)
		{
			SoccerAnalyticsEvents.Instance.TrackGdprPrivacyPolicyAdPermission(adConsentIsGiven);
		}
		
		public void TrackOptionsTargetedAdsAllowed()
		{
			SoccerAnalyticsEvents.Instance.TrackGdprOptionsTargetedAdsAllowed();
		}
		
		public void TrackUserSawTargetedAdsPopup(bool isRevokingConsent)
		{
			SoccerAnalyticsEvents.Instance.TrackUserSawTargetedAdsPopup(isRevokingConsent);
		}
		
		public void TrackAdConsentPopupChoice(bool isRevokingConsent, bool adConsentIsGiven)
		{
			SoccerAnalyticsEvents.Instance.TrackAdConsentPopupChoice(isRevokingConsent, adConsentIsGiven);
		}
	}
	
	public class GameInteractions : GDPRGameInteractions
	{
		public GameInteractions()
		{
		}
		
		public void UpdateTargetedAdsConsentChoice(bool adConsentIsGiven)
		{
			SoccerVideoAds.Instance.SetTargetedAdsConsentState(adConsentIsGiven);
		}
		
		public bool GetVideoAdsAreEnabled()
		{
			return SoccerVideoAds.Instance.VideoAdsAreEnabled;
		}
		
		public bool GetInterstitialsAreEnabled()
		{
			// Purchasers are reported as having interstitials disabled even when interstitials are
			// enabled.
			return (SoccerVideoAds.Instance.InterstitialsAreEnalbed && !SoccerInApps.Instance.UserIsPurchaser);
		}
	}
	#endregion
}
