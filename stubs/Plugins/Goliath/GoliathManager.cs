// Stand-in for the analytics SDK (Mit_Goliath_Native): events are recorded and logged, never sent.
using System.Collections.Generic;
using UnityEngine;

namespace Mit_Goliath_Native
{
    public abstract class GoliathManager : MonoBehaviour
    {
        public enum Environment
        {
            DEV,
            PROD
        }

        public class PostedEvent
        {
            public string Name;
            public string UserId;
            public string SessionId;
            public Dictionary<string, object> Parameters;
        }

        protected static GoliathManager instance;

        public readonly List<PostedEvent> PostedEvents = new List<PostedEvent>();

        string userId = string.Empty;
        string sessionId = string.Empty;
        bool isRunning;

        public bool IsRunning
        {
            get { return isRunning; }
        }

        protected void Awake()
        {
            instance = this;
        }

        protected abstract Environment GetEnvironment();

        public void GoliathStart()
        {
            isRunning = true;
            Debug.Log("[Goliath] start (" + GetEnvironment() + ")");
        }

        public void GoliathStop()
        {
            isRunning = false;
            Debug.Log("[Goliath] stop");
        }

        public void SetUserId(string userId)
        {
            this.userId = userId ?? string.Empty;
        }

        public void SetSessionId(string sessionId)
        {
            this.sessionId = sessionId ?? string.Empty;
        }

        public void PostClientInitEvent(ClientInitData data, string userId, string sessionId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "jailbroken", data.deviceIsJailbroken },
                { "push_enabled", data.pushNotificationsAreEnabled },
                { "push_token", data.pushNotificationsToken },
                { "fb_user_id", data.facebookUserId },
                { "fb_token_for_business", data.facebookTokenForBusiness },
                { "date_of_birth", data.dateOfBirth },
                { "gender", data.gender },
                { "email", data.email }
            };
            Record("client_init", parameters, userId, sessionId);
        }

        public void PostEvent(string name, Dictionary<string, object> parameters)
        {
            Record(name, parameters, userId, sessionId);
        }

        void Record(string name, Dictionary<string, object> parameters, string eventUserId, string eventSessionId)
        {
            PostedEvents.Add(new PostedEvent { Name = name, UserId = eventUserId, SessionId = eventSessionId, Parameters = parameters ?? new Dictionary<string, object>() });
            Debug.Log("[Goliath] event " + name + " (" + (parameters == null ? 0 : parameters.Count) + " parameters)");
        }
    }
}
