// Stand-in for the privacy-consent SDK (GDPR manager): the hooks the game supplies to it.
public interface GDPRUserInterface
{
    void ShowPrivacyPolicyPopup();
    void DismissPrivacyPolicyPopup();
    void ShowTargetedAdsPopup(bool isRevokingConsent);
    void DismissTargetedAdsPopup();
    void ShowAdCannotBeTriggeredPopup();
}

public interface GDPRAnalytics
{
    void TrackUserSawPrivacyPolicyPopup();
    void TrackPrivacyPolicyAdPermission(bool adConsentIsGiven);
    void TrackOptionsTargetedAdsAllowed();
    void TrackUserSawTargetedAdsPopup(bool isRevokingConsent);
    void TrackAdConsentPopupChoice(bool isRevokingConsent, bool adConsentIsGiven);
}

public interface GDPRGameInteractions
{
    void UpdateTargetedAdsConsentChoice(bool adConsentIsGiven);
    bool GetVideoAdsAreEnabled();
    bool GetInterstitialsAreEnabled();
}
