// Stand-in for the rating service (Mit_McServices.Rate): counts the session's active time and starts and, when
// the game checks, decides from its hooks whether to ask for a rating. Asking records and logs the call; the
// native popup and the store page are not shown.
using System;
using System.Collections.Generic;
using Mit_McServices.Rate.ManagerDelegate;
using Mit_McServices.Rate.Settings;
using UnityEngine;

namespace Mit_McServices.Rate
{
    public abstract class RateManager : MonoBehaviour, RateManagerDeleagate
    {
        const string keySessionStarts = "mc_rate_session_starts_";
        const string keyPopupsShown = "mc_rate_popups_shown_";
        const string keyEverSeen = "mc_rate_ever_seen";

        protected static RateManager instance;

        public readonly List<string> LoggedCalls = new List<string>();

        protected int numPopupsShownInCurrentVersion;
        protected bool hasEverSeenOnePopup;

        RateSettings settings;
        bool isInitialized;
        bool isShowingPopup;
        bool uiFlowLocksRate;
        int sessionStarts;
        float activeTime;

        public static RateManager Instance
        {
            get { return instance; }
        }

        public bool IsShowingPopup
        {
            get { return isShowingPopup; }
        }

        public RateSettings Settings
        {
            get { return settings; }
        }

        protected void Awake()
        {
            instance = this;
        }

        protected void Initialize()
        {
            settings = GetSettings() ?? new RateSettings();
            string version = GetVersionString();
            sessionStarts = PlayerPrefs.GetInt(keySessionStarts + version, 0) + 1;
            PlayerPrefs.SetInt(keySessionStarts + version, sessionStarts);
            numPopupsShownInCurrentVersion = PlayerPrefs.GetInt(keyPopupsShown + version, 0);
            hasEverSeenOnePopup = PlayerPrefs.GetInt(keyEverSeen, 0) == 1;
            PlayerPrefs.Save();
            isInitialized = true;
        }

        public abstract RateSettings GetSettings();

        protected abstract bool RateIsEnabled();

        protected abstract bool ConditionsAreMet();

        protected virtual string GetVersionString()
        {
            return Application.version;
        }

        protected virtual void OnPopupShown()
        {
        }

        protected virtual void OnPopupDismissed()
        {
        }

        protected virtual bool ShouldTriggerIntermediatePopup()
        {
            return false;
        }

        protected virtual void TriggerIntermediatePopup()
        {
        }

        protected virtual void CustomRatePopupBehaviour(Action rateBehaviour, Action cancelBehaviour)
        {
        }

        public void UiFlowLocksRate(bool locks)
        {
            uiFlowLocksRate = locks;
        }

        void Update()
        {
            if (isInitialized && !isShowingPopup)
            {
                activeTime += Time.unscaledDeltaTime;
            }
        }

        /// <summary>Asks for the rating (the intermediate popup first when the game wants it) once the session's
        /// active time, session starts, the version's limit, the UI flow and the game's conditions allow.</summary>
        public void ShowPopupIfConditionsAreMet()
        {
            if (!isInitialized || isShowingPopup || uiFlowLocksRate || activeTime < settings.MinimumActiveTimePerSession || sessionStarts < settings.MinimumSessionStarts)
            {
                return;
            }
            if (settings.QuestionLimitPerVersion > 0 && numPopupsShownInCurrentVersion >= settings.QuestionLimitPerVersion)
            {
                return;
            }
            if (!RateIsEnabled() || !ConditionsAreMet())
            {
                return;
            }
            if (ShouldTriggerIntermediatePopup())
            {
                TriggerIntermediatePopup();
            }
            else
            {
                TriggerRatePopup();
            }
        }

        protected void SetPopupWasSeenFlag()
        {
            hasEverSeenOnePopup = true;
            numPopupsShownInCurrentVersion++;
            PlayerPrefs.SetInt(keyEverSeen, 1);
            PlayerPrefs.SetInt(keyPopupsShown + GetVersionString(), numPopupsShownInCurrentVersion);
            PlayerPrefs.Save();
        }

        /// <summary>Asks for the rating: the native popup is only recorded; the game's own popup is shown through its hook.</summary>
        protected void TriggerRatePopup()
        {
            Record("TriggerRatePopup");
            if (settings != null && settings.WillUseNativePopup)
            {
                OnPopupShown();
                return;
            }
            isShowingPopup = true;
            SetPopupWasSeenFlag();
            CustomRatePopupBehaviour(() =>
            {
                Record("Rate");
                isShowingPopup = false;
                OnPopupShown();
            }, () =>
            {
                isShowingPopup = false;
                OnPopupDismissed();
            });
        }

        void RateManagerDeleagate.PopupWillAppearBehaviour()
        {
            isShowingPopup = true;
        }

        void RateManagerDeleagate.PopupDidAppearBehaviour()
        {
            isShowingPopup = true;
        }

        void RateManagerDeleagate.PopupWillDisappearBehaviour()
        {
        }

        void RateManagerDeleagate.PopupDidDisappearBehaviour()
        {
            isShowingPopup = false;
            OnPopupDismissed();
        }

        void Record(string call)
        {
            LoggedCalls.Add(call);
            Debug.Log("[Rate] " + call);
        }
    }
}
