// Stand-in for the newsfeed service (Mit_McServices): the manager the game's wrapper derives from. No feed
// server answers, so the feed stays empty unless a caller adds messages; the board is plain state.
using System.Collections.Generic;
using Mit_McServices.Newsfeed;
using Mit_McServices.Newsfeed.Settings;
using UnityEngine;

namespace Mit_McServices
{
    public abstract class NewsfeedManager : MonoBehaviour
    {
        protected static NewsfeedManager instance;

        public readonly List<string> LoggedCalls = new List<string>();
        public readonly List<NewsfeedMessage> Messages = new List<NewsfeedMessage>();

        NewsfeedSettings settings;
        bool isRunning;
        bool isShowingNewsfeed;
        bool isPayingUser;

        public static NewsfeedManager Instance
        {
            get { return instance; }
        }

        public bool IsShowingNewsfeed
        {
            get { return isShowingNewsfeed; }
        }

        public int TotalNews
        {
            get { return GetMessagesCount(); }
        }

        public int UnreadNews
        {
            get { return GetUnreadMessagesCount(); }
        }

        public bool IsPayingUser
        {
            get { return isPayingUser; }
        }

        protected void Awake()
        {
            instance = this;
        }

        void Start()
        {
            settings = Game_GetSettings();
            isRunning = settings != null;
        }

        public abstract NewsfeedSettings Game_GetSettings();

        public abstract void Game_OnBoardWillAppear();

        public abstract void Game_OnBoardDidAppear();

        public abstract void Game_OnBoardWillDisappear();

        public abstract void Game_OnBoardDidDisappear();

        public abstract void Game_OnAvailabilityChanged(uint availability);

        public abstract void Game_OnUnreadMessagesCountChanged(uint currentUnreadMessagesCount);

        public bool IsRunning()
        {
            return isRunning;
        }

        public void SetPayingUser(bool isPaying)
        {
            isPayingUser = isPaying;
            Record("SetPayingUser " + isPaying);
        }

        public int GetMessagesCount()
        {
            return Messages.Count;
        }

        public int GetUnreadMessagesCount()
        {
            return Messages.FindAll(m => !m.IsRead).Count;
        }

        public int GetUnreadUrgentMessagesCount()
        {
            return Messages.FindAll(m => !m.IsRead && m.IsUrgent).Count;
        }

        public bool CanShowUrgentBoard()
        {
            return isRunning && !isShowingNewsfeed;
        }

        public bool ShowBoard()
        {
            if (isShowingNewsfeed)
            {
                return false;
            }
            Record("ShowBoard");
            isShowingNewsfeed = true;
            Game_OnBoardWillAppear();
            Game_OnBoardDidAppear();
            if (isShowingNewsfeed)
            {
                bool hadUnread = GetUnreadMessagesCount() > 0;
                Messages.ForEach(m => m.IsRead = true);
                if (hadUnread)
                {
                    Game_OnUnreadMessagesCountChanged(0);
                }
            }
            return true;
        }

        public bool ShowUrgentBoard()
        {
            if (!CanShowUrgentBoard() || GetUnreadUrgentMessagesCount() == 0)
            {
                return false;
            }
            return ShowBoard();
        }

        public void DismissBoard()
        {
            if (!isShowingNewsfeed)
            {
                return;
            }
            Record("DismissBoard");
            Game_OnBoardWillDisappear();
            isShowingNewsfeed = false;
            Game_OnBoardDidDisappear();
        }

        void Record(string call)
        {
            LoggedCalls.Add(call);
            UnityEngine.Debug.Log("[Newsfeed] " + call);
        }
    }
}
