/*
 * Builds a flat recipient list from two sources, game friends and invitable Facebook users. Each
 * entry is wrapped in UIFriendData with only one of the two set. When requesting, every friend is
 * listed; when sending, each one must pass GiftingManager's eligibility check. The list is rebuilt
 * on every show and cleared on hide. Send-to-all collects the ids of entries with game friend info
 * and closes the panel through UIRoot.
 */
using System.Collections.Generic;
using Mit_Facebook;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Send gifts to friends (or ask them for one): lists the friends that can receive one now and
/// sends to those the player picks.
/// </summary>
public class UISendGiftsPanel : MonoBehaviour
{
    public Text tfTitle;

    public Text tfCount;

    private readonly List<UIFriendData> friends = new List<UIFriendData>();

    public bool RequestingGift { get; private set; }

    public IList<UIFriendData> Friends
    {
        get { return friends; }
    }

    public void OnShow(bool requestingGift)
    {
        RequestingGift = requestingGift;
        friends.Clear();
        // A null list from the manager is treated as empty.
        List<soccer.friend_info> gameFriends = PlayWithFriendsManager.Instance.GetFriendsList() ?? new List<soccer.friend_info>();
        foreach (soccer.friend_info friend in gameFriends)
        {
            // Requesting a gift skips the eligibility check.
            if (requestingGift || GiftingManager.Instance.IsFriendUserEnabledForGifting(friend, false))
            {
                friends.Add(new UIFriendData { friendInfo = friend });
            }
        }
        List<FacebookUser> invitable = PlayWithFriendsManager.Instance.GetInvitableList() ?? new List<FacebookUser>();
        foreach (FacebookUser user in invitable)
        {
            if (requestingGift || GiftingManager.Instance.IsFacebookUserEnabledForGifting(user, false))
            {
                friends.Add(new UIFriendData { facebookUser = user });
            }
        }
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString(requestingGift ? "gifting_request_title" : "gifting_send_title");
        }
        if (tfCount != null)
        {
            // The count covers both game friends and Facebook users.
            tfCount.text = friends.Count.ToString();
        }
    }

    public void OnHide()
    {
        friends.Clear();
    }

    public void Signal_OnSendToAllRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        List<string> friendIds = new List<string>();
        foreach (UIFriendData friend in friends)
        {
            // Entries built from Facebook users carry no friendInfo, so no id is collected for
            // them.
            if (friend.friendInfo != null)
            {
                friendIds.Add(friend.friendInfo.user_id);
            }
        }
        // The request flag is passed through, so the same call covers sending and asking.
        GiftingManager.Instance.SendGifts(friendIds, RequestingGift);
        UIRoot.Instance.RemoveSendGiftsPanel();
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveSendGiftsPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
