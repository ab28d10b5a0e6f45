/*
 * Runs the bag-opening screen: a tap opens the bag, its products become cards, and each later tap
 * reveals one card until back appears. Products come from ReceivedItems when the server answers,
 * or from a lucky shot reward picked up on show. They may arrive before or after the tap, so both
 * OpenBag and ReceivedItems build the cards, whichever runs second. Static fields hold where the
 * page was opened from and are reset on hide. The flags opened, requestSent and tapListeners stop
 * a bag from being opened or requested twice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opening a bag: the player taps the bag, the server's bag response gives its products, and
/// each tap turns the next card over; back returns to the page the bag was opened from.
/// </summary>
public class UIOpenBagPage : MonoBehaviour
{
    /// <summary>
    /// The page back returns to; when it is empty or is OpenBagPage itself, back goes to MainPage.
    /// </summary>
    public static string prevPage = "MainPage";

    public static bool isInCareer;

    public static bool hasBoughtBag;

    public static bool FromReward;

    public static bool FromLuckyShot;

    public static SpinAndWinBagReward LastLuckyShotBagReward;

    /// <summary>The timed bag slot whose bag the page opens; -1 for a bag of the shop.</summary>
    public static int TimedBagSlot = -1;

    public Animator BagAnim;

    public Text tfOpenBag;

    public Button backButton;

    public GameObject cardPrefab;

    public Transform cardsContainer;

    public RectTransform currencyBarPlaceholder;

    [HideInInspector]
    public bool backClose;

    private readonly List<GameObject> cards = new List<GameObject>();

    private List<BagsProduct> items;

    private bool opened;

    private bool requestSent;

    /// <summary>
    /// When false, taps on the bag and on the cards are ignored; Signal_OnShow turns it back on.
    /// </summary>
    private bool tapListeners = true;

    private int shownCards;

    public IList<BagsProduct> Items
    {
        get { return items; }
    }

    public int ShownCards
    {
        get { return shownCards; }
    }

    public static void SendBallCollectedAchievementEvent(BallObj ball)
    {
        if (ball == null || AchievementsManager.Instance == null)
        {
            return;
        }
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("ballId", ball.BallData.id);
        data.Add("ballType", (int)ball.BallData.category);
        AchievementsManager.Instance.AchievementEvent<ball_collected>(data);
    }

    private void Signal_OnShow(UIPage page)
    {
        opened = false;
        requestSent = false;
        backClose = false;
        tapListeners = true;
        ClearCards();
        // A lucky shot reward supplies the products at once and selects its bag category, so
        // tapping sends no request. The reward is cleared so that it is used only once.
        if (FromLuckyShot && LastLuckyShotBagReward != null)
        {
            items = LastLuckyShotBagReward.products;
            UIShopPopup.SelectedBagCategory = LastLuckyShotBagReward.bagCategory;
            LastLuckyShotBagReward = null;
        }
        if (tfOpenBag != null)
        {
            tfOpenBag.gameObject.SetActive(true);
            tfOpenBag.text = LocalizationManager.Instance.GetLocaleString("menu_tap_to_open");
        }
        if (backButton != null)
        {
            backButton.gameObject.SetActive(false);
        }
        if (BagAnim != null)
        {
            BagAnim.Play("BagIdle", 0, 0f);
        }
        // Showing the page turns UI input back on, whatever turned it off before.
        UIRoot.InputsEnabled = true;
    }

    private void Signal_OnHide(UIPage page)
    {
        ClearCards();
        items = null;
        FromLuckyShot = false;
        FromReward = false;
        hasBoughtBag = false;
        // The static origin flags return to their defaults, so the next opening is treated as a
        // shop bag unless callers set them again.
        TimedBagSlot = -1;
    }

    /// <summary>
    /// The bag's products as the server sent them; they may arrive before or after the tap.
    /// </summary>
    public void ReceivedItems(List<BagsProduct> itemsWon)
    {
        // A null list becomes an empty one, which builds no cards and shows back at once.
        items = itemsWon ?? new List<BagsProduct>();
        if (opened)
        {
            BuildCards();
        }
    }

    public void OpenBag()
    {
        if (opened || !tapListeners)
        {
            return;
        }
        // Set before anything else, so a second tap returns early.
        opened = true;
        GameAudioManager.Instance.PlaySound("menu_bag_open");
        if (BagAnim != null)
        {
            BagAnim.Play("ZipOpenAnim", 0, 0f);
        }
        if (tfOpenBag != null)
        {
            tfOpenBag.gameObject.SetActive(false);
        }
        // Products that are already here become cards now. Otherwise one request is sent: a timed
        // bag slot opens that slot's ready bag, or else a bag the player owns in the selected
        // category goes through BuyBag. If neither applies, nothing is sent.
        if (items != null)
        {
            BuildCards();
        }
        else if (!requestSent && TimedBagSlot >= 0)
        {
            requestSent = true;
            ServerConnection.Instance.OpenReadyTimedBag(TimedBagSlot);
        }
        else if (!requestSent && OwnedBags(UIShopPopup.SelectedBagCategory) > 0)
        {
            requestSent = true;
            GameManager.Instance.BuyBag(UIShopPopup.SelectedBagCategory);
        }
    }

    public bool isBagOpened()
    {
        return opened;
    }

    public bool isBagCardsReady()
    {
        // For example, 3 products and 3 built cards count as ready; before the products arrive it
        // is false.
        return opened && items != null && cards.Count == items.Count;
    }

    /// <summary>
    /// True once every card of the bag is turned.
    /// </summary>
    public bool isBagCardOpen()
    {
        return isBagCardsReady() && shownCards >= cards.Count;
    }

    public void TapCards()
    {
        if (!isBagCardsReady() || !tapListeners)
        {
            return;
        }
        // Reveals cards in order, one per tap; with 3 cards the third tap shows the last one and
        // the back button.
        if (shownCards < cards.Count)
        {
            cards[shownCards].SetActive(true);
            shownCards++;
            GameAudioManager.Instance.PlaySound("menu_card_flip");
        }
        if (shownCards >= cards.Count && backButton != null)
        {
            backButton.gameObject.SetActive(true);
        }
    }

    public void ToggleTapListeners(bool value)
    {
        tapListeners = value;
    }

    public void EnableCurrencyBar(CostData.CurrencyType type)
    {
        Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder, true);
        // Lerping is enabled only for hard currency.
        Manager<CurrencyBarManager>.Get().EnableLerpingForType(type == CostData.CurrencyType.HardCurrency);
    }

    public void Hide()
    {
        ClearCards();
        opened = false;
    }

    public void Signal_OnBackRelease()
    {
        // Back is ignored while an opened bag still has unturned cards; before the tap, back is
        // allowed.
        if (opened && !isBagCardOpen())
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        string page = string.IsNullOrEmpty(prevPage) || prevPage == "OpenBagPage" ? "MainPage" : prevPage;
        // Being in career overrides prevPage.
        if (isInCareer)
        {
            page = "Career3DPage";
        }
        GameManager.Instance.OnChangingToPage(page);
        UIManager.Instance.GoToPage(page);
    }

    private static int OwnedBags(BagData.BagCategory category)
    {
        BagData bag = ConfigurationManager.Instance.GetBagInfo(category);
        PlayerData.ProductInfo info = bag != null ? PlayerData.Instance.GetBagsInfo(bag.id) : null;
        return info != null ? info.quantity : 0;
    }

    private void BuildCards()
    {
        BagCards.Build(cards, items, cardPrefab, cardsContainer != null ? cardsContainer : transform);
        // Reveals start again from the first card. Back shows at once only when there are no cards
        // to turn.
        shownCards = 0;
        if (backButton != null)
        {
            backButton.gameObject.SetActive(cards.Count == 0);
        }
    }

    private void ClearCards()
    {
        BagCards.Clear(cards);
        shownCards = 0;
    }
}
