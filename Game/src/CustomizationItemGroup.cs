/*
 * Runtime record of an item group: its id and tags, the UI slot group and category enums it maps
 * to, a fallback default item, and the items that belong to it.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------------------------------------------------------------------------------------------------
public class CustomizationItemGroup
{
  public int id;
  public string groupTag;
  public CharacterCustomizationModelSO.EquipmentUIGroups group;
  public string categoryTag;
  public CharacterCustomizationModelSO.EquipmentUICategories category;
  public CustomizationItemData defaultItem; //fallback used if there's no default item in the model json data
  public List<CustomizationItemData> itemsInThisGroup;

  //-----------------------------------------------------------------------------------------------------------------------
}
