/*
 * SetData must run before the page is shown: it stores the cup, bag products and stage rewards,
 * and sums the currency rewards into Coins. On show, the page sets up the cup image and coin text
 * and builds one card per product. Each TapCards call reveals the next card, and the back button
 * appears once every card is shown. Going back marks the reward collected and opens the event's
 * progress page, or MainPage when there is no active event or page name. Hiding clears the cards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reward of a special event's prize stage: the cup (when the stage gives one), the coins,
/// and the products of the cup's bag turned over card by card.
/// </summary>
public class UISpecialEventCupRewardPage : MonoBehaviour
{
    public Image cupImage;

    public Text tfCoins;

    public GameObject cardPrefab;

    public Transform cardsContainer;

    public Button backButton;

    public RectTransform currencyBarPlaceholder;

    private readonly List<GameObject> cards = new List<GameObject>();

    private List<BagsProduct> products;

    private List<SpecialEventReward> rewards;

    private int shownCards;

    private bool paid;

    public SpecialEventCup Cup { get; private set; }

    public bool ReceivesCup { get; private set; }

    public int Coins { get; private set; }

    public void SetData(List<BagsProduct> lastCupReward, SpecialEventCup cup, bool shouldReceiveCup, List<SpecialEventReward> stageRewards)
    {
        // Null lists become empty, so later counts and loops need no null checks.
        products = lastCupReward ?? new List<BagsProduct>();
        rewards = stageRewards ?? new List<SpecialEventReward>();
        Cup = cup;
        ReceivesCup = shouldReceiveCup;
        Coins = 0;
        foreach (SpecialEventReward reward in rewards)
        {
            if (reward.type == SpecialEventReward.Type.Currency)
            {
                // Example: currency rewards of 100 and 50 give Coins 150; other reward types add
                // nothing.
                Coins += reward.quantity;
            }
        }
        paid = false;
    }

    private void Signal_OnShow(UIPage page)
    {
        if (cupImage != null)
        {
            // The cup image shows only when the stage gives a cup and the cup is not None.
            cupImage.gameObject.SetActive(ReceivesCup && Cup != SpecialEventCup.None);
        }
        if (tfCoins != null)
        {
            tfCoins.text = Coins.ToString();
        }
        BuildCards();
        Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder, true);
        UIRoot.InputsEnabled = true;
    }

    private void Signal_OnHide(UIPage page)
    {
        ClearCards();
    }

    public bool CardsArrived()
    {
        // False before SetData, since products is still null.
        return products != null && cards.Count == products.Count;
    }

    public bool ShownAllCards()
    {
        return CardsArrived() && shownCards >= cards.Count;
    }

    public void TapCards()
    {
        if (!CardsArrived())
        {
            return;
        }
        if (shownCards < cards.Count)
        {
            // Reveals by activating the next card in list order.
            cards[shownCards].SetActive(true);
            shownCards++;
            GameAudioManager.Instance.PlaySound("menu_card_flip");
        }
        // Checked after the reveal, so the tap on the last card shows the back button at once.
        if (ShownAllCards() && backButton != null)
        {
            backButton.gameObject.SetActive(true);
        }
    }

    public void EnableCurrencyBar(CostData.CurrencyType type)
    {
        Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder, true);
        // Lerping is enabled only for hard currency.
        Manager<CurrencyBarManager>.Get().EnableLerpingForType(type == CostData.CurrencyType.HardCurrency);
    }

    public void OnBackFromShop()
    {
        Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder, true);
        UIRoot.InputsEnabled = true;
    }

    public void Signal_OnBackRelease()
    {
        // Back is ignored until every card is shown.
        if (!ShownAllCards())
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        // Set before navigating, so Collected already reads true during the page change.
        paid = true;
        string progressPage = null;
        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            progressPage = Manager<CustomViewManager>.Get().GetSpecialEventProgressPageName(Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag);
        }
        string target = string.IsNullOrEmpty(progressPage) ? "MainPage" : progressPage;
        GameManager.Instance.OnChangingToPage(target);
        UIManager.Instance.GoToPage(target);
    }

    public bool Collected
    {
        get { return paid; }
    }

    private void BuildCards()
    {
        BagCards.Build(cards, products ?? new List<BagsProduct>(), cardPrefab, cardsContainer != null ? cardsContainer : transform);
        shownCards = 0;
        if (backButton != null)
        {
            // With no products there is nothing to reveal, so back is available immediately.
            backButton.gameObject.SetActive(cards.Count == 0);
        }
    }

    private void ClearCards()
    {
        BagCards.Clear(cards);
        shownCards = 0;
    }
}
