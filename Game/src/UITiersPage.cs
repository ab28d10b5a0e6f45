/*
 * Builds the stadium choice page for the current off-game gameplay type. On show, it collects that
 * type's tiers from configuration and sorts them by entry fee. It then picks the starting card and
 * hands both to the scroller, which creates one card per tier. The start is the card remembered
 * for that type, or the most expensive affordable tier when the static flag asks for it. Hiding
 * the page clears the scroller's cards. Back and play-with-friends change the page through the
 * game manager and then the UI manager, in that order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stadium choice before a match: one card per tier of the chosen gameplay type; pressing a
/// card starts the match on its stadium.
/// </summary>
public class UITiersPage : MonoBehaviour
{
    /// <summary>
    /// When set, the page opens on the most expensive affordable tier instead of the remembered
    /// one. This code never resets it.
    /// </summary>
    public static bool ShowMoreExpensiveTier;

    /// <summary>
    /// Cleared on every show of the page.
    /// </summary>
    public static bool GoneInPlaying;

    public static bool FirstTimeInTiersPageShooting;

    public static bool FirstTimeInTiersPageAttackerDefender;

    public UITiersScroller tiersScroller;

    public static List<TierData> GetTiers(GameManager.GameplayTypes type)
    {
        List<TierData> tiers = new List<TierData>();
        foreach (KeyValuePair<int, TierData> pair in ConfigurationManager.Instance.tiersData)
        {
            if (pair.Value.gameplayType == type)
            {
                tiers.Add(pair.Value);
            }
        }
        // Sorts by entry fee, then by id when fees are equal, so the order is stable. For example,
        // fees 500/100/100 with ids 3/2/1 give ids 1, 2, 3.
        tiers.Sort((a, b) => a.entryFee != b.entryFee ? a.entryFee.CompareTo(b.entryFee) : a.id.CompareTo(b.id));
        return tiers;
    }

    private void Signal_OnShow(UIPage page)
    {
        GameManager.GameplayTypes type = GameManager.Instance.GameplayTypeForOffgame;
        List<TierData> tiers = GetTiers(type);
        // The card last saved for this type, or 0 when none was saved yet.
        int startIdx = UITiersScroller.GetLastScrollerIdx(type);
        if (ShowMoreExpensiveTier)
        {
            // Walks from the most expensive tier down and stops at the first one that is not
            // marked coming soon and that the player can pay in soft currency. If no tier fits,
            // the remembered index stays.
            for (int i = tiers.Count - 1; i >= 0; i--)
            {
                if (!tiers[i].isComingSoon && PlayerData.Instance.CanAfford(CostData.CurrencyType.SoftCurrency, tiers[i].entryFee))
                {
                    startIdx = i;
                    break;
                }
            }
        }
        tiersScroller.gameObject.SetActive(true);
        tiersScroller.Setup(type, tiers, startIdx);
        GoneInPlaying = false;
        // Input is re-enabled on show; the back signal ignores presses while it is disabled.
        UIRoot.InputsEnabled = true;
        if (SoccerAnalyticsEvents.Instance != null)
        {
            SoccerAnalyticsEvents.Instance.OnUITiersPageEnter();
        }
    }

    private void Signal_OnHide(UIPage page)
    {
        tiersScroller.Clear();
    }

    public bool ActualTiersInfoIsActive()
    {
        UITierItem item = GetActualTiers();
        // True only when the current card exists and its root object is inactive.
        return item != null && item.rootGo != null && !item.rootGo.activeSelf;
    }

    public UITierItem GetActualTiers()
    {
        return tiersScroller != null ? tiersScroller.ActualItem : null;
    }

    public void Signal_OnBackRelease()
    {
        if (!UIRoot.InputsEnabled)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        // The game manager is told about the page change before the UI manager switches to the
        // page.
        GameManager.Instance.OnChangingToPage("MainPage");
        UIManager.Instance.GoToPage("MainPage");
    }

    public void PlayWithFriendsClick()
    {
        // The section is requested before the page change, so the friends page can open on its
        // play section.
        UIPlayWithFriendsPage.requestedSection = UIPlayWithFriendsPage.Sections.playSection;
        GameManager.Instance.OnChangingToPage("PlayWithFriendsPage");
        UIManager.Instance.GoToPage("PlayWithFriendsPage");
    }
}
