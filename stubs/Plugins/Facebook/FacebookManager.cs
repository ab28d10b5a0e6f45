// Stand-in for the social sign-in SDK (Mit_Facebook): the manager the game's wrapper derives from.
// Nobody is ever logged in: a login attempt fails, a feed post is not made.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mit_Facebook
{
    public abstract class FacebookManager : MonoBehaviour
    {
        protected static FacebookManager instance;

        public readonly List<string> LoggedCalls = new List<string>();

        bool isInitialized;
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
            get { return false; }
        }

        public string UserId
        {
            get { return string.Empty; }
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
            Game_OnLogInFail("not logged in");
        }

        public void LogOut()
        {
            Record("LogOut");
        }

        public bool CheckPermission(string permission)
        {
            return false;
        }

        public void RefreshPermissionsDeclined()
        {
            Record("RefreshPermissionsDeclined");
        }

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
