/*
 * Shop bag cell that adds a star particle system to the default item.
 */
using UnityEngine;

public class UIShopBagItem : UIShopDefaultItem
{
    public ParticleSystem starParticle;
}
