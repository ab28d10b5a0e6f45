using UnityEngine;

public class UIShopBagItem : UIShopPurchaseItem
{
    public ParticleSystem starParticle;
}
