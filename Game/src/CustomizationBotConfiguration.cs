/*
 * Describes one bot customization rule set. A character mask and a level range decide whether the
 * set applies. Percentages split the common, premium and VIP tiers, and the lists force or exclude
 * item configurations and type tags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//-----------------------------------------------------------------------------------------------------------------------
public class CustomizationBotConfiguration
{
	public int id;
	public int fromLevel;
	public int toLevel;
	public CharacterFilterFlag characterMask;
	public float premiumPercentage;
	public float vipPercentage;

	public bool  useOnlyDefaults;
	public float officialKitChance;
	public float randomNumberChance;
	public float overrideFullRandomChance;
	
	public List<List<int>> forcedItemsConfigurations;
	public List<List<int>> excludedItemsConfigurations;

	public List<string> excludedTypeTags;

	//-----------------------------------------------------------------------------------------------------------------------
	public bool CanBeUsed( CharacterFilterFlag characters, int level ){
		// fromLevel is inclusive and toLevel is exclusive; a toLevel of 0 or less means there is
		// no upper bound. For example, 5 to 10 accepts levels 5 through 9.
		return (characters & characterMask) != 0
			&& level >= fromLevel
			&& (toLevel <= 0 || level < toLevel);
	}

	/// <summary>
	/// Common gets whatever premium and VIP leave, floored at 0: 30 and 20 give 50, while 70 and 50
	/// give 0. The other two are clamped to 0–100.
	/// </summary>
	public float GetCommonProbability(){ return Mathf.Max(100f - vipPercentage - premiumPercentage,0f); }
	public float GetPremiumProbability(){ return Mathf.Min(Mathf.Max(premiumPercentage,0f),100f); }
	public float GetVipProbability(){ return Mathf.Min(Mathf.Max(vipPercentage,0f),100f); }

	public bool CanEquipType( CustomizationItemType type )
	{
		// A null exclusion list allows every type.
		return excludedTypeTags == null || !excludedTypeTags.Contains(type.typeTag);
	}
}
