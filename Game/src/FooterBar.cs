/*
 * Drives a bottom navigation bar of four buttons. It tints the button for the current page, keeps
 * the friend and customize badges up to date, and turns button releases into events. UpdateStatus
 * is the central refresh. It can reset every tint, store a new status and light the matching
 * button, then it refreshes the badges and the shop button and sets interactability from
 * FooterManager's connection flag. Release handlers do nothing while UIRoot.inputsEnabled is
 * false. The shop handlers first choose which area UIShopScrollerPage opens on, then raise the
 * shop event. Subscribers are attached from outside and cleared with Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FooterBar : MonoBehaviour
{
    public enum FooterStatus
    {
        main,
        friend,
        customize,
        shop,
        /// <summary>
        /// Maps to no button: UpdateStatus passes null to HighlightButton, so the previously lit
        /// button goes back to its normal tint and none is lit.
        /// </summary>
        otherPage = 100
    }

    public FooterStatus state;
    /// <summary>
    /// The button currently tinted with HighLightColor. HighlightButton reverts it before lighting
    /// another one.
    /// </summary>
    private Button hightlightButton;
    public Button BtnMain;
    public Button BtnFriend;
    public Button BtnCustomize;
    public Button BtnShop;
    public Color NormalColor;
    public Color HighLightColor;
    public UIShopButton shopButton;
    public GameObject friendsOnlineBadgeGo;
    public Text tfFriendOnlineBadge;
    public GameObject customizeBadgeGo;
    public Text tfCustomizeBadge;

    [Header("rewardAnimation")]
    public Image HomeIcon;
    public GameObject HomeGlow;

	public UIPromoBadgeController promoBadgeController;

    private void Start()
    {
        // The bar starts hidden. In the shown code, only FooterManager.Setup activates it.
        gameObject.SetActive(false);

        if (SoccerPromotions.Instance != null)
        {
            SoccerPromotions.Instance.RegisterPromoBadgeController(promoBadgeController);
        }
    }

    public event EventHandler OnHomeClickEventHandler;
    public event EventHandler OnfriendClickEventHandler;
    public event EventHandler OnCustomizeClickEventHandler;
    public event EventHandler OnShopClickEventHandler;

    /// <summary>
    /// Clears every subscriber. FooterManager.Setup calls this before subscribing the new page's
    /// handler, so handlers from earlier pages don't pile up. The name also matches Unity's editor
    /// Reset message.
    /// </summary>
    public void Reset()
    {
        OnHomeClickEventHandler = null;
        OnfriendClickEventHandler = null;
        OnCustomizeClickEventHandler = null;
        OnShopClickEventHandler = null;
    }

    public void OnApplicationPause(bool _value)
    {
        // On pause and on resume, all buttons are reset to NormalColor and the stored state is lit
        // again. _value is ignored.
        UpdateStatus(null, true);
    }

    public void UpdateStatus(FooterStatus? _status = null, bool _resetAll = false)
    {
        if (_resetAll)
        {
            ResetButtonsColor();
        }
        // A null status keeps the stored state, so a call with no arguments only refreshes.
        if (_status != null)
            state = _status.Value;
        switch (state)
        {
            case FooterStatus.main:
                HighlightButton(BtnMain);
                break;
            case FooterStatus.friend:
                HighlightButton(BtnFriend);
                break;
            case FooterStatus.customize:
                HighlightButton(BtnCustomize);
                break;
            case FooterStatus.shop:
                HighlightButton(BtnShop);
                break;
            case FooterStatus.otherPage:
                HighlightButton(null);
                break;
        }

        // The customize badge is hidden only when this call switches to the customize page. For
        // example, UpdateStatus(customize) passes false and the badge hides. A later
        // RequestUpdate() on the same page passes null, show becomes true, and the badge can
        // appear again.
        UpdateCustomizeButton(state != FooterStatus.customize || _status == null);
        UpdateFriendButton();
        UpdateShopButton();

        // Reads FooterManager.Instance, so that singleton must already exist.
        UpdateBtnsForConnectionState(FooterManager.Instance.isConnected);
    }

    public void Signal_OnHomeButtonRelease()
    {
        if (!UIRoot.inputsEnabled) return;

        if (OnHomeClickEventHandler != null)
        {
            OnHomeClickEventHandler(this, null);
        }

    }

    public void Signal_OnFriendButtonRelease()
    {
        if (!UIRoot.inputsEnabled) return;
        if (OnfriendClickEventHandler != null)
        {
            OnfriendClickEventHandler(this, null);
        }

        // Marks the guest friend badge as seen. For a guest (not isLogged), the fixed "1" badge is
        // hidden at once, and UpdateFriendButton keeps it hidden afterwards.
        UserPlayerPrefsHandler userPlayerPrefsHandler = Manager<UserPlayerPrefsHandler>.Get();
        userPlayerPrefsHandler.GuestFriendBadgeShown = true;
        if (!FooterManager.Instance.isLogged)
            friendsOnlineBadgeGo.SetActive(false);
    }

    public void Signal_OnCustomizeButtonRelease()
    {
        if (!UIRoot.inputsEnabled) return;
        if (OnCustomizeClickEventHandler != null)
        {
            OnCustomizeClickEventHandler(this, null);
        }
    }

    public void Signal_OnShopButtonRelease()
    {
        if (!UIRoot.inputsEnabled) return;

        // When the new-deal bubble is visible, one shop area is chosen by priority: Pom first,
        // then common promos, then official kits with store changes. If none applies, the area is
        // left as it was.
        if (UIPromoSmallBadgeStateManager.Instance != null && UIPromoSmallBadgeStateManager.Instance.IsBubbleNewDealVisible())
        {
            bool hasActivePom = SoccerPom.Instance.ExistsActivePromo || SoccerPom.Instance.ShouldShowExtraBadgeForPendingRequest;
            bool hasActivePromos = GetActiveCommonPromos().Count > 0 || SoccerTierPromotions.Instance.ShouldShowExtraBadgeForPendingRequest;
            bool hasChangesInOfficialKits = SoccerStoreChanges.Instance.GetPromoIdsWithStoreChangesForOfficialKits().Count > 0;
            if (hasActivePom)
                ForcePomSectionInShop();
            else if (hasActivePromos)
                ForcePromoSectionInShop();
            else if (hasChangesInOfficialKits)
                ForceOfficialKitsSectionInShop();
        }

        // Runs after the block above and writes the same static field, so a visible new-kit bubble
        // overrides any area chosen there with "Kits".
        if (UIPromoSmallBadgeStateManager.Instance != null && UIPromoSmallBadgeStateManager.Instance.IsBubbleNewKitVisible())
        {
            ForceOfficialKitsSectionInShop();
        }

        // The start-up area is already set when subscribers run.
        if(OnShopClickEventHandler != null)
        {
            OnShopClickEventHandler(this, null);
        }
    }

    /// <summary>
    /// Returns the active promo ids minus two groups: those with official-kit store changes and
    /// those IsPomOrNoBubblePromo rejects. The Promo area is therefore forced only for promos that
    /// don't belong to another area or opt out of the bubble.
    /// </summary>
    static List<string> GetActiveCommonPromos()
    {
        var list = new List<string>();
        var promoIdsWithChangesToOfficialKits = SoccerStoreChanges.Instance.GetPromoIdsWithStoreChangesForOfficialKits();
        foreach (var promoId in SoccerPromotions.Instance.GetAllActivePromoIds())
        {
            if (promoIdsWithChangesToOfficialKits.Contains(promoId) ||
                IsPomOrNoBubblePromo(promoId))
                continue;
            list.Add(promoId);
        }
        return list;
    }
    
    static bool IsPomOrNoBubblePromo(string promoId)
    {
        // True for the active Pom promo, a no-new-deal promo, or a timeframe promo. It uses
        // UIPromoSmallBadgeStateManager.Instance without a null check; the shown caller path
        // reaches it only after Signal_OnShopButtonRelease has checked that instance.
        var isPom = SoccerPom.Instance.ExistsActivePromo && SoccerPom.Instance.GetActivePromoId().Equals(promoId);
        var isNoBubblePromo = UIPromoSmallBadgeStateManager.Instance.IsNoNewDealPromo(promoId);
        var isCountdownPromo = SoccerPromotions.Instance.PromoExtraData.IsTimeframePromo(promoId);
        return isPom || isNoBubblePromo || isCountdownPromo;
    }

    public void Signal_OnShopButtonReleasePromo()
    {
        if (!UIRoot.inputsEnabled) return;

        // The inputs check is repeated inside the call, so this behaves the same as the plain shop
        // release.
        Signal_OnShopButtonRelease();
    }

    /// <summary>
    /// Skips the bubble logic: it always opens the Kits area and then raises the shop event. kitId
    /// is not read.
    /// </summary>
    public void Signal_OnShopButtonReleaseOfficialKit(int kitId)
    {
        if (!UIRoot.inputsEnabled) return;

        ForceOfficialKitsSectionInShop();

        if (OnShopClickEventHandler != null)
        {
            OnShopClickEventHandler(this, null);
        }
    }

    static void ForcePomSectionInShop()
    {
        // These setters write a static string on UIShopScrollerPage, so the choice stays until
        // something overwrites it.
        UIShopScrollerPage.areaToBeShownAtStartup = "Pom";
    }

    static void ForcePromoSectionInShop()
    {
        UIShopScrollerPage.areaToBeShownAtStartup = "Promo";
    }

    static void ForceOfficialKitsSectionInShop()
    {
        UIShopScrollerPage.areaToBeShownAtStartup = "Kits";
    }

    public void UpdateBtnsForConnectionState(bool isConnected)
    {
        // Offline, only shop, friend and customize are disabled; the main button stays usable.
        BtnShop.interactable = isConnected;
        BtnFriend.interactable = isConnected;
        BtnCustomize.interactable = isConnected;

        if (UIPromoSmallBadgeStateManager.Instance != null)
        {
            // The promo badge manager is refreshed with the same flag, if it exists.
            UIPromoSmallBadgeStateManager.Instance.RefreshUI(isConnected);
        }
    }

    #region private

    void GoToPageInternal(string pageName)
    {
    }

    void ResetButtonsColor()
    {
        // A new ColorBlock is all zeros, so colorMultiplier must be set to 1 or the tints would be
        // multiplied away. fadeDuration stays 0, so transitions are instant. Every state gets
        // NormalColor, so no button looks lit.
        ColorBlock cBlock = new ColorBlock();
        cBlock.highlightedColor = NormalColor;
        cBlock.normalColor = NormalColor;
        cBlock.pressedColor = NormalColor;
        cBlock.disabledColor = NormalColor;
        cBlock.colorMultiplier = 1;

        BtnMain.colors = cBlock;
        BtnFriend.colors = cBlock;
        BtnCustomize.colors = cBlock;
        BtnShop.colors = cBlock;
    }

    void HighlightButton(Button button)
    {
        // The previous button gets NormalColor as its normal tint but keeps HighLightColor for
        // highlighted, pressed and disabled. This differs from ResetButtonsColor, which uses
        // NormalColor everywhere.
        if (hightlightButton != null)
        {
            ColorBlock cBlock = new ColorBlock();
            cBlock.highlightedColor = HighLightColor;
            cBlock.normalColor = NormalColor;
            cBlock.pressedColor = HighLightColor;
            cBlock.disabledColor = HighLightColor;
            cBlock.colorMultiplier = 1;
            hightlightButton.colors = cBlock;
        }

        hightlightButton = button;
        // The new button shows HighLightColor in every state. Passing null only reverts the old
        // one.
        if (hightlightButton != null)
        {
            ColorBlock cBlock = new ColorBlock();
            cBlock.highlightedColor = HighLightColor;
            cBlock.normalColor = HighLightColor;
            cBlock.pressedColor = HighLightColor;
            cBlock.disabledColor = HighLightColor;
            cBlock.colorMultiplier = 1;
            hightlightButton.colors = cBlock;
        }
    }

    void UpdateFriendButton()
    {
        // A logged-in user sees the count of online friends, and the badge hides at zero. A guest
        // sees a fixed "1" until the friend button is pressed.
        if (FooterManager.Instance.isLogged)
        {
            int onlineNumber = PlayWithFriendsManager.Instance.GetFriendsOnlineNumber();
            friendsOnlineBadgeGo.SetActive(onlineNumber > 0);
            tfFriendOnlineBadge.text = onlineNumber.ToString();
        }
        else
        {
            UserPlayerPrefsHandler userPlayerPrefsHandler = Manager<UserPlayerPrefsHandler>.Get();
            if (!userPlayerPrefsHandler.GuestFriendBadgeShown)
            {
                friendsOnlineBadgeGo.SetActive(true);
                tfFriendOnlineBadge.text = "1";
            }
            else
            {
                friendsOnlineBadgeGo.SetActive(false);
            }
        }
    }

    void UpdateCustomizeButton(bool show)
    {
        // Hidden when offline or when show is false.
        if (FooterManager.Instance.isConnected && show)
        {
            BallsManager ballsManager = Manager<BallsManager>.Get();
            Soccer.SkillsManager skillsManager = Soccer.SkillsManager.Instance;
            UserPlayerPrefsHandler userPlayerPrefsHandler = Manager<UserPlayerPrefsHandler>.Get();

            int ballUpgradeCount = ballsManager.GetPossibleBallUpgradeCount();
            int statUpgradesCount = skillsManager.GetPossibleStatUpgradeCount();
            int newItemsCount = userPlayerPrefsHandler.GetNewItemsCount();

            // Sums three sources. For example, 2 ball upgrades, 1 stat upgrade and 0 new items
            // show "3"; a total of 0 hides the badge.
            int totalUpgradesCount = ballUpgradeCount + statUpgradesCount + newItemsCount;
            customizeBadgeGo.SetActive(totalUpgradesCount > 0);
            tfCustomizeBadge.text = totalUpgradesCount.ToString();
        }
        else
        {
            customizeBadgeGo.SetActive(false);
        }
    }

    void UpdateShopButton()
    {
        shopButton.Setup();
    }

    #endregion


}
