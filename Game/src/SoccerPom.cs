/*
 * Tracks purchase promos made of several products. Each item counts owned against needed quantity,
 * and a promo is complete when every item is. The running promo is the first configured one that
 * SoccerPromotions lists as active, unless configuration data is ready and disables these promos.
 * TriggerPurchase sets a pending request, which shows an extra badge until OnPrizesReceived adds
 * the won quantities and clears it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Promotions "of many" (POM): a promo lists products, each needed in a quantity; buying them
/// fills the promo, and completing it gives the reward product. A promo runs while the promotion
/// system has it active.
/// </summary>
public class SoccerPom : MonoBehaviour
{
    public class PromoItemData
    {
        public int productId;
        public int neededQuantity;
        public int valueMultiplier;
        public int ownedQuantity;

        public bool IsComplete
        {
            // A neededQuantity of 0 or less counts as complete from the start.
            get { return ownedQuantity >= neededQuantity; }
        }
    }

    public class Promo
    {
        public string promoId;
        public int rewardProductId;
        public string bagType;
        public int bagCardsCount;
        public string promoRewardPage;
        public string rewardTable;
        public List<PromoItemData> items = new List<PromoItemData>();

        public Promo(string promoId, int rewardProductId, string bagType, int bagCardsCount, string promoRewardPage, string rewardTable)
        {
            this.promoId = promoId;
            this.rewardProductId = rewardProductId;
            this.bagType = bagType;
            this.bagCardsCount = bagCardsCount;
            this.promoRewardPage = promoRewardPage;
            this.rewardTable = rewardTable;
        }

        public void AddItem(int productId, int neededQuantity, int valueMultiplier)
        {
            items.Add(new PromoItemData { productId = productId, neededQuantity = neededQuantity, valueMultiplier = valueMultiplier });
        }

        public bool IsComplete
        {
            // A promo with no items is never complete, since TrueForAll alone would report true on
            // an empty list.
            get { return items.Count > 0 && items.TrueForAll(i => i.IsComplete); }
        }
    }

    public static SoccerPom Instance { get; private set; }

    private Dictionary<string, Promo> promos = new Dictionary<string, Promo>();
    private int pendingPurchaseIndex = -1;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Setup(Dictionary<string, Promo> configuredPromos)
    {
        // The caller's dictionary is kept, not copied, so later changes to it show here; null
        // gives an empty set.
        promos = configuredPromos ?? new Dictionary<string, Promo>();
    }

    public Promo GetPromo(string promoId)
    {
        Promo promo;
        // The null check comes first because Dictionary lookups throw on a null key, and
        // GetActivePromo passes null when nothing is running.
        if (promoId != null && promos.TryGetValue(promoId, out promo))
        {
            return promo;
        }
        return null;
    }

    /// <summary>The first configured POM promo the promotion system reports running, or null.</summary>
    public string GetActivePromoId()
    {
        // A missing ConfigurationManager, or one whose data is not ready yet, does not block
        // promos; only ready data that disables them does.
        if (SoccerPromotions.Instance == null || (ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady && !ConfigurationManager.Instance.PomPromosEnabled()))
        {
            return null;
        }
        // When several configured promos run together, the first one in SoccerPromotions' active
        // order wins.
        foreach (string promoId in SoccerPromotions.Instance.GetAllActivePromoIds())
        {
            if (promos.ContainsKey(promoId))
            {
                return promoId;
            }
        }
        return null;
    }

    public bool ExistsActivePromo
    {
        get { return GetActivePromoId() != null; }
    }

    public Promo GetActivePromo()
    {
        return GetPromo(GetActivePromoId());
    }

    public bool ShouldShowExtraBadgeForPendingRequest
    {
        get { return pendingPurchaseIndex >= 0; }
    }

    /// <summary>Starts the purchase of the active promo's item at the given button index.</summary>
    public void TriggerPurchase(int buttonIndex)
    {
        Promo promo = GetActivePromo();
        // An out-of-range index, or no running promo, leaves the pending state as it was.
        if (promo == null || buttonIndex < 0 || buttonIndex >= promo.items.Count)
        {
            return;
        }
        pendingPurchaseIndex = buttonIndex;
        Debug.Log("POM purchase of product " + promo.items[buttonIndex].productId + " in promo " + promo.promoId);
    }

    /// <summary>Counts the products won towards the items of every promo.</summary>
    public void OnPrizesReceived(List<soccer.item_won> itemsWon)
    {
        // The pending index is cleared first, even for a null list, so the extra badge goes away
        // on any prize answer.
        pendingPurchaseIndex = -1;
        if (itemsWon == null)
        {
            return;
        }
        foreach (soccer.item_won item in itemsWon)
        {
            // Quantities go to every configured promo, running or not, and to each matching item.
            // For example, winning 2 of product 7 against an item needing 3 with 1 owned makes it
            // 3, so the item is complete.
            foreach (Promo promo in promos.Values)
            {
                foreach (PromoItemData promoItem in promo.items)
                {
                    if (promoItem.productId == item.items_id)
                    {
                        promoItem.ownedQuantity += item.quantity;
                    }
                }
            }
        }
    }
}
