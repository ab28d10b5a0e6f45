/*
 * Invites Facebook friends through PlayWithFriendsManager. OnShow records which screen asked and
 * how many friends can be invited. The invite button fetches the list again, collects the friends'
 * ids, passes them to the native selector and closes the panel.
 */
using System.Collections.Generic;
using Mit_Facebook;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Invite Facebook friends to the game; origin tells which screen asked (for analytics).
/// </summary>
public class UIFriendsInvitePanel : MonoBehaviour
{
    public Text tfCount;

    public string Origin { get; private set; }

    public int InvitableCount { get; private set; }

    public void OnShow(string origin)
    {
        Origin = origin;
        List<FacebookUser> invitable = PlayWithFriendsManager.Instance.GetInvitableList();
        // A null list counts as 0.
        InvitableCount = invitable != null ? invitable.Count : 0;
        if (tfCount != null)
        {
            tfCount.text = InvitableCount.ToString();
        }
    }

    /// <summary>
    /// Nothing is cleared, so Origin and InvitableCount keep their last values.
    /// </summary>
    public void OnHide()
    {
    }

    public void Signal_OnInviteRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        // The list is fetched again at press time, so it can differ from the count shown. A null
        // list sends an empty id list.
        List<FacebookUser> invitable = PlayWithFriendsManager.Instance.GetInvitableList() ?? new List<FacebookUser>();
        List<string> ids = new List<string>();
        foreach (FacebookUser user in invitable)
        {
            ids.Add(user.id);
        }
        PlayWithFriendsManager.Instance.InviteFriendsByNativeSelector(ids);
        UIRoot.Instance.RemoveFriendsInvitePanel();
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveFriendsInvitePanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
