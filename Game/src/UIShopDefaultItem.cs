/*
 * Displays a purchase by writing its raw id and price into text fields, keeping the data in
 * currentData.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopDefaultItem : UIShopPurchaseItem
{
	[SerializeField]
	private Text tfProductName;
	[SerializeField]
	private Text tfProductPrice;
	[SerializeField]
	private Image productCurrencyIcon;

	public override void Setup(ProductData purchase)
	{
		currentData = purchase;
		tfProductName.text = currentData.id;
		tfProductPrice.text = currentData.price.ToString();
	}
}
