/*
 * Holds the current set of shop deal cards from the server and counts purchases made locally since
 * they arrived. SetupDeals replaces the cards and the end time. BuyDealCardRequest forwards a
 * purchase to GameManager, using the card's position as an index into DEALS_NAMES, and
 * BoughtResult counts a confirmed purchase against the matching card. Listeners added through
 * Subscribe hear when deals change and when a card updates. They also hear once per deal set when
 * fewer than five seconds remain, which Update checks on each call.
 */
using System.Collections.Generic;
using UnityEngine;
using soccer;

public class DealsManager : Manager<DealsManager>
{
    public interface IListener
    {
        void OnDealsChanged();
        void OnDealsAreEnding();
        void OnDealCardUpdated(int idx, ShopCard card);
    }

    public class ShopCard
    {
        public shop_card serverData;
        /// <summary>
        /// Purchases counted locally since SetupDeals. The count is subtracted from the server's
        /// remaining count and added to the price index.
        /// </summary>
        public int boughtInThisSession;

        public int GetProductId()
        {
            return serverData.id;
        }

        public int GetQuantity()
        {
            return serverData.quantity;
        }

        public bool GetCanBeBought()
        {
            return serverData.remaining - boughtInThisSession > 0;
        }

        public int GetRemaining()
        {
            return serverData.remaining - boughtInThisSession;
        }

        public int GetPrice()
        {
            if (serverData == null || serverData.prizes == null || serverData.prizes.Count == 0)
            {
                return 0;
            }

            // max_buyable - remaining + boughtInThisSession is the number already bought, used as
            // an index into prizes and clamped to the last entry. With max_buyable 3, remaining 2
            // and prizes [10, 20, 30], the price is 20; after one local buy it is 30, and it stays
            // 30 after that.
            if (serverData.max_buyable - serverData.remaining + boughtInThisSession < serverData.prizes.Count)
            {
                return serverData.prizes[serverData.max_buyable - serverData.remaining + boughtInThisSession];
            }
            else
            {
                return serverData.prizes[serverData.prizes.Count - 1];
            }
        }

        public string GetCurrency()
        {
            if (serverData == null || serverData.prizes == null || serverData.prizes.Count == 0)
            {
                return string.Empty;
            }

            // Uses the same bought-count index as GetPrice, applied to currencies and clamped to
            // its last entry.
            if (serverData.max_buyable - serverData.remaining + boughtInThisSession < serverData.currencies.Count)
            {
                return serverData.currencies[serverData.max_buyable - serverData.remaining + boughtInThisSession];
            }
            else
            {
                return serverData.currencies[serverData.currencies.Count - 1];
            }
        }
    }

    /// <summary>
    /// A card's index in the deal is also its index here. That gives the purchase id sent to
    /// GameManager and matched in BoughtResult, so cards past the third cannot be bought.
    /// </summary>
    public static readonly string[] DEALS_NAMES =
    {
        "deal_common", "deal_premium", "deal_vip"
    };

    private float dealsEndsAtGameTime;

    private List<ShopCard> thisDealCards;

    private bool dealIsEndingSignalled = false;

    private List<IListener> allListeners = null;

    public void SetupDeals(shop_cards serverData)
    {
        // The end time is kept on TimeManager's clock, so the remaining time is this value minus
        // TimeManager.time.
        dealsEndsAtGameTime = TimeManager.time + serverData.seconds_remaining;

        thisDealCards = new List<ShopCard>();
        for (int i = 0; i < serverData.cards.Count; i++)
        {
            ShopCard card = new ShopCard();
            card.serverData = serverData.cards[i];
            card.boughtInThisSession = 0;

            thisDealCards.Add(card);
        }

        // Reset so that Update can signal OnDealsAreEnding again for the new deal set.
        dealIsEndingSignalled = false;

        if (allListeners != null)
        {
            for (int i = 0; i < allListeners.Count; i++)
            {
                allListeners[i].OnDealsChanged();
            }
        }
    }

    public void Subscribe(IListener listener)
    {
        if (allListeners == null)
        {
            allListeners = new List<IListener>();
        }

        if (!allListeners.Contains(listener))
        {
            allListeners.Add(listener);
        }
    }

    public void Unsubscribe(IListener listener)
    {
        if (allListeners == null)
        {
            allListeners = new List<IListener>();
        }

        if (allListeners.Contains(listener))
        {
            allListeners.Remove(listener);
        }
    }

    public float GetThisDealRemainingTime()
    {
        if (thisDealCards != null)
        {
            // The result can go negative once the deal has ended; -1 is returned only when no deal
            // was set up.
            return dealsEndsAtGameTime - TimeManager.time;
        }
        else
        {
            return -1;
        }
    }

    public bool GetThisDealIsEndingIn5Secs()
    {
        if (thisDealCards == null)
        {
            return false;
        }

        return (dealsEndsAtGameTime - TimeManager.time) < 5.0f;
    }

    public int GetThisDealNumberOfCards()
    {
        if (thisDealCards != null)
        {
            return thisDealCards.Count;
        }
        else
        {
            return 0;
        }
    }

    public ShopCard GetThisDealCard(int cardNumber)
    {
        if (thisDealCards != null && thisDealCards.Count > cardNumber)
        {
            return thisDealCards[cardNumber];
        }
        else
        {
            return null;
        }
    }

    public void BuyDealCardRequest(int idx)
    {
        if (thisDealCards == null || thisDealCards.Count <= idx || DEALS_NAMES.Length <= idx)
        {
            return;
        }

        ShopCard card = thisDealCards[idx];
        if (card.GetCanBeBought())
        {
            GameManager.Instance.BuyDealProduct(DEALS_NAMES[idx], card.GetPrice(), card.GetCurrency());
        }
    }

    public bool IsDealBought(purchase_product_result data)
    {
        for (int i = 0; i < DEALS_NAMES.Length; i++)
        {
            if (DEALS_NAMES[i].Equals(data.purchase_id))
            {
                return true;
            }
        }
        return false;
    }

    public bool BoughtResult(purchase_product_result data)
    {
        // The shop currency bar and the footer are refreshed for every purchase result, including
        // results that are not deals.
        UIRoot.Instance.ShopScrollerPage.UpdateCurrencyBar();
        FooterManager.Instance.RequestUpdate();

        for (int i = 0; i < DEALS_NAMES.Length; i++)
        {
            if (DEALS_NAMES[i].Equals(data.purchase_id))
            {
                CardBoughtUpdate(i);
                return true;
            }
        }
        return false;
    }

    public void RequestCardUpdate(BallObj ball)
    {
        if (thisDealCards == null)
        {
            return;
        }
        for (int i = 0; i < thisDealCards.Count; i++)
        {
            ShopCard card = thisDealCards[i];
            // Cards are matched by comparing, by reference, the ball for the card's product id
            // with the given ball. Every matching card is reported to the listeners.
            BallObj cardBall = BallsManager.Get().GetBall(card.GetProductId());
            if (allListeners != null && ball == cardBall)
            {
                for (int j = 0; j < allListeners.Count; j++)
                {
                    allListeners[j].OnDealCardUpdated(i, card);
                }
            }
        }
    }

    private void CardBoughtUpdate(int idx)
    {
        if (thisDealCards == null || thisDealCards.Count <= idx)
        {
            return;
        }

        ShopCard card = thisDealCards[idx];

        card.boughtInThisSession++;

        if (allListeners != null)
        {
            for (int i = 0; i < allListeners.Count; i++)
            {
                allListeners[i].OnDealCardUpdated(idx, card);
            }
        }
    }

    public void BuyDealCardRequest(ShopCard card)
    {
        if (thisDealCards == null)
        {
            return;
        }

        for (int i = 0; i < thisDealCards.Count; i++)
        {
            if (card == thisDealCards[i])
            {
                BuyDealCardRequest(i);
                return;
            }
        }
    }

    public void Update()
    {
        // dealIsEndingSignalled limits OnDealsAreEnding to one signal per deal set, rather than
        // one on every call once the threshold is passed.
        if (thisDealCards != null && !dealIsEndingSignalled)
        {
            if ((dealsEndsAtGameTime - TimeManager.time) < 5.0f)
            {
                if (allListeners != null)
                {
                    for (int i = 0; i < allListeners.Count; i++)
                    {
                        allListeners[i].OnDealsAreEnding();
                    }
                }
                dealIsEndingSignalled = true;
            }
        }
    }
}
