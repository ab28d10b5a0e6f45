using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offers a tier's promotion pack after enough wins in that tier. The offer stays pending, with an
/// extra badge on the footer, until the pack is bought. A running promotion that blocks tier
/// promotions holds the offer back.
/// </summary>
public class SoccerTierPromotions : MonoBehaviour
{
    public static SoccerTierPromotions Instance { get; private set; }

    public int winsToOfferPromotion = 3;
    public string promotionProductPrefix = "tier_promo_";

    private readonly Dictionary<int, int> winsPerTier = new Dictionary<int, int>();
    private int pendingTierId = -1;

    public bool ShouldShowExtraBadgeForPendingRequest
    {
        get { return pendingTierId >= 0; }
    }

    public int PendingTierId
    {
        get { return pendingTierId; }
    }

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

    public void OnMatchWon(int tierId)
    {
        int wins;
        winsPerTier.TryGetValue(tierId, out wins);
        wins++;
        winsPerTier[tierId] = wins;
        if (pendingTierId < 0 && wins >= winsToOfferPromotion && !IsBlockedByRunningPromotion())
        {
            pendingTierId = tierId;
            winsPerTier[tierId] = 0;
        }
    }

    /// <summary>
    /// A running promotion flagged as blocking keeps the tier promotion from being offered.
    /// </summary>
    private static bool IsBlockedByRunningPromotion()
    {
        SoccerPromotions promotions = SoccerPromotions.Instance;
        if (promotions == null)
        {
            return false;
        }
        List<string> running = promotions.GetAllActivePromoIds();
        for (int i = 0; i < running.Count; i++)
        {
            if (promotions.PromoExtraData.BlocksTierPromo(running[i]))
            {
                return true;
            }
        }
        return false;
    }

    public void OnInappPurchase(string productId)
    {
        if (pendingTierId >= 0 && productId == promotionProductPrefix + pendingTierId)
        {
            pendingTierId = -1;
        }
    }
}
