/*
 * Backs the in-game customization screens. Each UI category maps to a fixed, ordered list of slot
 * groups, and the first group in that list is the default selection. "New" badges are counted per
 * group by asking PlayerData whether each item's product info is flagged new, and category totals
 * are the sum over the category's groups. The last selected category, and the last selected group
 * per category, are persisted in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

// IN GAME
//-----------------------------------------------------------------------------------------------------------------------
public class CharacterCustomizationUIManager : Manager<CharacterCustomizationUIManager>
{
	/// <summary>
	/// Items known to the client for each UI slot group, used only for counting new items. It is
	/// null until Awake runs and is created empty there, so a group with no entry counts as zero.
	/// </summary>
	private Dictionary<CharacterCustomizationModelSO.EquipmentUIGroups, List<CustomizationItemData>> m_kAllEquipsInUIGroups;

	private bool m_bLoadedLastSelectedCat;
	private CharacterCustomizationModelSO.EquipmentUICategories m_eLastSelectedUICategory;

	public CharacterCustomizationModelSO.EquipmentUICategories LastSelectedUICategory
	{
		get
		{
			// Reads PlayerPrefs only on the first get; a stored value of 0 or a missing key both
			// give the enum value 0.
			if( m_bLoadedLastSelectedCat == false )
			{
				m_bLoadedLastSelectedCat = true;
				m_eLastSelectedUICategory = (CharacterCustomizationModelSO.EquipmentUICategories)PlayerPrefs.GetInt("LastSelectedUICategory", 0 );
			}
			return m_eLastSelectedUICategory;
		}
		set
		{
			// The setter does not raise the loaded flag, but it writes PlayerPrefs first, so a
			// later first get loads the same value.
			m_eLastSelectedUICategory = value;
			PlayerPrefs.SetInt("LastSelectedUICategory", (int)value);
		}
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public int HowManyNewEquipsByUICategories( CharacterCustomizationModelSO.EquipmentUICategories cat )
	{
		int total = 0;

		// Sums per-group counts. A category with no listed groups gets an empty list and a total
		// of 0.
		List<CharacterCustomizationModelSO.EquipmentUIGroups> groups = GetUIEquipGroups(cat);
		for(int i=0,count=groups.Count; i<count; ++i)
		{
			total += HowManyNewEquipsByUISlotGroup( groups[i] );
		}

		return total;
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public int HowManyNewEquipsByUISlotGroup( CharacterCustomizationModelSO.EquipmentUIGroups eGroup )
	{
		int total = 0;
		// Guards against calls made before Awake has created the dictionary.
		if (m_kAllEquipsInUIGroups == null)
		{
			return 0;
		}
		
		if (!m_kAllEquipsInUIGroups.ContainsKey(eGroup))
		{
			return 0;
		}

		List<CustomizationItemData> groupedItemsKnownByClient = m_kAllEquipsInUIGroups[ eGroup ];

		for(int j=0, count=groupedItemsKnownByClient.Count;j<count;j++)
		{
			// An item counts only if it has product info and that info is flagged new; items
			// without product info are skipped.
			PlayerData.ProductInfo pInf = PlayerData.Instance.GetProductInfo( groupedItemsKnownByClient[j].id );
			if(pInf != null && pInf.isNew)
			{
				++total;
			}
		}
		return total;
	}
	
	//-----------------------------------------------------------------------------------------------------------------------
	public CharacterCustomizationModelSO.EquipmentUIGroups GetLastSelectedUIGroup( CharacterCustomizationModelSO.EquipmentUICategories eCat )
	{
		// The key joins the category's enum name with a suffix, so "outfit" reads
		// "outfitLastSelectedUIGroup". The default is the category's first group, so eCat must be
		// a category with groups, or indexing the empty list throws.
		var last = (CharacterCustomizationModelSO.EquipmentUIGroups)PlayerPrefs.GetInt(eCat + "LastSelectedUIGroup", (int)GetUIEquipGroups(eCat)[0]);
		return last;
	}
	
	//-----------------------------------------------------------------------------------------------------------------------
	public void SetLastSelectedUIGroup( CharacterCustomizationModelSO.EquipmentUICategories eCat, CharacterCustomizationModelSO.EquipmentUIGroups eGroup )
	{
		PlayerPrefs.SetInt(eCat + "LastSelectedUIGroup", (int)eGroup);
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public List<CharacterCustomizationModelSO.EquipmentUIGroups> GetUIEquipGroups(CharacterCustomizationModelSO.EquipmentUICategories eCat)
	{
		// A new list is built on each call, so callers may change it freely. The order of the adds
		// decides the default group used by GetLastSelectedUIGroup.
		List<CharacterCustomizationModelSO.EquipmentUIGroups> groupsForTab = new List<CharacterCustomizationModelSO.EquipmentUIGroups>();
		
		if(eCat == CharacterCustomizationModelSO.EquipmentUICategories.outfit)
		{
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.shirts);
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.trousers);
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.shoes);
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.socks);
		}
		else if(eCat == 0)
		{
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.skins);
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.hairs);
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.beards);
		}
		else if(eCat == CharacterCustomizationModelSO.EquipmentUICategories.addon)
		{
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.gloves);
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.misc);
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.tattoos);
			groupsForTab.Add(CharacterCustomizationModelSO.EquipmentUIGroups.badges);
		}

		return groupsForTab;
	}

	//-----------------------------------------------------------------------------------------------------------------------
	private void Awake()
	{
		// Starts empty, so every count stays 0 until entries are added.
		m_kAllEquipsInUIGroups = new Dictionary<CharacterCustomizationModelSO.EquipmentUIGroups, List<CustomizationItemData>>();
	}
}
