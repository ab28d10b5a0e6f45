using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data for one item type: combo rules, needed and excluded items, and the chances used to equip
/// bot opponents.
/// </summary>
public class CustomizationItemType
{
	//"debug"
	public int id;
	public string typeTag;

	public CustomizationItemTypeComboCriteria comboCriteria; //When more than an item is equipped from the same type, is it a combo?

	//Standard behaviour
	public CustomizationItemData[] neededItems;  //when equipping X item it needs that those items have been equipsted/transitioned aswell
	public CustomizationItemData[] excludedItems;	//when equipping X item it doesnt equip those since they are excluded
	public CustomizationItemType[] excludedTypes;	//Same like above but for the items that belongs to those types,
													//IS NECCESSART PER ITEM FOR EXAMPLE: FACE_TATOO and FULLFACE_TATOO go in the same UI_SLOT but they are actually 
													//differents slots. This setting will make FULLFACE_TATTO disable FACE_TATTO and VCE VERSA.

  public CustomizationItemData unequipFallback;	//when the player needs to take off a item, if no default item is set in the model, the fallback is shown,
												//For example, for face_tatoo, when unequiping the player will set show the default white-ish custom face

  public float botEquipChance; //0f-100f
  /// <summary>
  /// Keyed by level with percent values; this lets the chance change with the bot's level.
  /// </summary>
  public Dictionary<int, float> botEquipChanceByLevel; //0-Infinite - 0f-100f
  public float botFullRandomChance; //0f-100f --> When we randomize, some configurations are fully random.
  /// <summary>
  /// Built from the chanceTempChanges string in the type's JSON data.
  /// </summary>
  public Dictionary<int, float> chanceTempChanges;
  
  public List<CustomizationItemData> itemsWithThisType; //for ui slots utility
}
