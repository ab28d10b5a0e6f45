/*
 * Shows an acquisition result whose data is stored before the popup exists. The static Setup
 * overloads write the pending fields; OnShow later copies them into the public properties and the
 * widgets, refreshes the wallet if asked, and plays a sound. OnHide runs the one-shot extra
 * callback and, for a lucky shot prize, reports the collection to LuckyShotManager. The pending
 * values are static, so they stay until the next Setup and are shared by every instance.
 */
using System;
using DALTETEC.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "You got it" feedback after an acquisition: title, description, and the amount of coins or
/// cash (or the bag) acquired. Closing it runs the extra callback once.
/// </summary>
public class UIAcquisitionFeedbackPopup : MonoBehaviour
{
    private static string pendingTitle;

    private static string pendingDescr;

    private static int pendingAmount;

    private static bool pendingIsGold;

    /// <summary>
    /// Indexes into the coins or cash icon array; OnShow clamps it to that array's range.
    /// </summary>
    private static int pendingProductIdx;

    private static bool pendingIsBag;

    private static bool pendingUpdateWallet;

    private static bool pendingForLuckyShot;

    public Text tfTitle;

    public Text tfDescr;

    public Text tfAmount;

    public Image icon;

    public GameObject amountRoot;

    public GameObject bagRoot;

    private Action extraCallback;

    public string Title { get; private set; }

    public int Amount { get; private set; }

    public bool IsGold { get; private set; }

    public bool IsBag { get; private set; }

    public static void Setup(string title, string descr, int productIdx, bool isBag)
    {
        // The bag form stores amount 0 and not gold, so OnShow hides the amount and shows the bag
        // root.
        Store(title, descr, 0, false, productIdx, isBag, false, false);
    }

    public static void Setup(string title, string descr, int amount, bool isGold, int productIdx, bool updateWallet, bool forLuckyShot)
    {
        Store(title, descr, amount, isGold, productIdx, false, updateWallet, forLuckyShot);
    }

    private static void Store(string title, string descr, int amount, bool isGold, int productIdx, bool isBag, bool updateWallet, bool forLuckyShot)
    {
        pendingTitle = title;
        pendingDescr = descr;
        pendingAmount = amount;
        pendingIsGold = isGold;
        pendingProductIdx = productIdx;
        pendingIsBag = isBag;
        pendingUpdateWallet = updateWallet;
        pendingForLuckyShot = forLuckyShot;
    }

    public void SetExtraCallback(Action callback)
    {
        extraCallback = callback;
    }

    public void OnShow()
    {
        Title = pendingTitle;
        Amount = pendingAmount;
        IsGold = pendingIsGold;
        IsBag = pendingIsBag;
        if (tfTitle != null)
        {
            tfTitle.text = pendingTitle;
        }
        if (tfDescr != null)
        {
            tfDescr.text = pendingDescr;
        }
        if (amountRoot != null)
        {
            // The amount shows only for a non-bag result above zero; an amount of 0 hides it even
            // for coins.
            amountRoot.SetActive(!pendingIsBag && pendingAmount > 0);
        }
        if (bagRoot != null)
        {
            bagRoot.SetActive(pendingIsBag);
        }
        if (tfAmount != null)
        {
            tfAmount.text = StringUtils.FormatGroupSeparator(pendingAmount);
        }
        if (icon != null && Manager<UIData>.Get() != null)
        {
            // pendingIsGold picks the hard currency icons; otherwise the soft currency icons are
            // used.
            Sprite[] icons = pendingIsGold ? Manager<UIData>.Get().hardCurrencyIcons : Manager<UIData>.Get().softCurrencyIcons;
            // Example: index 7 with 4 icons gives 3, and −2 gives 0. An empty array is caught by
            // the length check below.
            int idx = Mathf.Clamp(pendingProductIdx, 0, icons.Length - 1);
            if (icons.Length > 0)
            {
                icon.sprite = icons[idx];
            }
        }
        if (pendingUpdateWallet && Manager<CurrencyBarManager>.Get() != null && Manager<CurrencyBarManager>.Get().CurrencyBar != null)
        {
            Manager<CurrencyBarManager>.Get().CurrencyBar.UpdateInterface();
        }
        GameAudioManager.Instance.PlaySound(pendingForLuckyShot ? "menu_lucky_shot_prize" : "menu_money_in");
    }

    public void OnHide()
    {
        // The field is cleared before the call, so the callback runs at most once even if closing
        // happens again from inside it.
        Action callback = extraCallback;
        extraCallback = null;
        if (callback != null)
        {
            callback();
        }
        // Reset here so the prize is reported only once per Setup; the bag category passed is
        // always common.
        if (pendingForLuckyShot)
        {
            pendingForLuckyShot = false;
            Manager<LuckyShotManager>.Get().OnPrizesCollected(IsBag, BagData.BagCategory.common);
        }
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        // Removal through UIRoot is what brings OnHide and its callbacks.
        UIRoot.Instance.RemoveAcquisitionFeedback();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
