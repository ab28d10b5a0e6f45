using System;

//-----------------------------------------------------------------------------------------------------------------------
public class CharacterCustomizationJsonData
{
	public int id;

  public int typeId;
  public int groupId;

  public string tag;
  /// <summary>
  /// Lower-case copy of tag, cached on first call to TagToLower.
  /// </summary>
  string tagToLower;

  public CustomizationItemRarity rarity;

  public int defaultItemId;

  public CharacterFilterFlag availableForCharacters;
  public int characterMask;

  public bool alwaysOnTop;
  public int sortingOrderInUi;
  public float						botEquipChanceMultiplier;
  public int minClientVersion;
  public int maxClientVersion;
  public string package;
  public bool foundInBags;
  public bool ownedByDefault;

  //KIT COMBINATIONS
  public bool unavailableIfOfficialKitEquipped;
  public string officialKitTag;

  public string associationTagsString;

  //-----------------------------------------------------------------------------------------------------------------------
  public void CopyFromTemplate( CharacterCustomizationJsonData template )
  {
    typeId = template.typeId;
    groupId = template.groupId;

    rarity = template.rarity;

    defaultItemId = template.defaultItemId;

    availableForCharacters = template.availableForCharacters;
    characterMask = template.characterMask;

    alwaysOnTop = template.alwaysOnTop;
    sortingOrderInUi = template.sortingOrderInUi;
    botEquipChanceMultiplier = template.botEquipChanceMultiplier;
    minClientVersion = template.minClientVersion;
    maxClientVersion = template.maxClientVersion;
    package = template.package;
    foundInBags = template.foundInBags;
    ownedByDefault = template.ownedByDefault;

    unavailableIfOfficialKitEquipped = template.unavailableIfOfficialKitEquipped;
    officialKitTag = template.officialKitTag;
    
    associationTagsString = template.associationTagsString;
  }

  public string TagToLower()
  {
    // Throws if tag is null. The cache is not cleared if tag changes later.
    if(tagToLower == null)
      tagToLower = tag.ToLower();

    return tagToLower;
  }
}
//-----------------------------------------------------------------------------------------------------------------------
public class CustomizationItemTypeJsonData
{
  public int id;

  public string typeTag; //debugging

  public CustomizationItemTypeComboCriteria comboCriteria;

  public int[] neededItemsIds; //when equipping X item it needs that those items have been equipsted/transitioned aswell
  public int[] excludedItemsIds; //when equipping X item it doesnt equip those since they are excluded
  public int[] excludedTypesIds;

    public int unequipFallback;  //when the player needs to take off a item, if no default item is set in the model, the fallback is shown,
                               //For example, for face_tatoo, when unequiping the player will set show the default white-ish custom face

    public string botEquipChance;
    /// <summary>
    /// Entries are separated by ';', and each entry is a name, '=', and a value.
    /// </summary>
    public string chanceTempChanges; //celebration=24+2-20;party=24+2-20;championship=44+1-60;fabulous=24+1-40
    public float botFullRandomChance; //0f-100f --> When we randomize, some configurations are fully random.

  //-----------------------------------------------------------------------------------------------------------------------
}
//-----------------------------------------------------------------------------------------------------------------------
public class CustomizationItemGroupJsonData
{
  public int id;

  public string groupTag;
  public string categoryTag;
  
  /// <summary>
  /// Nullable so a missing default item can be told apart from id 0.
  /// </summary>
  public int? defaultItemId;
}
