/*
 * Keeps the player's gift inbox and sends gift actions to the server. OnGiftReceived files
 * incoming gifts and requests by type in dictionaries keyed by gift id and then raises
 * OnGiftActionReceived. Accept and OnAcceptAll tell the server and remove entries. Sending gifts
 * records a time per friend, which the enabled checks compare against a cooldown.
 * RefreshABTestedParameters replaces the built-in defaults once configuration is parsed.
 */
using System;
using System.Collections.Generic;
using Mit_Facebook;
using UnityEngine;

/// <summary>
/// Gifts between friends: gifts received, requests received and suggestions, each keyed by gift
/// id, and the per-friend cooldowns between gifts.
/// </summary>
public class GiftingManager : MonoBehaviour
{
    public static GiftingManager Instance { get; private set; }

    public string fakeUserName;

    public event Action<soccer.gift_action> OnGiftActionReceived;
    public event Action<soccer.gift_action_result> OnGiftActionResult;

    /// <summary>
    /// Keyed by gift id, so a token with an id already present replaces the old one.
    /// </summary>
    private readonly Dictionary<string, GiftToken> gifts = new Dictionary<string, GiftToken>();
    private readonly Dictionary<string, GiftToken> giftRequests = new Dictionary<string, GiftToken>();
    private readonly Dictionary<string, GiftToken> giftSuggestions = new Dictionary<string, GiftToken>();
    /// <summary>
    /// Keyed by friend id and held only in memory, so cooldowns start over when the app restarts.
    /// </summary>
    private readonly Dictionary<string, DateTime> lastGiftTimes = new Dictionary<string, DateTime>();
    private bool giftingPopupDisabledThisSession;
    private bool giftingEnabled = true;
    /// <summary>
    /// Defaults used until RefreshABTestedParameters reads the configuration.
    /// </summary>
    private int giftCooldownHours = 24;
    private int minLevelForGiftIncentive = 3;
    private soccer.session_state lastSessionState;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        // Cleared only if it still points at this object, so a newer instance survives an older
        // one's destruction.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OnConfigDataParsed()
    {
        RefreshABTestedParameters();
    }

    public void RefreshABTestedParameters()
    {
        ConfigurationManager configuration = ConfigurationManager.Instance;
        if (configuration == null)
        {
            return;
        }
        giftingEnabled = configuration.GetGeneralParameter("giftingEnabled", true);
        giftCooldownHours = configuration.GetAbTestedSocialParameter("giftCooldownHours", 24);
        minLevelForGiftIncentive = configuration.GetAbTestedSocialParameter("giftIncentiveMinLevel", 3);
    }

    public void AddGift(GiftToken token)
    {
        // Tokens without an id are dropped, and so is any type outside the three cases.
        if (token == null || token.giftId == null)
        {
            return;
        }
        switch (token.giftType)
        {
            case GiftToken.GiftType.GIFT_TYPE_GIFT:
                gifts[token.giftId] = token;
                break;
            case GiftToken.GiftType.GIFT_TYPE_REQUEST:
                giftRequests[token.giftId] = token;
                break;
            case GiftToken.GiftType.GIFT_TYPE_SUGGESTION:
                giftSuggestions[token.giftId] = token;
                break;
        }
    }

    /// <summary>
    /// These return the live dictionaries, so a caller's changes alter the inbox itself.
    /// </summary>
    public Dictionary<string, GiftToken> GetGifts()
    {
        return gifts;
    }

    public Dictionary<string, GiftToken> GetGiftRequests()
    {
        return giftRequests;
    }

    public Dictionary<string, GiftToken> GetGiftSuggestions()
    {
        return giftSuggestions;
    }

    public int GetInboxGiftsBadgeCount()
    {
        // Suggestions do not count toward the badge.
        return gifts.Count + giftRequests.Count;
    }

    /// <summary>The gift incentive shows when gifting is on and not held back this session.</summary>
    public bool ConditionsAreMet()
    {
        if (!giftingEnabled || giftingPopupDisabledThisSession)
        {
            return false;
        }
        // With no player data yet the level check passes; for example, a minimum of 3 with level 2
        // gives false.
        return PlayerData.Instance == null || PlayerData.Instance.userData.level >= minLevelForGiftIncentive;
    }

    public void DisableGiftingPopupForFirstSessionAfterFirstLogin()
    {
        giftingPopupDisabledThisSession = true;
    }

    public void UpdateLastRequests(soccer.session_state data)
    {
        lastSessionState = data;
    }

    public bool IsFriendEnabledForGift(string facebookId)
    {
        if (string.IsNullOrEmpty(facebookId))
        {
            return false;
        }
        DateTime last;
        // A friend with no recorded gift is always enabled. Otherwise, with 24 hours, a gift sent
        // 23 hours ago blocks and one sent 25 hours ago allows.
        return !lastGiftTimes.TryGetValue(facebookId, out last) || DateTime.Now - last >= TimeSpan.FromHours(giftCooldownHours);
    }

    public bool IsFriendUserEnabledForGifting(soccer.friend_info friend, bool ignoreCooldown)
    {
        if (friend == null || !giftingEnabled)
        {
            return false;
        }
        // ignoreCooldown skips only the time check; gifting must still be on.
        return ignoreCooldown || IsFriendEnabledForGift(friend.user_id);
    }

    public bool IsFacebookUserEnabledForGifting(FacebookUser user, bool ignoreCooldown)
    {
        if (user == null || !giftingEnabled)
        {
            return false;
        }
        return ignoreCooldown || IsFriendEnabledForGift(user.id);
    }

    public void MarkGiftSent(string friendId)
    {
        lastGiftTimes[friendId] = DateTime.Now;
    }

    /// <summary>Sends a gift to (or asks one from) each of the friends; the server puts it in their inboxes.</summary>
    public void SendGifts(List<string> friendIds, bool requesting)
    {
        soccer.gift_action data = new soccer.gift_action();
        data.type = requesting ? soccer.gift_action_type.REQUEST_GIFT : soccer.gift_action_type.SEND_GIFT;
        data.to_user_ids.AddRange(friendIds);
        ServerConnection.Instance.SendGiftAction(data);
        // Requests start no cooldown; only sent gifts mark each friend.
        if (!requesting)
        {
            foreach (string friendId in friendIds)
            {
                MarkGiftSent(friendId);
            }
        }
    }

    /// <summary>A gift or a request from a friend arrives in the inbox.</summary>
    public void OnGiftReceived(soccer.gift_action data)
    {
        // An action with no sender is not filed, but it still reaches the listeners.
        if (data != null && data.from != null)
        {
            GiftToken token = new GiftToken();
            // Every type other than REQUEST_GIFT is filed as a gift.
            token.giftType = data.type == soccer.gift_action_type.REQUEST_GIFT ? GiftToken.GiftType.GIFT_TYPE_REQUEST : GiftToken.GiftType.GIFT_TYPE_GIFT;
            token.giftId = data.gift_id;
            token.amount = data.amount;
            token.displayName = data.from.display_name;
            token.userId = data.from.user_id;
            token.date = DateTime.Now;
            AddGift(token);
        }
        if (OnGiftActionReceived != null)
        {
            OnGiftActionReceived(data);
        }
    }

    public void GiftResponseReceived(soccer.gift_action_result data)
    {
        if (OnGiftActionResult != null)
        {
            OnGiftActionResult(data);
        }
    }

    /// <summary>An accepted gift, request or suggestion leaves the inbox; the server pays a gift and answers a
    /// request with a gift.</summary>
    public void Accept(GiftToken token)
    {
        if (token == null || token.giftId == null)
        {
            return;
        }
        // Suggestions are removed locally without telling the server.
        if (token.giftType != GiftToken.GiftType.GIFT_TYPE_SUGGESTION)
        {
            soccer.gift_action data = new soccer.gift_action();
            data.type = soccer.gift_action_type.ACCEPT_GIFT;
            data.gift_id = token.giftId;
            ServerConnection.Instance.SendGiftAction(data);
        }
        // Removed from all three dictionaries, since the id may sit in any of them.
        gifts.Remove(token.giftId);
        giftRequests.Remove(token.giftId);
        giftSuggestions.Remove(token.giftId);
    }

    /// <summary>Accepting all gifts and requests empties the inbox; the inbox shown plays its coins and lists what is left.</summary>
    public void OnAcceptAll()
    {
        // Copies are iterated because Accept removes entries from the dictionaries being read.
        foreach (GiftToken token in new List<GiftToken>(gifts.Values))
        {
            Accept(token);
        }
        foreach (GiftToken token in new List<GiftToken>(giftRequests.Values))
        {
            Accept(token);
        }
        gifts.Clear();
        giftRequests.Clear();
        // FindObjectOfType finds the inbox only while one is active in the scene.
        UIPlayWithFriendsInboxSection inbox = FindObjectOfType<UIPlayWithFriendsInboxSection>();
        if (inbox != null)
        {
            inbox.StartAcceptAllCoinsAnim();
            inbox.RefillScroller();
        }
    }

    public void ResetCoroutineData()
    {
        giftSuggestions.Clear();
    }
}
