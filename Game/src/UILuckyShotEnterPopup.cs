/*
 * Runs the lucky shot entry popup from its show until its exit. On show it reads from
 * LuckyShotManager whether a free shot is available and whether prizes remain. It then styles five
 * sections as free or premium and fills the prize slots, or plays a flip animation that turns the
 * free look into the premium one. The Play and Close signals set exiting and clear the animator's
 * "entering" flag. Update then waits for the animator to reach the state hashed as pageExitId,
 * pops the popup, and either quits lucky shot or enters the challenge, depending on returningHome.
 * A PlayerPrefs flag keyed by user id records that the flip was seen.
 */
using DALTETEC.Math;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UILuckyShotEnterPopup : MonoBehaviour
{
    #region VARIABLES
    //######################################
    //######## VARIABLES      ##############
    //######################################

    //### Animation Section ###
    public AnimationSection animationSection;

    //### Header Section ###
    public HeaderSection headerSection;

    //### Title Section ###
    public TitleSection titleSection;

    // ### Prizes section ###
    public PrizeSection prizeSection;

    // ### Play button ###
    public PlayButtonSection playButtonSection;

    // ### Back button ###
    public BackButtonSection backButtonSection;

    // ### Background section ###
    public BackgroundSection backgroundSection;

    // ### Constants ###
    private const string HAS_SEEN_PREMIUM_ANIMATION_KEY = "shot_hspak";

    // ### Privates ###
    bool exiting = false;
    /// <summary>
    /// Set by whichever signal closes the popup; Update reads it once the exit state is reached to
    /// choose between QuitLuckyShot and OnEnterChallenge.
    /// </summary>
    bool returningHome = false;
    /// <summary>
    /// Refreshed from LuckyShotManager on every show; it decides whether Play closes the popup or
    /// starts a purchase, and whether Close can mark the shot as declined.
    /// </summary>
    bool isFreeShotAvailable = true;
    bool hasSeenPremiumAnimation = false;
    /// <summary>
    /// Built lazily by InitSections so the free and premium setup loops walk the same section
    /// instances each time.
    /// </summary>
    ConfigurableSection[] sections = null;

    // ### Animation hashes ###
    static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");
    static int pageAnimExitId = Animator.StringToHash("Base Layer.PopupExit");
    #endregion

    #region PUBLIC_METHODS
    //######################################
    //######## PUBLIC METHODS     ##########
    //######################################
    public void Signal_OnPlayRelease()
    {
        // Play leads into the challenge, so Update must take the OnEnterChallenge path rather than
        // the quit path.
        returningHome = false;
        GameAudioManager.Instance.PlaySound("click");
        // With no free shot and zero owned premium shots, the popup stays open and a purchase of
        // the lucky shot product starts; for example, free false with 2 owned shots closes the
        // popup and plays.
        if (!isFreeShotAvailable && PlayerData.Instance.GetPremiumLuckyShotOwned() <= 0) {
            string product_id = SoccerInApps.Instance.GetLuckyShotProductId();
            SoccerInApps.Instance.PurchaseProduct(product_id);
        } else {
            ClosePopupInternal();
            UIStartPageMenu.luckyShotDeclined = false;
        }
    }

    public void Signal_OnCloseRelease()
    {
        // Once an exit is under way, a further Close press returns here, so it cannot flip
        // returningHome to true after Play has already chosen the challenge path.
        if (exiting) {
            return;
        }
        returningHome = true;
        GameAudioManager.Instance.PlaySound("click");
        ClosePopupInternal();
        // The decline is recorded only when a free shot was on offer and UIStartPageMenu permits
        // it; closing a premium-only offer leaves luckyShotDeclined untouched.
        if (isFreeShotAvailable && UIStartPageMenu.canBeSetAsDeclined) {
            UIStartPageMenu.luckyShotDeclined = true;
        }
    }
    #endregion

    #region PRIVATE_METHODS
    //######################################
    //##################################
    //### Init

    void InitSections()
    {
        // The array is built once and rebuilt only if it is null or empty.
        if (sections != null && sections.Length > 0) {
            return;
        }
        // This order is the order the setup loops run in; animationSection and backButtonSection
        // are not ConfigurableSections and are styled elsewhere.
        sections = new ConfigurableSection[] { headerSection, titleSection, playButtonSection, backgroundSection, prizeSection };
    }

    //#############################
    //### Show animation
    private void OnShow(UIPopup popup)
    {
        GameAudioManager.Instance.PlaySound("menu_panel");
        exiting = false;
        returningHome = false;
        // Read fresh on each show, because the free shot can be used up between showings.
        isFreeShotAvailable = Manager<LuckyShotManager>.Get().FreeShotAvailable;
        animationSection.anim.SetBool("entering", true);

        // Counts as seen only when the stored value is 1 and no free shot is available, so with a
        // free shot it is always false.
        hasSeenPremiumAnimation = PlayerPrefs.GetInt(PlayerData.Instance.userData.id + "_" + HAS_SEEN_PREMIUM_ANIMATION_KEY, 0) == 1 && !isFreeShotAvailable;
        bool setRewards = true;
        // Three cases when prizes exist: free styling, the free-to-premium flip (premium, not yet
        // seen, previous configuration present), or plain premium styling.
        if (Manager<LuckyShotManager>.Get().AreTherePrizesAvailable()) {
            backButtonSection.no_prizes.SetActive(false);
            if (isFreeShotAvailable) {
                // Clearing the stored flag while a free shot is available lets the flip play again
                // on a later premium-only showing.
                PlayerPrefs.SetInt(PlayerData.Instance.userData.id + "_" + HAS_SEEN_PREMIUM_ANIMATION_KEY, 0);
                SetupGraphicForFree();
                backButtonSection.backButtonAnimation.StartAnimation();
            } else if (!hasSeenPremiumAnimation && Manager<LuckyShotManager>.Get().HasPreviousPrizeConfigurationId()) {
                // Do the rotation animation, where we set the free prizes first and then swap to premium ones in the halfway point
                setRewards = false;
                // The coroutine fills the prizes itself, first with the previous configuration and
                // then with the current one, which is why setRewards is false here.
                ChangeFromFreeToPremium();
            } else {
                SetupGraphicForPremium();
                backButtonSection.backButtonAnimation.StartAnimation();
            }
        } else {
            // With no prizes only the back button and the no-prizes message show and the play
            // button is hidden; the prize slots are still filled below.
            backButtonSection.no_prizes.SetActive(true);
            backButtonSection.button.SetActive(true);
            playButtonSection.buttonObj.SetActive(false);
        }
        if (setRewards) {
            SetupPrizesLogic();
        }
    }

    /// <summary>
    /// Fills every prize slot from LuckyShotManager, by slot index; passing true asks for the
    /// previous prize configuration, which the flip shows during its free half.
    /// </summary>
    void SetupPrizesLogic(bool _showPreviousPrizes = false)
    {
        //### Prizes
        System.Text.StringBuilder string_builder = new System.Text.StringBuilder();
        for (int i = 0; i < prizeSection.prizes.Length; ++i) {
            PrizeData prize_data = Manager<LuckyShotManager>.Get().GetPrizeData(i, _showPreviousPrizes);
            Sprite currency_sprite = null;
            // Each label is the amount, a space, then the localized currency or bag name; for
            // example a cash prize of 500 reads "500 " followed by the "shop_bt_coins" text.
            string_builder.Append(prize_data.prizeAmount).Append(" ");

            switch (prize_data.prizeType) {
                case soccer.user_info_update.type_enum.cash:
                    string_builder.Append(LocalizationManager.Instance.GetLocaleString("shop_bt_coins"));
                    currency_sprite = Manager<UIData>.Get().softCurrencyIcons[2];
                    break;
                case soccer.user_info_update.type_enum.vip:
                    string_builder.Append(LocalizationManager.Instance.GetLocaleString("shop_bt_cash"));
                    currency_sprite = Manager<UIData>.Get().hardCurrencyIcons[2];
                    break;
                case soccer.user_info_update.type_enum.bag:
                    // The bag lookup can return null, in which case the label holds only the
                    // amount and the slot image gets a null sprite.
                    BagUiData bag_ui_data = GetBagUiData(prize_data.bagId);
                    if (bag_ui_data != null) {
                        string_builder.Append(bag_ui_data.bagName);
                        currency_sprite = bag_ui_data.bagSprite;
                    }
                    break;
            }
            // Image and text references are optional per slot, while collected, notCollected and
            // targetInner are used without checks.
            if (prizeSection.prizes[i].prizeImage != null) {
                prizeSection.prizes[i].prizeImage.sprite = currency_sprite;
            }
            if (prizeSection.prizes[i].prizeText != null) {
                prizeSection.prizes[i].prizeText.text = string_builder.ToString();
            }
            prizeSection.prizes[i].collected.SetActive(prize_data.collected);
            prizeSection.prizes[i].notCollected.SetActive(!prize_data.collected);
            // The last slot never has its targetInner toggled.
            if (i != prizeSection.prizes.Length - 1) {
                prizeSection.prizes[i].targetInner.SetActive(!prize_data.collected);
            }
            //### We force the StringBuilder to clear and release the storage used for its content.
            string_builder.Length = 0;
            string_builder.Capacity = 0;
        }
    }

    /// <summary>
    /// Resolves a bag id to a display name and sprite, trying regular bag info first and timed bag
    /// info second; it returns null when neither is found or when a regular bag's category matches
    /// none of the cases.
    /// </summary>
    BagUiData GetBagUiData(int _id)
    {
        BagUiData bag_ui_data = null;
        BagData bag_data = ConfigurationManager.Instance.GetBagInfo(_id);
        if (bag_data != null) {
            UIData uiData = Manager<UIData>.Get();
            switch (bag_data.category) {
                case BagData.BagCategory.common:
                    bag_ui_data = new BagUiData(LocalizationManager.Instance.GetLocaleString("menu_promo_premium_bag"), uiData.CommonBagSprite);
                    break;
                case BagData.BagCategory.premium:
                    bag_ui_data = new BagUiData(LocalizationManager.Instance.GetLocaleString("menu_promo_champion_bag"), uiData.PremiumBagSprite);
                    break;
                case BagData.BagCategory.vip:
                    bag_ui_data = new BagUiData(LocalizationManager.Instance.GetLocaleString("menu_promo_vip_bag"), uiData.VipBagSprite);
                    break;
                default:
                    break;
            }
        } else //No normal bag info
        {
            // Timed bags get a name only for the three timed categories; any other category leaves
            // bagName null but still sets a sprite.
            TimedBagData timed_bag_data = ConfigurationManager.Instance.GetTimedBagInfo(_id);
            if (timed_bag_data != null) {
                UIData uiData = Manager<UIData>.Get();
                bag_ui_data = new BagUiData ();				
				switch (timed_bag_data.Category) {
				    case BagData.BagCategory.timedCommon:
					    bag_ui_data.bagName = LocalizationManager.Instance.GetLocaleString("timed_bag_timedcommon");	
					    break;
					case BagData.BagCategory.timedPremium:
						bag_ui_data.bagName = LocalizationManager.Instance.GetLocaleString("timed_bag_timedpremium");	
					    break;
					case BagData.BagCategory.timedVip:
						bag_ui_data.bagName = LocalizationManager.Instance.GetLocaleString("timed_bag_timedvip");	
						break;	
					default:
						break;
				}
				// The sprite comes from UIData by category, whether or not a name was set above.
				bag_ui_data.bagSprite = uiData.GetTimedBadSprite(timed_bag_data.Category);
            }
        }
        return bag_ui_data;
    }

    void SetupGraphicForFree()
    {
        // InitSections must run before the loop because sections is built lazily.
        InitSections();
        for (int i = 0; i < sections.Length; ++i) {
            sections[i].SetupForFree();
        }
    }

    void SetupGraphicForPremium()
    {
        InitSections();
        for (int i = 0; i < sections.Length; ++i) {
            sections[i].SetupForPremium();
        }
    }

    void ChangeFromFreeToPremium()
    {
        StartCoroutine(RotateAnimation());
    }

    /// <summary>
    /// Flip sequence: show the free look with the previous prizes, hold 1.2 s, shrink the content's
    /// x scale to 0, swap to the premium look and the current prizes, grow the scale back to 1,
    /// then persist the seen flag.
    /// </summary>
    IEnumerator RotateAnimation()
    {
        //### First we want to show the free (but also have the movement showed)
        SetupGraphicForFree();
        SetupPrizesLogic(true);
        // The play button stays hidden during the free half and returns at the midpoint.
        playButtonSection.layout.gameObject.SetActive(false);
        backButtonSection.backButtonAnimation.ResetPosition(false);
        yield return new WaitForSeconds(1.2f);
        GameAudioManager.Instance.PlaySound("free_golden_switch");

        //### Then we start the half animation
        int startScale = 1;
        float time = 0;
        while (time < animationSection.halfRotationTime) {
            // EaseOutQuad is called with start 1 and change -1 over halfRotationTime, so the scale
            // moves from 1 toward 0.
            float newScale = DALTETECEasing.EaseOutQuad(time, startScale, -startScale, animationSection.halfRotationTime);
            animationSection.contentToRotate.localScale = new Vector3(newScale, 1, 1);
            time += Time.deltaTime;
            yield return null;
        }
        playButtonSection.layout.gameObject.SetActive(true);
        // Snapping to exactly 0 covers the last frame, which ends the loop before the ease reaches
        // its end value.
        animationSection.contentToRotate.localScale = new Vector3(0, 1, 1);

        //### Setup golden graphic and then finish the animation
        SetupGraphicForPremium();
        SetupPrizesLogic();
        time = 0;
        while (time < animationSection.halfRotationTime) {
            float newScale = DALTETECEasing.EaseOutQuad(time, 0, startScale, animationSection.halfRotationTime);
            animationSection.contentToRotate.localScale = new Vector3(newScale, 1, 1);
            time += Time.deltaTime;
            yield return null;
        }
        // The final snap to 1 likewise corrects the last eased frame.
        animationSection.contentToRotate.localScale = new Vector3(startScale, 1, 1);

        //Only one prize config id is set at a time for the animation, but we keep track of if the animation has been seen so we don't do it again beyond one prize config anim
        hasSeenPremiumAnimation = true;
        // Stored under the user id plus the key, so each user sees the flip once until a free-shot
        // showing clears it again.
        PlayerPrefs.SetInt(PlayerData.Instance.userData.id + "_" + HAS_SEEN_PREMIUM_ANIMATION_KEY, 1);
        Manager<LuckyShotManager>.Get().OnFlipAnimationSeen();
        backButtonSection.backButtonAnimation.StartAnimation();
    }

    void ClosePopupInternal()
    {
        // Repeated calls return early, so only the first close request drives the animator.
        if (exiting) {
            return;
        }
        exiting = true;
        // Clearing "entering" lets the animator move toward its exit; Update polls for the state
        // that ends the popup.
        animationSection.anim.SetBool("entering", false);
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    //############################
    //### Animation
    void Update()
    {
        // Nothing is checked until a close has been requested.
        if (!exiting) {
            return;
        }

        // Compares the full path hash of the current state on layer 0 with pageExitId.
        if (animationSection.anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId) {
            UIManager.Instance.PopPopup();
            if (returningHome) {
                Manager<LuckyShotManager>.Get().QuitLuckyShot(false, false);
            } else {
                Manager<LuckyShotManager>.Get().OnEnterChallenge();
            }
        }
    }
    #endregion

    #region SUBCLASSES AND STRUCTURES
    //######################################
    //######## SUBCLASSES AND STRUCTURES ##########
    //######################################
    public abstract class ConfigurableSection
    {
        /// <summary>
        /// Every section in the sections array implements both setups, so the popup can restyle
        /// them all without knowing their types.
        /// </summary>
        public abstract void SetupForFree();

        public abstract void SetupForPremium();
    }

    [System.Serializable]
    public class HeaderSection : ConfigurableSection
    {
        //### Glows
        public Image titleStroke;
        public Image titleBg;
        public Image titleGlow;
        public Image subtitleStroke;
        public Image subtitleBg;

        //### Labels
        public Text subtitleText;
        public Text titleText;

        //### Colors
        public HeaderLabelColors free;
        public HeaderLabelColors premium;

        public override void SetupForFree()
        {
            Setup(true);
        }

        public override void SetupForPremium()
        {
            Setup(false);
        }

        void Setup(bool _isFree)
        {
            HeaderLabelColors current_colors = null;

            // The subtitle key becomes "lucky_shot_free" or "lucky_shot_golden".
            string sub_title_id = "lucky_shot_";
            titleText.text = LocalizationManager.Instance.GetLocaleString("lucky_shot");
            if (_isFree) {
                current_colors = free;
                sub_title_id += "free";
            } else {
                current_colors = premium;
                sub_title_id += "golden";
            }
            // Title and subtitle strokes always share one color.
            titleStroke.color = subtitleStroke.color = current_colors.strokeColor;
            titleBg.color = current_colors.titleBgColor;
            titleGlow.color = current_colors.titleGlowColor;
            subtitleBg.color = current_colors.subtitleBgColor;
            subtitleText.color = current_colors.subtitleTextColor;
            subtitleText.text = LocalizationManager.Instance.GetLocaleString(sub_title_id);
        }
    }

    [System.Serializable]
    public class AnimationSection
    {
        public Animator anim;
        public Transform contentToRotate;
        /// <summary>
        /// Duration in seconds of each half of the flip; the flip takes twice this value after its
        /// 1.2 s hold.
        /// </summary>
        public float halfRotationTime = 0.3f;
    }

    [System.Serializable]
    public class TitleSection : ConfigurableSection
    {
        public GameObject star1;
        public GameObject star2;
        public Text line1;
        public Text line2;
        public Gradient bg;
        public VerticalLayoutGroup layout;
        public Color freeColor;
        public Color premiumStartColor;
        public Color premiumEndColor;

        public override void SetupForFree()
        {
            Setup(false, "lucky_shot_desc", freeColor, "lucky_shot_desc2");
        }

        public override void SetupForPremium()
        {
            Setup(true, "lucky_shot_golden_desc", premiumStartColor, string.Empty, premiumEndColor);
        }

        /// <summary>
        /// The free setup hides the stars and shows two lines in one color; the premium setup shows
        /// the stars, passes no second line id and sets a two-color gradient.
        /// </summary>
        void Setup(bool _showStars, string _line1_id, Color _startColor, string _line2_id = "", Color? _endColor = null)
        {
            if (star1.activeSelf != _showStars) {
                star1.SetActive(_showStars);
            }
            if (star2.activeSelf != _showStars) {
                star2.SetActive(_showStars);
            }
            line1.text = LocalizationManager.Instance.GetLocaleString(_line1_id);
            line2.text = LocalizationManager.Instance.GetLocaleString(_line2_id);
            // A line is hidden when its id is empty, as it is for line2 in the premium setup.
            line1.gameObject.SetActive(_line1_id != string.Empty);
            line2.gameObject.SetActive(_line2_id != string.Empty);
            bg.StartColor = _startColor;
            // Without an end color the gradient is a single color, start to start.
            bg.EndColor = _endColor == null ? _startColor : _endColor.Value;
            bg.enabled = false;
            bg.enabled = true;
            // Disabling and then enabling the layout group marks it for rebuild, so it lays out
            // again around the new text.
            layout.enabled = false;
            layout.enabled = true;
        }
    }

    [System.Serializable]
    public class PlayButtonSection : ConfigurableSection
    {
        public VerticalLayoutGroup layout;
        public Text line1;
        public Text line2;
        public GameObject shotNumberLabel;
        public Text shotNumberText;
        public GameObject buttonObj;

        public override void SetupForFree()
        {
            if (!buttonObj.activeSelf) {
                buttonObj.SetActive(true);
            }
            line1.text = LocalizationManager.Instance.GetLocaleString("lucky_shot_play_1");
            line2.text = LocalizationManager.Instance.GetLocaleString("lucky_shot_play_2");
            shotNumberLabel.SetActive(false);
            layout.enabled = false;
            layout.enabled = true;
        }

        public override void SetupForPremium()
        {
            if (!buttonObj.activeSelf) {
                buttonObj.SetActive(true);
            }
            // Owning premium shots shows the play text and the owned count; owning none shows the
            // bundle size and the price.
            int amount = PlayerData.Instance.GetPremiumLuckyShotOwned();
            if (amount > 0) {
                line1.text = LocalizationManager.Instance.GetLocaleString("lucky_shot_play_1");
                line2.gameObject.SetActive(false);
                shotNumberLabel.SetActive(true);
            } else {
                // The bundle size comes from the "golden_shot_0" product; if that product is
                // missing, an error is logged and "3" is shown.
                ProductData data = ConfigurationManager.Instance.GetProductInfo("golden_shot_0");
                string productCount = string.Empty;
                if (data != null) {
                    productCount = data.amount.ToString();
                } else {
                    Debug.LogError("Golden shot product info is null!\n");
                    productCount = "3";
                }
                // The "$" placeholder is replaced by the bundle size; the next line does the same
                // with the store price string.
                line1.text = LocalizationManager.Instance.GetLocaleString("lucky_shot_x_shots").Replace("$", productCount);
                line2.text = LocalizationManager.Instance.GetLocaleString("spin_button_price").Replace("$", SoccerInApps.Instance.GetPriceString(SoccerInApps.Instance.GetLuckyShotProductId()));
                line2.gameObject.SetActive(true);
                shotNumberLabel.SetActive(false);
            }
            // The count text is always updated, even when its label is hidden.
            shotNumberText.text = amount.ToString();
            layout.enabled = false;
            layout.enabled = true;
        }
    }

    [System.Serializable]
    public class BackButtonSection
    {
        public GameObject button;
        public UIElasticInAndOut backButtonAnimation;
        public GameObject no_prizes;
    }

    [System.Serializable]
    public class BackgroundSection : ConfigurableSection
    {
        public GameObject premium;
        public Image free;
        public Image stroke;
        public Color strokeFreeColor;
        public Color strokePremiumColor;

        public override void SetupForFree()
        {
            Setup(true);
        }

        public override void SetupForPremium()
        {
            Setup(false);
        }

        void Setup(bool _isFree)
        {
            // Free shows the plain background image; premium shows the premium object instead and
            // swaps the stroke color.
            premium.SetActive(!_isFree);
            free.enabled = _isFree;
            stroke.color = _isFree ? strokeFreeColor : strokePremiumColor;
        }
    }

    [System.Serializable]
    public class PrizeSection : ConfigurableSection
    {
        public Color textFree;
        public Color textPremium;
        public Color strokeFree;
        public Color strokePremium;
        public PrizeUiData[] prizes;

        public override void SetupForFree()
        {
            // Only the stroke and text colors change per slot; images and labels are set in
            // SetupPrizesLogic.
            for (int i = 0; i < prizes.Length; ++i) {
                prizes[i].stroke.color = strokeFree;
                prizes[i].prizeText.color = textFree;
            }
        }

        public override void SetupForPremium()
        {
            for (int i = 0; i < prizes.Length; ++i) {
                prizes[i].stroke.color = strokePremium;
                prizes[i].prizeText.color = textPremium;
            }
        }
    }
    [System.Serializable]
    public class HeaderLabelColors
    {
        public Color strokeColor;
        public Color titleBgColor;
        public Color titleGlowColor;
        public Color subtitleBgColor;
        public Color subtitleTextColor;
    }

    [System.Serializable]
    public class PrizeUiData
    {
        public Image prizeImage;
        public Text prizeText;
        public GameObject collected;
        public GameObject notCollected;
        public GameObject targetInner;
        public Image stroke;
    }

    /// <summary>
    /// Name and sprite for a bag prize; the empty constructor is used for timed bags, whose fields
    /// are filled in after construction.
    /// </summary>
    public class BagUiData
    {
        public string bagName;
        public Sprite bagSprite;

        public BagUiData(string _bagName, Sprite _bagSprite)
        {
            bagName = _bagName;
            bagSprite = _bagSprite;
        }
        public BagUiData() {
		}
    }
    #endregion
}
