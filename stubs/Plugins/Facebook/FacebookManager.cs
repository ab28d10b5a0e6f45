// Stand-in for the social sign-in SDK (Mit_Facebook): the manager the game's wrapper derives from.
// A login attempt (only ever on the player's press) signs in as the account the FACEBOOK_ACCOUNT environment
// variable names, "id;name;friendId,friendId"; with none set it fails. The access token it gives is "id;name", which
// the game server stand-in trusts as the real server trusts Facebook's answer for a token. A feed post is not made;
// app requests to friends are recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mit_Facebook
{
    public abstract class FacebookManager : MonoBehaviour
    {
        protected static FacebookManager instance;

        public readonly List<string> LoggedCalls = new List<string>();

        public const string AccountSetting = "FACEBOOK_ACCOUNT";

        bool isInitialized;
        string[] account;
        string feedLink = string.Empty;
        string feedLinkName = string.Empty;
        string feedPictureLink = string.Empty;
        readonly Dictionary<string, FacebookUser> invitableFriendsById = new Dictionary<string, FacebookUser>();

        public bool IsInitialized
        {
            get { return isInitialized; }
        }

        public bool IsLoggedIn
        {
            get { return account != null; }
        }

        public string UserId
        {
            get { return account != null ? account[0] : string.Empty; }
        }

        public string AccessToken
        {
            get { return account != null ? account[0] + ";" + account[1] : string.Empty; }
        }

        public List<string> FriendIds
        {
            get { return account != null ? new List<string>(account[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) : new List<string>(); }
        }

        public string TokenForBusiness
        {
            get { return string.Empty; }
        }

        public string Birthday
        {
            get { return string.Empty; }
        }

        public string Email
        {
            get { return string.Empty; }
        }

        public Dictionary<string, FacebookUser> InvitableFriendsById
        {
            get { return invitableFriendsById; }
        }

        protected void Awake()
        {
            instance = this;
        }

        protected void SetFeedOptions(string link, string linkName, string pictureLink)
        {
            feedLink = link;
            feedLinkName = linkName;
            feedPictureLink = pictureLink;
        }

        /// <summary>Initializes the SDK; with nobody logged in it completes without login.</summary>
        protected void InitFacebook(int friendsLimit, int invitableFriendsLimit, int requestsLimit)
        {
            Record("InitFacebook");
            isInitialized = true;
            Game_OnInitalizationWithoutLoginCompleted();
        }

        public void LogIn()
        {
            LogIn(string.Empty);
        }

        public void LogIn(string permission)
        {
            Record("LogIn " + permission);
            StartCoroutine(Answer());
        }

        /// <summary>The SDK answers a login on a later frame, after its dialog.</summary>
        System.Collections.IEnumerator Answer()
        {
            yield return null;
            string[] named = (Environment.GetEnvironmentVariable(AccountSetting) ?? string.Empty).Split(';');
            if (named.Length < 2 || named[0].Trim().Length == 0)
            {
                Game_OnLogInFail("no account set");
                yield break;
            }
            account = new[] { named[0].Trim(), named[1].Trim(), named.Length > 2 ? named[2].Trim() : string.Empty };
            Game_OnLogInSuccess();
        }

        public void LogOut()
        {
            Record("LogOut");
            account = null;
        }

        /// <summary>
        /// The permission argument is ignored, so every permission counts as granted while logged
        /// in and none otherwise, whereas Facebook grants permissions one by one and lets the user
        /// decline some.
        /// </summary>
        public bool CheckPermission(string permission)
        {
            return IsLoggedIn;
        }

        public void AppRequest(string message, List<string> to, Action<bool> callback)
        {
            Record("AppRequest " + message + " to " + (to != null ? string.Join(",", to.ToArray()) : "picked friends"));
            if (callback != null)
            {
                callback(IsLoggedIn);
            }
        }

        public void RefreshPermissionsDeclined()
        {
            Record("RefreshPermissionsDeclined");
        }

        /// <summary>
        /// No post is made and the callback always gets false, whereas Facebook's feed dialog can
        /// report a completed post.
        /// </summary>
        public void Feed(string message, Action<bool> callback)
        {
            Record("Feed " + message);
            if (callback != null)
            {
                callback(false);
            }
        }

        public void LogPurchase(float price, string currency)
        {
            Record("LogPurchase " + price + " " + currency);
        }

        protected abstract void Game_OnInitializationWithSuccessfulLoginCompleted();

        protected abstract void Game_OnInitalizationWithoutLoginCompleted();

        protected abstract void Game_OnLogInSuccess();

        protected abstract void Game_OnLogInFail();

        protected abstract void Game_OnLogInFail(string error);

        protected abstract void Game_OnInvitableFriendsParsingFinished();

        void Record(string call)
        {
            LoggedCalls.Add(call);
            Log(call);
        }

        protected static void Log(string logStr)
        {
            Debug.Log("[Facebook] " + logStr);
        }
    }
}
