/*
 * Currency purchase cell that adds a star particle system to the purchase item.
 */
using UnityEngine;

public class UIShopCurrencyItem : UIShopPurchaseItem
{
    public ParticleSystem starParticle;
}
