/*
 * Runtime record of a customization item. It holds the resolved type, group, default item and
 * model references, plus association tags used to score how well the item matches a set of tags.
 * Tag strings are hashed lazily into a private list on first use by GetScore,
 * GetAssociationTagHashes or AddTagHashes, and GetScore also stores its result for GetLastScore.
 * The official-kit hash is cached the same way, with -1 meaning not yet computed.
 */
using System.Collections.Generic;
using System;

public class CustomizationItemData
{
	//CAN BE CHANGED DURING RUNTIME => it applies when preview/equipping
	public int id;
	
	//CANNOT BE CHANGED DURING RUNTIME => use methods to get the source data
	public CustomizationItemType   type;
	public CustomizationItemGroup  group;
	public string 					     tag;
	public CustomizationItemRarity   rarity;
	public CustomizationItemData     defaultItem;
	public CharacterFilterFlag       availableForCharacters;
	public bool                      alwaysOnTop;
	public int                       sortingOrderInUi;
	public float				     botEquipChanceMultiplier;
	public int					     minClientVersion;
	public int						 maxClientVersion;
	public string					 package;
	public bool                      foundInBags;
	public bool                      ownedByDefault;
	public bool modelInCache;
	public CharacterCustomizationModelSO model;
	public CharacterCustomizationModelExtra1SO extra1;
	public List<string>     associationTags;
	private List<int>				associationTagHashes;
	private int 					tagHashesLastScore;
	//KIT COMBINATIONS
	public bool unavailableIfOfficialKitEquipped;
	public string officialKitTag;
	private int officialKitHash = -1;

	//-----------------------------------------------------------------------------------------------------------------------
	public void BuildAssociationTagsHashesList()
	{
		// The hash list always exists after this call, even when associationTags is null, so
		// callers can iterate it safely.
		if(associationTagHashes == null)
			associationTagHashes = new List<int>();

		if(associationTags == null)
			return;

		// Hashing runs only while the hash count differs from the tag count.
		if(associationTagHashes.Count == associationTags.Count)
			return;

		for(int i=0,count=associationTags.Count;i<count;++i)
			associationTagHashes.Add(associationTags[i].GetHashCode());
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public int GetOfficialKitHash()
	{
		// With no kit tag the value stays -1 and -1 is returned, so IsOfOfficialKit(-1) is true
		// for items without a kit.
		if(officialKitHash == -1 && !string.IsNullOrEmpty(officialKitTag))
			officialKitHash = officialKitTag.GetHashCode();

		return officialKitHash;
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public int GetScore( List<int> tagHashes )
	{
		BuildAssociationTagsHashesList();

		int score = 0;
		// Counts the item's tags found in tagHashes. For tags A, B and C, a tagHashes holding A
		// and C scores 2, and a tag repeated in associationTags counts once for each repeat.
		for(int i=0,count=associationTagHashes.Count;i<count;++i)
		{
			if(tagHashes.Contains(associationTagHashes[i]))
				++score;
		}
		// Kept so that GetLastScore returns the most recent result without recomputing it.
		tagHashesLastScore = score;
		return score;
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public int GetLastScore(){
		return tagHashesLastScore;
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public List<int> GetAssociationTagHashes()
	{
		BuildAssociationTagsHashesList();
		return associationTagHashes;
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public void AddTagHashes( ref List<int> tagHashes)
	{
		BuildAssociationTagsHashesList();

		for(int i=0,count=associationTagHashes.Count;i<count;++i)
		{
			// Appends only hashes that are missing, so a tagHashes list that starts without
			// duplicates stays that way.
			if(!tagHashes.Contains(associationTagHashes[i]))
				tagHashes.Add(associationTagHashes[i]);
		}
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public bool HasOfficialKit()
	{
		return !string.IsNullOrEmpty(officialKitTag);
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public bool IsOfOfficialKit( int officialKitHash )
	{
		return GetOfficialKitHash() == officialKitHash;
	}

	//-----------------------------------------------------------------------------------------------------------------------
	public override string ToString (){
		// For example, id 12 with tag "cap" gives "12(cap)".
		return id + "(" + tag + ")"; 
	}
}
