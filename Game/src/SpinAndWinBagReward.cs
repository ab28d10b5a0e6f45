/*
 * Holds one reward's bag category (common by default), timed flag and product list.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zip;

public class SpinAndWinBagReward
{
	public BagData.BagCategory bagCategory = BagData.BagCategory.common;
	public bool IsTimed = false;
	public List<BagsProduct> products;
}
