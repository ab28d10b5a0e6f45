/*
 * Keeps two pieces of state, a pending deal flag and a pending kit id, and turns them into the
 * visibility of two bubbles. Every setter calls RefreshUI with the last known connection state, so
 * both bubbles are always recomputed together. The kit bubble wins: while it shows, the deal
 * bubble stays hidden. Other code reaches the component through the static Instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The small bubble over the footer's shop button: "new deal" while a promo the player has not
/// seen runs, "new kit" when an official kit arrives. Promos listed as no-bubble never raise it.
/// </summary>
public class UIPromoSmallBadgeStateManager : MonoBehaviour
{
    /// <summary>
    /// Cleared in OnDestroy only while it still points at this object, so destroying an older
    /// instance never nulls a newer one.
    /// </summary>
    public static UIPromoSmallBadgeStateManager Instance { get; private set; }

    public GameObject bubbleNewDeal;

    public GameObject bubbleNewKit;

    public Text tfNewDeal;

    public Text tfNewKit;

    public List<string> noNewDealPromoIds = new List<string>();

    private bool newDeal;

    /// <summary>
    /// -1 means no kit. RefreshUI shows the kit bubble only for ids above zero, so an id of 0 also
    /// hides it.
    /// </summary>
    private int newKitId = -1;

    /// <summary>
    /// Starts true, so setters called before any RefreshUI(bool) can show bubbles.
    /// </summary>
    private bool connected = true;

    public int NewKitId
    {
        get { return newKitId; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetNewDeal(bool value)
    {
        newDeal = value;
        RefreshUI(connected);
    }

    public void OnNewKitReceived(int kitId)
    {
        newKitId = kitId;
        RefreshUI(connected);
    }

    public void OnKitSeen()
    {
        newKitId = -1;
        RefreshUI(connected);
    }

    public bool IsBubbleNewDealVisible()
    {
        return bubbleNewDeal != null && bubbleNewDeal.activeSelf;
    }

    public bool IsBubbleNewKitVisible()
    {
        return bubbleNewKit != null && bubbleNewKit.activeSelf;
    }

    public bool IsNoNewDealPromo(string promoId)
    {
        // A null id returns false without searching the list.
        return promoId != null && noNewDealPromoIds.Contains(promoId);
    }

    public void OnChangeLanguage()
    {
        if (tfNewDeal != null)
        {
            tfNewDeal.text = LocalizationManager.Instance.GetLocaleString("menu_new_deal");
        }
        if (tfNewKit != null)
        {
            tfNewKit.text = LocalizationManager.Instance.GetLocaleString("menu_new_kit");
        }
    }

    public void RefreshUI(bool isConnected)
    {
        connected = isConnected;
        // Example: connected, newKitId 5 and newDeal true shows only the kit bubble. While
        // disconnected, both bubbles are hidden whatever the flags hold.
        bool kit = isConnected && newKitId > 0;
        if (bubbleNewKit != null)
        {
            bubbleNewKit.SetActive(kit);
        }
        if (bubbleNewDeal != null)
        {
            bubbleNewDeal.SetActive(isConnected && newDeal && !kit);
        }
    }
}
