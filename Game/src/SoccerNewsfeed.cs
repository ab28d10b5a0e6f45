/*
 * Adapts the newsfeed base manager to the game. It supplies settings, limits parameter checks to
 * one every 30 seconds, and tracks the urgent board's lifecycle. A board that appears while
 * another page is active is dismissed at once. Otherwise an input-blocking popup is pushed and
 * then popped when the board disappears. On disappearing, the connection timeout is also
 * re-enabled and the active page is told to refresh its newsfeed button.
 */
using System;
using UnityEngine;
using Mit_McServices;
using Mit_McServices.Newsfeed;
using Mit_McServices.Newsfeed.Settings;

public class SoccerNewsfeed : NewsfeedManager
{
    private bool isWaitingForUrgentToAppear;
    /// <summary>
    /// float.MinValue makes the first ParametersCheckIsAllowed call pass.
    /// </summary>
    private float lastCheckTimestamp = float.MinValue;
    private bool isInputBlockingPopupPushed;

    /// <summary>
    /// Casts the base class's stored instance, so it throws if that instance is some other
    /// NewsfeedManager subtype.
    /// </summary>
    public new static SoccerNewsfeed Instance
    {
        get { return (SoccerNewsfeed)instance; }
    }

    public bool IsWaitingForUrgentToAppear
    {
        get
        {
            return isWaitingForUrgentToAppear;
        }
    }

    /// <summary>
    /// This hides the base method rather than overriding it, so the flag is set only when called
    /// through a SoccerNewsfeed reference.
    /// </summary>
    public new bool ShowUrgentBoard()
    {
        isWaitingForUrgentToAppear = true;

        return base.ShowUrgentBoard();
    }

    public bool ParametersCheckIsAllowed()
    {
        // With calls at 10 and 25 seconds, the first returns true and the second false; the next
        // true comes at 40 seconds or later.
        float currentTimestamp = PluginsUtils.GetNativeRealtimeSinceStartup();

        if (currentTimestamp - lastCheckTimestamp >= 30f)
        {
            lastCheckTimestamp = currentTimestamp;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds the newsfeed settings for this application.
    /// </summary>
    /// <returns>The newsfeed settings.</returns>
    public override NewsfeedSettings Game_GetSettings()
    {
        NewsfeedSettings settings = new NewsfeedSettings
        {
            ApplicationId = PluginsUtils.GetBundleIdentifier(),
            IsSandbox = PluginsUtils.IsDevelopmentBuild(),
            HasToShowBadge = false,
            MinimumSessionDuration = 3,
        };

        return settings;
    }

    private string GetUserId()
    {
        return PluginsUtils.GetUserId();
    }

    public override void Game_OnBoardWillAppear()
    {
    }

    public override void Game_OnBoardDidAppear()
    {
        // An urgent board shown over any page other than the main page is dismissed immediately.
        if (UIManager.Instance.ActivePage != UIRoot.Instance.MainPage.GetComponent<UIPage>())
        {
            DismissBoard();

            return;
        }

        isWaitingForUrgentToAppear = false;

        UIManager.Instance.PushPopup("InputBlockingPopup");
        // Records the push so that only this popup is popped when the board disappears.
        isInputBlockingPopupPushed = true;
    }

    public override void Game_OnBoardWillDisappear()
    {
    }

    public override void Game_OnBoardDidDisappear()
    {
        if (isInputBlockingPopupPushed)
        {
            isInputBlockingPopupPushed = false;
            UIManager.Instance.PopPopup();
        }

        isWaitingForUrgentToAppear = false;

		ServerConnection.Instance.EnableConnectionTimeout();

        UIPage page = UIManager.Instance.ActivePage;
        if (page != null)
        {
            // SendMessage reaches every component on the page's object that has an
            // UpdateNewsfeedButton method.
            page.gameObject.SendMessage("UpdateNewsfeedButton");
        }
    }

    public override void Game_OnAvailabilityChanged(uint availability)
    {
    }

    public override void Game_OnUnreadMessagesCountChanged(uint currentUnreadMessagesCount)
    {
    }

    /// <summary>
    /// Determines whether there are unread urgent messages that can be shown.
    /// </summary>
    /// <returns><c>true</c> if there are urgent messages to show; otherwise, <c>false</c>.</returns>
    public bool AreThereShowableUrgents()
    {
        return (GetUnreadUrgentMessagesCount() > 0 && CanShowUrgentBoard());
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("MIT_DEBUG")]
    public void Debug()
    {
        int unreadMessagesCount = GetUnreadMessagesCount();
        int unreadUrgentMessagesCount = GetUnreadUrgentMessagesCount();
        int messageCount = GetMessagesCount();

        bool canShowUrgentBoard = CanShowUrgentBoard();
        bool isRunning = IsRunning();
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("MIT_DEBUG")]
    private static void Log(string logStr)
    {
    }
}
