/*
 * Shows a bag's premium or VIP card count: it enables one icon and tinted glow per card, writes
 * the count and picks a localized singular or plural description.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBagCardSection : MonoBehaviour
{
	public List<Image> cardIcons;
	public List<Image> cardGlows;
	public Text tfAmount;
	public Text tfDesc;

	public void Setup(BagData data, bool vip)
	{
		// A count larger than the number of icons still displays all icons, and the text shows the
		// full count.
		int c = vip ? data.vipCards : data.premiumCards;
		for(int i = 0; i < cardIcons.Count; i++)
		{
			if(i < c)
			{
				cardIcons[i].gameObject.SetActive(true);
				cardGlows[i].gameObject.SetActive(true);
				cardGlows[i].color = vip ? cardColors[2] : cardColors[1];
			}
			else
			{
				cardIcons[i].gameObject.SetActive(false);
				cardGlows[i].gameObject.SetActive(false);
			}
		}
		tfAmount.text = "x" + c;

		// Example: vip with one card gives "card_vip_singular"; zero or several premium cards give
		// "card_premium_plural".
		string key = "card_" + (vip ? "vip_" : "premium_") + (c == 1 ? "singular" : "plural");
		tfDesc.text = LocalizationManager.Instance.GetLocaleString(key);
	}

    /// <summary>
    /// Index 0 is transparent and unused by Setup, index 1 tints premium glows and index 2 tints
    /// VIP glows.
    /// </summary>
    public static Color[] cardColors = new Color[] 
    {
		new Color(0, 0, 0, 0), 
        new Color(142/255f, 224/255f, 254/255f),
        new Color(253/255f, 220/255f, 0/255f)
	};

}
