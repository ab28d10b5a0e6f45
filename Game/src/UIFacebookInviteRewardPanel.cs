/*
 * Shows how many referral rewards the player has, from a list passed to OnShow and exposed through
 * Rewards. OnHide swaps in an empty list, so Rewards is empty between shows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rewards earned from friends who joined through the player's invites.
/// </summary>
public class UIFacebookInviteRewardPanel : MonoBehaviour
{
    public Text tfCount;

    private List<soccer.referral_reward_info> rewards = new List<soccer.referral_reward_info>();

    public IList<soccer.referral_reward_info> Rewards
    {
        get { return rewards; }
    }

    public void OnShow(List<soccer.referral_reward_info> friendsInviteRewardList)
    {
        // The given list is stored by reference, and a null list becomes an empty one, so the
        // count shows 0.
        rewards = friendsInviteRewardList ?? new List<soccer.referral_reward_info>();
        if (tfCount != null)
        {
            tfCount.text = rewards.Count.ToString();
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void OnHide()
    {
        // A new list is assigned rather than clearing the old one, so the caller's list is left
        // untouched.
        rewards = new List<soccer.referral_reward_info>();
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveFacebookInviteRewardPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
