/*
 * Keeps the friend list the server returned, when each friend was last reported online, and the
 * challenge in progress. A friends request sets IsFriendsRequesting until FriendsResponseReceived
 * replaces the list. Outgoing challenges and accepted incoming ones both go through
 * CurrentRequestData and ChallengeActive. An incoming request from the friend being challenged
 * starts the match through PlayChallenge. Any other incoming request is stored, announced by a
 * notification and raised through OnChallengeReceived until it is answered or cleared. Cooldowns
 * and received requests survive ClearFriendsList, and only ResetPlayWithFriendsData clears them.
 */
using System;
using System.Collections.Generic;
using Mit_Facebook;
using UnityEngine;

/// <summary>
/// Friends the server lists, who of them was online lately, challenges sent to and received from
/// them, and per-friend cooldowns between challenges.
/// </summary>
public class PlayWithFriendsManager : Manager<PlayWithFriendsManager>
{
    /// <summary>
    /// Set when a challenge is sent or accepted. Cleared when the current opponent declines, when a
    /// different opponent is matched, or on reset.
    /// </summary>
    public bool ChallengeActive;
    public bool IsFriendsRequesting;
    public bool IsAskingForPendingApprequests;
    /// <summary>
    /// The request sent or accepted last. IsCurrentOpponent compares user ids against its
    /// opponent_id.
    /// </summary>
    public soccer.match_request CurrentRequestData;

    public event Action<soccer.match_request> OnChallengeReceived;
    public event Action<soccer.match_request_declined> OnChallengeDeclined;

    private List<soccer.friend_info> friends = new List<soccer.friend_info>();
    private List<FacebookUser> invitableFriends = new List<FacebookUser>();
    /// <summary>
    /// Holds the local time until which each friend can't be challenged. A friend with no entry can
    /// be challenged.
    /// </summary>
    private readonly Dictionary<string, DateTime> friendCooldowns = new Dictionary<string, DateTime>();
    /// <summary>
    /// Holds the Time.realtimeSinceStartup of each friend's last online report. Entries are
    /// overwritten on later reports and removed only by ClearFriendsList.
    /// </summary>
    private readonly Dictionary<string, float> lastSeenOnline = new Dictionary<string, float>();
    private readonly List<soccer.match_request> receivedRequests = new List<soccer.match_request>();
    /// <summary>
    /// The window, in seconds, that counts as recently online. It is 600 unless the configuration
    /// overrides it.
    /// </summary>
    private float recentlyOnlineSeconds = 600f;

    public void OnConfigDataParsed()
    {
        if (ConfigurationManager.Instance != null)
        {
            recentlyOnlineSeconds = ConfigurationManager.Instance.GetGeneralParameter("friendRecentlyOnlineSeconds", 600f);
        }
    }

    public void FriendsResponseReceived(List<soccer.friend_info> friendsList)
    {
        // A null list is stored as empty, so GetFriendsList never returns null.
        friends = friendsList ?? new List<soccer.friend_info>();
        IsFriendsRequesting = false;
    }

    public void SendFriendsRequest()
    {
        IsFriendsRequesting = true;
        // The flag stays set until FriendsResponseReceived clears it.
        ServerConnection.Instance.SendFriendsRequest(SoccerFacebook.Instance.FriendIds);
    }

    public void ClearFriendsList()
    {
        friends = new List<soccer.friend_info>();
        invitableFriends = new List<FacebookUser>();
        // Cooldowns, received requests and the current challenge are kept here.
        // ResetPlayWithFriendsData clears those.
        lastSeenOnline.Clear();
    }

    public void ResetPlayWithFriendsData()
    {
        ChallengeActive = false;
        CurrentRequestData = null;
        receivedRequests.Clear();
        friendCooldowns.Clear();
    }

    public List<soccer.friend_info> GetFriendsList()
    {
        // Returns the list the manager holds, not a copy.
        return friends;
    }

    public List<FacebookUser> GetInvitableList()
    {
        return invitableFriends;
    }

    public void SetInvitableList(List<FacebookUser> users)
    {
        invitableFriends = users ?? new List<FacebookUser>();
    }

    /// <summary>Invites the given social friends (null: the ones the player picks) through the social app's request dialog.</summary>
    public void InviteFriendsByNativeSelector(List<string> userIds)
    {
        IsAskingForPendingApprequests = true;
        SoccerFacebook.Instance.AppRequest(LocalizationManager.Instance.GetLocaleString("friends_invite_propose_title"), userIds, sent =>
        {
            // The flag is cleared whatever the outcome of the dialog.
            IsAskingForPendingApprequests = false;
        });
    }

    public soccer.friend_info GetFriend(string userId)
    {
        if (string.IsNullOrEmpty(userId))
        {
            return null;
        }
        // Skips null entries and returns the first friend with a matching user_id.
        return friends.Find(f => f != null && f.user_id == userId);
    }

    public bool IsFriend(string userId)
    {
        return GetFriend(userId) != null;
    }

    public void SetFriendOnline(string userId, bool online)
    {
        // An offline report changes nothing, so a friend reported online at 100 s still counts as
        // recently online until 700 s with the default 600 s window.
        if (online)
        {
            lastSeenOnline[userId] = Time.realtimeSinceStartup;
        }
    }

    public bool WasFriendRecentlyOnline(string userId)
    {
        float seen;
        // A null id, or a friend never reported online, counts as not recently online.
        return userId != null && lastSeenOnline.TryGetValue(userId, out seen) && Time.realtimeSinceStartup - seen <= recentlyOnlineSeconds;
    }

    public int GetFriendsOnlineNumber()
    {
        int count = 0;
        foreach (soccer.friend_info friend in friends)
        {
            if (friend != null && WasFriendRecentlyOnline(friend.user_id))
            {
                count++;
            }
        }
        return count;
    }

    public void SetFriendCooldown(string userId, DateTime until)
    {
        // Replaces any earlier cooldown for the same friend.
        friendCooldowns[userId] = until;
    }

    /// <summary>A friend can be challenged once the cooldown set after the last challenge ends.</summary>
    public bool CanInteractWithFriend(string userId)
    {
        DateTime until;
        if (userId != null && friendCooldowns.TryGetValue(userId, out until))
        {
            // Compares local time, so until must be in local time as well.
            return DateTime.Now >= until;
        }
        return true;
    }

    public void SendMatchWithFriendsRequest(string userId, int tierId)
    {
        // Each call builds a new request and replaces any earlier challenge. The flag is set
        // before sending, so a reply that arrives early is already recognised.
        CurrentRequestData = new soccer.match_request();
        CurrentRequestData.opponent_id = userId;
        CurrentRequestData.tier_id = tierId;
        ChallengeActive = true;
        ServerConnection.Instance.SendMatchWithFriendRequest(CurrentRequestData);
    }

    public bool IsCurrentOpponent(string userId)
    {
        return CurrentRequestData != null && CurrentRequestData.opponent_id == userId;
    }

    /// <summary>A request from the friend challenged is the challenge taken: the match is queued for as
    /// matchmaking does. Any other is a challenge received.</summary>
    public void PlayWithFriendReceived(soccer.match_request data)
    {
        // On a reply from the challenged friend, the match uses the tier stored in
        // CurrentRequestData, not the tier in data.
        if (ChallengeActive && IsCurrentOpponent(data.opponent_id))
        {
            PlayChallenge();
            return;
        }
        receivedRequests.Add(data);
        SoccerNotification.NotificationsManager.Instance.EnqueueNotification(new SoccerNotification.ChallengeReceivedNotifData(data, 0f, 10f));
        if (OnChallengeReceived != null)
        {
            OnChallengeReceived(data);
        }
    }

    /// <summary>A received challenge taken: its tier is queued for with the challenger, as the challenger does.</summary>
    public void AcceptChallenge(soccer.match_request data)
    {
        // Analytics reads data.tier_id here. CurrentRequestData is replaced only afterwards, so
        // that PlayChallenge reads the accepted tier.
        OnChallengeAnswered(data, "accepted");
        CurrentRequestData = data;
        ChallengeActive = true;
        PlayChallenge();
    }

    public void DeclineChallenge(soccer.match_request data)
    {
        OnChallengeAnswered(data, "declined");
        // The decline goes to the challenger's id.
        ServerConnection.Instance.SendMatchWithFriendDeclined(data.opponent_id);
    }

    private void OnChallengeAnswered(soccer.match_request data, string action)
    {
        receivedRequests.Remove(data);
        // tiersData must hold data.tier_id.
        TierData tier = ConfigurationManager.Instance.tiersData[data.tier_id];
        SoccerAnalyticsEvents.Instance.OnFacebookChallengeReceived(tier.gameplayType == GameManager.GameplayTypes.Penaltykick, tier.id, GameManager.Instance.IsOffgame, false, action);
    }

    private void PlayChallenge()
    {
        TierData tier = ConfigurationManager.Instance.tiersData[CurrentRequestData.tier_id];
        // The stage name, and whether the tier's package is anything other than Local, are stored
        // in UIMatchMakingPage statics before gameplay starts.
        UIMatchMakingPage.StageToLoad = tier.stageName;
        UIMatchMakingPage.StageIsExternal = tier.package != StagePackage.Local;
        GameManager.Instance.StartGameplay(tier, tier.id);
    }

    public List<soccer.match_request> GetReceivedRequests()
    {
        return receivedRequests;
    }

    public void DeclineInviteReceived(soccer.match_request_declined data)
    {
        // Only a decline from the current opponent ends the challenge. Every decline still reaches
        // OnChallengeDeclined listeners.
        if (data != null && IsCurrentOpponent(data.opponent_id))
        {
            ChallengeActive = false;
        }
        if (OnChallengeDeclined != null)
        {
            OnChallengeDeclined(data);
        }
    }

    /// <summary>The challenge is over once the match is found with the friend or another player.</summary>
    public void CheckIfMatchedForChallenge(string opponentId)
    {
        // Only a match with a different opponent clears the flag. A match with the challenged
        // friend leaves it set.
        if (ChallengeActive && !IsCurrentOpponent(opponentId))
        {
            ChallengeActive = false;
        }
    }

    public void OnMatchAcceptedOrDeclined()
    {
        // Drops every stored incoming request, not just the one answered.
        receivedRequests.Clear();
    }
}
