/*
 * Shows the penalty kick tiers for a friend challenge. The items are flagged for challenge after
 * the scroller builds them and are cleared on hide. Back returns to backTo, or to the main page
 * when it is empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stadium choice for a challenge sent to a friend: the free kicks tier cards, flagged for
/// challenge, send the request instead of starting a match.
/// </summary>
public class UIChallengeTiersPage : MonoBehaviour
{
    public static string backTo = string.Empty;

    public UITiersScroller tiersScroller;

    private void Signal_OnShow(UIPage page)
    {
        GameManager.GameplayTypes type = GameManager.GameplayTypes.Penaltykick;
        List<TierData> tiers = UITiersPage.GetTiers(type);
        tiersScroller.gameObject.SetActive(true);
        tiersScroller.Setup(type, tiers, 0);
        foreach (UITierItem item in tiersScroller.Items)
        {
            // Set after Setup, because Setup is what creates the items.
            item.IsForChallenge = true;
        }
        UIRoot.InputsEnabled = true;
    }

    private void Signal_OnHide(UIPage page)
    {
        tiersScroller.Clear();
    }

    public bool ActualTiersInfoIsActive()
    {
        UITierItem item = GetActualTiers();
        // True only when there is a current item and its rootGo exists and is inactive.
        return item != null && item.rootGo != null && !item.rootGo.activeSelf;
    }

    public UITierItem GetActualTiers()
    {
        return tiersScroller != null ? tiersScroller.ActualItem : null;
    }

    public void Signal_OnBackRelease()
    {
        string page = string.IsNullOrEmpty(backTo) ? "MainPage" : backTo;
        // The leaderboard case goes to the main page first and then pushes the popup on top of it.
        if (page == "LeaderboardPopup")
        {
            GameManager.Instance.OnChangingToPage("MainPage");
            UIManager.Instance.GoToPage("MainPage");
            UIManager.Instance.PushPopup("LeaderboardPopup");
            return;
        }
        GameManager.Instance.OnChangingToPage(page);
        UIManager.Instance.GoToPage(page);
    }
}
