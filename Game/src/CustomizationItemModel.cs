/*
 * Links an item to its prefab object and to a list of position offsets, each paired with a
 * reference group and a reference item.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------------------------------------------------------------------------------------------------
public class CustomizationItemModel
{
	public GameObject GOReference;

	public class OffsetDefinition
	{
	  public CustomizationItemGroup referenceGroup;
	  public CustomizationItemData  referenceItem;
	  public Vector3 offset;
	}
	
	public List<OffsetDefinition> offsets;

	//-----------------------------------------------------------------------------------------------------------------------
}
