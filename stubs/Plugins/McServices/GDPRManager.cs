// Stand-in for the privacy-consent SDK (GDPR manager). No consent server answers: initializing records the
// call and the manager never waits for a response.
using System.Collections.Generic;
using UnityEngine;

public class GDPRManager : MonoBehaviour
{
    public class PrivacyPolicyParameters
    {
        public bool isEnabled;
        public bool variationJustPolicyIsEnabled;
        public bool variationPolicyWithAdConsentIsEnabled;
        public int repetitionsMaxTimes;
        public int repetitionsSessionsInterval;
    }

    public class AdConsentParameters
    {
        public bool denialTakesToVideo;
        public int repetitionsRequestsInterval;
    }

    protected static GDPRManager instance;

    public readonly List<string> LoggedCalls = new List<string>();

    GDPRAnalytics analytics;
    GDPRUserInterface userInterface;
    GDPRGameInteractions gameInteractions;
    MonoBehaviour environmentGetter;
    PrivacyPolicyParameters privacyPolicyParameters = new PrivacyPolicyParameters();
    AdConsentParameters adConsentParameters = new AdConsentParameters();
    bool isInitialized;

    public bool IsInitialized
    {
        get { return isInitialized; }
    }

    public bool IsWaitingForResponse
    {
        get { return false; }
    }

    public bool ShouldUseVariationPolicyWithAdConsent
    {
        get { return privacyPolicyParameters.isEnabled && privacyPolicyParameters.variationPolicyWithAdConsentIsEnabled; }
    }

    public PrivacyPolicyParameters PrivacyPolicy
    {
        get { return privacyPolicyParameters; }
    }

    public AdConsentParameters AdConsent
    {
        get { return adConsentParameters; }
    }

    protected void Awake()
    {
        instance = this;
    }

    protected void SetImplementations(GDPRAnalytics analytics, GDPRUserInterface userInterface, GDPRGameInteractions gameInteractions)
    {
        this.analytics = analytics;
        this.userInterface = userInterface;
        this.gameInteractions = gameInteractions;
    }

    protected void SetEnvironmentGetter(MonoBehaviour environmentGetter)
    {
        this.environmentGetter = environmentGetter;
    }

    public void SetConfigurationParameters(PrivacyPolicyParameters privacyPolicy, AdConsentParameters adConsent)
    {
        privacyPolicyParameters = privacyPolicy ?? new PrivacyPolicyParameters();
        adConsentParameters = adConsent ?? new AdConsentParameters();
        Record("SetConfigurationParameters");
    }

    public void Initialize(string userId, string countryCode, string consentToken)
    {
        isInitialized = true;
        Record("Initialize " + userId + " " + countryCode);
    }

    void Record(string call)
    {
        LoggedCalls.Add(call);
        Debug.Log("[GDPR] " + call);
    }
}
