/*
 * Turns the parsed configuration held in latestConfiguration, where each section is a List<object>
 * of Dictionary<string, object> entries, into typed data kept in fields of this partial class:
 * customization items, templates, types, groups and bot settings, official kits, skills, bags,
 * credits, video ads, languages, achievements and a version list. Customization templates are
 * parsed into a local dictionary first, then used to fill the items that name them, and the item
 * list and badge list share one id-keyed dictionary. InitializeCharacterCustomizationManager hands
 * the four customization dictionaries to CharacterCustomizationManager, so it must run after
 * ParseCustomizationList. ParseOfficialKits also starts or clears asset bundle downloads before
 * setting up OfficialKitsManager, and ParseAchievementsList resets AchievementsManager when it is
 * already initialized.
 */
#pragma warning disable 110

using UnityEngine;
using System.Collections.Generic;

public partial class ConfigurationManager : MonoBehaviour
{
  #region parse functions
  /// <summary>
  /// Builds one CharacterCustomizationJsonData per entry and adds it to customItemDict keyed by id.
  /// An entry whose templateName matches a parsed template starts as a copy of it, and only the
  /// fields it carries replace the copy. Any other entry reads every field itself, with defaults.
  /// The first entry with a given id wins, and later duplicates are dropped along with their
  /// package name. This matters because the same dictionary is passed in again for the badge list.
  /// </summary>
  private void ParseCustomizationItemsFromList(List<object> currentList,
                                               ref Dictionary<int, CharacterCustomizationJsonData> customItemDict,
                                               ref Dictionary<string, CharacterCustomizationJsonData> itemTemplatesDict)
  {
    foreach (object o in currentList)
    {
      Dictionary<string, object> aCustomDict = o as Dictionary<string, object>;
      CharacterCustomizationJsonData aCustomItemData = new CharacterCustomizationJsonData();
      // Convert.ToInt32 accepts a boxed number or numeric text, so both 42 and "42" give id 42.
      // The id is required, because it is the key used below.
      aCustomItemData.id = System.Convert.ToInt32(ExtractValue("id", aCustomDict));

      // extract item description
      aCustomItemData.tag = ExtractValue("tag", aCustomDict) as string;

      // check if the item has a template
      string templateName = ExtractNullableString("templateName", aCustomDict);
      // A templateName that is empty or not among the parsed templates falls to the else branch.
      // That branch parses rarity and the other required fields unconditionally, so such an entry
      // must supply them itself.
      if (!string.IsNullOrEmpty(templateName) && itemTemplatesDict.ContainsKey(templateName))
      {
        // copy everything from the template over
        aCustomItemData.CopyFromTemplate(itemTemplatesDict[templateName]);

        // override fields as necessary
        int temp;
        // No characterMask override exists in this branch, so a templated item's character
        // availability is whatever CopyFromTemplate brings over from the template.
        float tempFloat;
        string tempString;
        // Each int override passes -1 as its default and applies only when the result is zero or
        // more. For example, a template with typeId 3 and an entry with "type": 5 gives 5, while
        // an entry without "type" keeps 3.
        if ((temp = ExtractIntFromDictionary("type", aCustomDict, -1)) >= 0)
        {
          aCustomItemData.typeId = temp;
        }
        if ((temp = ExtractIntFromDictionary("group", aCustomDict, -1)) >= 0)
        {
          aCustomItemData.groupId = temp;
        }
        if (!string.IsNullOrEmpty(tempString = ExtractNullableString("rarity", aCustomDict)))
        {
          // Enum.Parse with this overload is case-sensitive and throws ArgumentException for a
          // name that is not in CustomizationItemRarity, so a bad rarity aborts the whole parse.
          aCustomItemData.rarity = (CustomizationItemRarity)System.Enum.Parse(typeof(CustomizationItemRarity), tempString);
        }
        if ((temp = ExtractIntFromDictionary("defaultItemId", aCustomDict, -1)) >= 0)
        {
          aCustomItemData.defaultItemId = temp;
        }
        // A null result keeps the template's value. Either true or false replaces it, so an entry
        // can switch the flag off as well as on.
        bool? tempBool;
        if ((tempBool = ExtractNullableYesOrNoFromDictionary("alwaysOnTop", aCustomDict)) != null)
        {
          aCustomItemData.alwaysOnTop = tempBool.Value;
        }

        // The key is checked with HasValue first, so an entry without it keeps the template's
        // order. The text "none" also keeps it. Any other value goes through Convert.ToInt32 on
        // its string form, for example a boxed 7 becomes "7" and then 7, and non-numeric text
        // throws FormatException.
        if (HasValue("sortingOrderUI", aCustomDict))
        {
          string dataString = ExtractValue("sortingOrderUI", aCustomDict).ToString();
          if (dataString != "none")
          {
            aCustomItemData.sortingOrderInUi = System.Convert.ToInt32(dataString);
          }
        }
        // Any non-negative multiplier overrides, including 0, because only the -1 default is below
        // the threshold.
        if ((tempFloat = ExtractFloatFromDictionary("botEquipChanceMultiplier", aCustomDict, -1)) >= 0)
        {
          aCustomItemData.botEquipChanceMultiplier = tempFloat;
        }
        if (!string.IsNullOrEmpty(tempString = ExtractNullableString("OKTag", aCustomDict)))
        {
          aCustomItemData.officialKitTag = tempString;
        }
        bool? tempBool2;
        // This key is read with the Bool helper rather than the YesOrNo one, which matches the
        // untemplated branch's ExtractBoolFromDictionary call for the same key. Keep the two
        // branches on the same helper when editing.
        if ((tempBool2 = ExtractNullableBoolFromDictionary("unavailableWithOK", aCustomDict)) != null)
        {
          aCustomItemData.unavailableIfOfficialKitEquipped = tempBool2.Value;
        }
        if (!string.IsNullOrEmpty(tempString = ExtractNullableString("associationTags", aCustomDict)))
        {
          aCustomItemData.associationTagsString = tempString;
        }
        // The two version overrides are independent: an entry may replace only the minimum and
        // keep the template's maximum.
        if ((temp = ExtractIntFromDictionary("minClientVersion", aCustomDict, -1)) >= 0)
        {
          aCustomItemData.minClientVersion = temp;
        }
        if ((temp = ExtractIntFromDictionary("maxClientVersion", aCustomDict, -1)) >= 0)
        {
          aCustomItemData.maxClientVersion = temp;
        }
        if (!string.IsNullOrEmpty(tempString = ExtractNullableString("bundlePackage", aCustomDict)))
        {
          aCustomItemData.package = tempString;
        }
        if ((tempBool = ExtractNullableYesOrNoFromDictionary("foundInBags", aCustomDict)) != null)
        {
          aCustomItemData.foundInBags = tempBool.Value;
        }
        if ((tempBool = ExtractNullableYesOrNoFromDictionary("default", aCustomDict)) != null)
        {
          aCustomItemData.ownedByDefault = tempBool.Value;
        }
      }
      else
      {
        // extract item type
        aCustomItemData.typeId = ExtractIntFromDictionary("type", aCustomDict, 0);

        // extract item group
        aCustomItemData.groupId = ExtractIntFromDictionary("group", aCustomDict, 0);

        // extract item rarity
        aCustomItemData.rarity = (CustomizationItemRarity)System.Enum.Parse(
          typeof(CustomizationItemRarity),
          ExtractValue("rarity", aCustomDict) as string
          );

        // extract default item id
        aCustomItemData.defaultItemId = ExtractIntFromDictionary("defaultItemId", aCustomDict, 0);

        // extract character mask
        CharacterFilterFlag characterMask = CharacterFilterFlag.None;
        // If the key is absent, the mask stays None. The text "all" in any letter case gives All.
        // Otherwise the text is split on commas, each trimmed name is parsed as a
        // CharacterFilterFlag, and the flags are OR'd together, so two names yield both bits set.
        // An empty segment such as one after a trailing comma makes Enum.Parse throw
        // ArgumentException.
        if (aCustomDict.ContainsKey("characterMask"))
        {
          string characterMaskString = ExtractValue("characterMask", aCustomDict) as string;
          if (characterMaskString.ToLower() == "all")
          {
            characterMask = CharacterFilterFlag.All;
          }
          else
          {
            string[] splitCharacterMask = characterMaskString.Split(',');
            for (int i = 0; i < splitCharacterMask.Length; i++)
            {
              string charFlagName = splitCharacterMask[i].Trim();
              CharacterFilterFlag aFlag = (CharacterFilterFlag)System.Enum.Parse(typeof(CharacterFilterFlag), charFlagName);
              characterMask |= aFlag;
            }
          }
        }
        // The same mask is stored twice, as an int and as the enum, and both fields must be set
        // together for an item to stay consistent.
        aCustomItemData.characterMask = (int)characterMask;
        aCustomItemData.availableForCharacters = characterMask;

        // extract if is always on top
        aCustomItemData.alwaysOnTop = ExtractYesOrNoFromDictionary("alwaysOnTop", aCustomDict, false);

        // Unlike the templated branch there is no HasValue check here, so every untemplated entry
        // is expected to carry sortingOrderUI. When it is "none", sortingOrderInUi keeps the value
        // the new object starts with.
        string dataString = ExtractValue("sortingOrderUI", aCustomDict).ToString();
        if (dataString != "none")
        {
          aCustomItemData.sortingOrderInUi = System.Convert.ToInt32(dataString);
        }

        // extract bot chance to equip
        aCustomItemData.botEquipChanceMultiplier = ExtractFloatFromDictionary("botEquipChanceMultiplier", aCustomDict, 1.0f);

        // extract official kit tags
        aCustomItemData.officialKitTag = ExtractNullableString("OKTag", aCustomDict);
        aCustomItemData.unavailableIfOfficialKitEquipped = ExtractBoolFromDictionary("unavailableWithOK", aCustomDict, false);

        aCustomItemData.associationTagsString = ExtractNullableString("associationTags", aCustomDict);

        aCustomItemData.minClientVersion = ExtractIntFromDictionary("minClientVersion", aCustomDict, 0);
        aCustomItemData.maxClientVersion = ExtractIntFromDictionary("maxClientVersion", aCustomDict, 0);
        aCustomItemData.package = ExtractNullableString("bundlePackage", aCustomDict);
        string strFoundInBag = ExtractValue("foundInBags", aCustomDict).ToString();
        // Only the exact uppercase text "YES" counts as true. "yes" is false, and so is a boxed
        // bool true, since its string form is "True".
        aCustomItemData.foundInBags = strFoundInBag == "YES";

        string strDefaultItem = ExtractValue("default", aCustomDict).ToString();
        aCustomItemData.ownedByDefault = strDefaultItem == "YES";
      }

      // for the moment the minClientVersion will be ignored

      // add to the customization items dict if none with same id is there
      if (!customItemDict.ContainsKey(aCustomItemData.id))
      {
        // Dictionary order of insertion is the list order, and ContainsKey guards Add, so a
        // duplicate id never throws here. That differs from the type, group and bot dictionaries
        // below.
        customItemDict.Add(aCustomItemData.id,
          aCustomItemData);

        // check if custom item has custom package and add it to the bundle package list if it doesn't exist already
        if (!string.IsNullOrEmpty(aCustomItemData.package) && !aCustomItemData.package.Equals("none"))
        {
          // anyIsTheSame starts true and turns false when an equal name is already in
          // customizationAssetBundlePackNames, so Add runs only for new names. The list is not
          // cleared in this method, so names gathered across both calls and across repeated parses
          // accumulate.
          bool anyIsTheSame = true;
          for (int i = 0; i < customizationAssetBundlePackNames.Count; i++)
          {
            if (customizationAssetBundlePackNames[i].Equals(aCustomItemData.package))
            {
              anyIsTheSame = false;
              break;
            }
          }

          if (anyIsTheSame)
          {
            customizationAssetBundlePackNames.Add(aCustomItemData.package);
          }

        }
      }
    }
  }

  /// <summary>
  /// Parses each template with the same field rules as the untemplated branch of
  /// ParseCustomizationItemsFromList and stores it under its templateName. No id is read. The first
  /// template with a given name is kept and later ones are ignored. When a field rule changes, both
  /// places must be updated together.
  /// </summary>
  private void ParseCustomizationTemplates(List<object> currentList, ref Dictionary<string, CharacterCustomizationJsonData> itemTemplatesDict)
  {
    foreach (object o in currentList)
    {
      Dictionary<string, object> aCustomDict = o as Dictionary<string, object>;
      CharacterCustomizationJsonData aCustomItemData = new CharacterCustomizationJsonData();

      // parse required elements for the template (type, group, rarity, defaultItemId and chM)
      // extract item type
      aCustomItemData.typeId = ExtractIntFromDictionary("type", aCustomDict, 0);

      // extract item group
      aCustomItemData.groupId = ExtractIntFromDictionary("group", aCustomDict, 0);

      // extract item rarity
      aCustomItemData.rarity = (CustomizationItemRarity)System.Enum.Parse(
        typeof(CustomizationItemRarity),
        ExtractValue("rarity", aCustomDict) as string
        );

      // extract default item id
      aCustomItemData.defaultItemId = ExtractIntFromDictionary("defaultItemId", aCustomDict, 0);

      // extract character mask
      CharacterFilterFlag characterMask = CharacterFilterFlag.None;
      if (aCustomDict.ContainsKey("characterMask"))
      {
        string characterMaskString = ExtractValue("characterMask", aCustomDict) as string;
        // The mask rules match the item parser: a missing key gives None, "all" in any case gives
        // All, otherwise comma-separated flag names are trimmed, parsed and OR'd.
        if (characterMaskString.ToLower() == "all")
        {
          characterMask = CharacterFilterFlag.All;
        }
        else
        {
          string[] splitCharacterMask = characterMaskString.Split(',');
          for (int i = 0; i < splitCharacterMask.Length; i++)
          {
            string charFlagName = splitCharacterMask[i].Trim();
            CharacterFilterFlag aFlag = (CharacterFilterFlag)System.Enum.Parse(typeof(CharacterFilterFlag), charFlagName);
            characterMask |= aFlag;
          }
        }
      }
      aCustomItemData.characterMask = (int)characterMask;
      aCustomItemData.availableForCharacters = characterMask;

      // extract if is always on top
      aCustomItemData.alwaysOnTop = ExtractYesOrNoFromDictionary("alwaysOnTop", aCustomDict, false);

      string dataString = ExtractValue("sortingOrderUI", aCustomDict).ToString();
      if (dataString != "none")
      {
        // The same "none" rule applies here, and this key is read without a presence check, so
        // each template needs it.
        aCustomItemData.sortingOrderInUi = System.Convert.ToInt32(dataString);
      }

      // extract bot chance to equip
      aCustomItemData.botEquipChanceMultiplier = ExtractFloatFromDictionary("botEquipChanceMultiplier", aCustomDict, 1.0f);

      // extract official kit tags
      aCustomItemData.officialKitTag = ExtractNullableString("OKTag", aCustomDict);
      aCustomItemData.unavailableIfOfficialKitEquipped = ExtractBoolFromDictionary("unavailableWithOK", aCustomDict, false);

      aCustomItemData.associationTagsString = ExtractNullableString("associationTags", aCustomDict);

      aCustomItemData.minClientVersion = ExtractIntFromDictionary("minClientVersion", aCustomDict, 0);
      aCustomItemData.maxClientVersion = ExtractIntFromDictionary("maxClientVersion", aCustomDict, 0);
      aCustomItemData.package = ExtractNullableString("bundlePackage", aCustomDict);

      string strFoundInBag = ExtractValue("foundInBags", aCustomDict).ToString();
      // As with items, only the exact text "YES" makes foundInBags and ownedByDefault true.
      aCustomItemData.foundInBags = strFoundInBag == "YES";

      string strDefaultItem = ExtractValue("default", aCustomDict).ToString();
      aCustomItemData.ownedByDefault = strDefaultItem == "YES";

      // get the template id and add the data if it's not already added
      string templateName = ExtractValue("templateName", aCustomDict).ToString();
      if (!itemTemplatesDict.ContainsKey(templateName))
      {
        itemTemplatesDict.Add(templateName, aCustomItemData);
      }
    }
  }

  /// <summary>
  /// The parse order matters. Templates go first because items look up templateName in
  /// itemTemplatesDict. The main customizationList comes next and must be present. Badges follow
  /// and go into the same dictionary, so an id already used by a main-list item keeps the main-list
  /// version. Types, groups and bot settings are each rebuilt from scratch and stay empty when
  /// their key is missing.
  /// </summary>
  private void ParseCustomizationList()
  {
    List<object> currentCustomizationList;

    // The templates live only for this call: they are used to fill items and then discarded, so
    // nothing outside this method can look a template up later.
    Dictionary<string, CharacterCustomizationJsonData> itemTemplatesDict = new Dictionary<string, CharacterCustomizationJsonData>();

    // parse customization templates, if there are any
    if (latestConfiguration.ContainsKey("customizationItemTemplates"))
    {
      currentCustomizationList = latestConfiguration["customizationItemTemplates"] as List<object>;
      ParseCustomizationTemplates(currentCustomizationList, ref itemTemplatesDict);
    }

    // get customization item list
    customItemDict = new Dictionary<int, CharacterCustomizationJsonData>();
    currentCustomizationList = latestConfiguration["customizationList"] as List<object>;
    ParseCustomizationItemsFromList(currentCustomizationList, ref customItemDict, ref itemTemplatesDict);

    // add the badges too
    if (latestConfiguration.ContainsKey("customizationBadgesList"))
    {
      currentCustomizationList = latestConfiguration["customizationBadgesList"] as List<object>;
      ParseCustomizationItemsFromList(currentCustomizationList, ref customItemDict, ref itemTemplatesDict);
    }


    // extract customization types
    customItemTypeDict = new Dictionary<int, CustomizationItemTypeJsonData>();
    if (latestConfiguration.ContainsKey("customizationItemType"))
    {
      currentCustomizationList = latestConfiguration["customizationItemType"] as List<object>;
      // Each type is added with Dictionary.Add, so two entries with the same id throw
      // ArgumentException instead of being skipped.
      foreach (object o in currentCustomizationList)
      {
        Dictionary<string, object> aCustomTypeDict = o as Dictionary<string, object>;
        CustomizationItemTypeJsonData aCustomItemData = new CustomizationItemTypeJsonData();
        aCustomItemData.id = System.Convert.ToInt32(ExtractValue("id", aCustomTypeDict));
        aCustomItemData.typeTag = ExtractValue("typeTag", aCustomTypeDict) as string;
        aCustomItemData.comboCriteria = (CustomizationItemTypeComboCriteria)
          System.Enum.Parse(typeof(CustomizationItemTypeComboCriteria), ExtractValue("comboCriteria", aCustomTypeDict) as string);
        aCustomItemData.neededItemsIds = extractIntArrayFromDictionary("neededItemsIds", aCustomTypeDict);
        aCustomItemData.excludedItemsIds = extractIntArrayFromDictionary("excludedItemsIds", aCustomTypeDict);
        aCustomItemData.excludedTypesIds = extractIntArrayFromDictionary("excludedTypesIds", aCustomTypeDict);
        // The lookup key is "fallBack", and -1 is the value when the entry gives none.
        // botEquipChance is kept as text via ToString, while botFullRandomChance defaults to 0.40.
        aCustomItemData.unequipFallback = ExtractIntFromDictionary("fallBack", aCustomTypeDict, -1);
        aCustomItemData.botEquipChance = ExtractValue("botEquipChance", aCustomTypeDict).ToString();
		aCustomItemData.chanceTempChanges = ExtractValue("chanceTempChanges", aCustomTypeDict) as string;
		aCustomItemData.botFullRandomChance = ExtractFloatFromDictionary("botFullRandomChance", aCustomTypeDict, 0.40f);
        customItemTypeDict.Add(aCustomItemData.id, aCustomItemData);
      }
    }

    // extract customization group
    cusomItemGroupDict = new Dictionary<int, CustomizationItemGroupJsonData>();
    if (latestConfiguration.ContainsKey("customizationItemGroup"))
    {
      currentCustomizationList = latestConfiguration["customizationItemGroup"] as List<object>;
      foreach (object o in currentCustomizationList)
      {
        Dictionary<string, object> aCustomGroupDict = o as Dictionary<string, object>;
        CustomizationItemGroupJsonData aCustomItemData = new CustomizationItemGroupJsonData();
        aCustomItemData.id = System.Convert.ToInt32(ExtractValue("id", aCustomGroupDict));
        aCustomItemData.groupTag = ExtractValue("groupTag", aCustomGroupDict) as string;
        aCustomItemData.categoryTag = ExtractValue("categoryTag", aCustomGroupDict) as string;
        int tempId;
        // int.TryParse works on the string form of the value. Numeric values such as 12 or "12"
        // give 12, while text such as "none" leaves the group with a null defaultItemId.
        if (int.TryParse(ExtractValue("defaultItemId", aCustomGroupDict).ToString(), out tempId))
        {
          aCustomItemData.defaultItemId = tempId;
        }
        else
        {
          aCustomItemData.defaultItemId = null;
        }
        // Duplicate group ids throw here, just as duplicate type ids do.
        cusomItemGroupDict.Add(aCustomItemData.id, aCustomItemData);
      }
    }

    // extract bot equip config
    botConfigurationData = new Dictionary<int, CustomizationBotConfiguration>();
    if (latestConfiguration.ContainsKey("customizationBotConfig"))
    {
      currentCustomizationList = latestConfiguration["customizationBotConfig"] as List<object>;
      foreach (object o in currentCustomizationList)
      {
        Dictionary<string, object> aCustomBotConfigDict = o as Dictionary<string, object>;
        CustomizationBotConfiguration aCustomItemData = new CustomizationBotConfiguration();

        aCustomItemData.id = System.Convert.ToInt32(ExtractValue("id", aCustomBotConfigDict));

        // The level bounds default to 0 when absent. They are stored as given and are not checked
        // against each other here.
        aCustomItemData.fromLevel = ExtractIntFromDictionary("fromLevel", aCustomBotConfigDict, 0);
        aCustomItemData.toLevel = ExtractIntFromDictionary("toLevel", aCustomBotConfigDict, 0);

        // extract character mask
        CharacterFilterFlag characterMask = CharacterFilterFlag.None;
        if (aCustomBotConfigDict.ContainsKey("characterMask"))
        {
          string characterMaskString = ExtractValue("characterMask", aCustomBotConfigDict) as string;
          if (characterMaskString.ToLower() == "all")
          {
            characterMask = CharacterFilterFlag.All;
          }
          else
          {
            string[] splitCharacterMask = characterMaskString.Split(',');
            for (int i = 0; i < splitCharacterMask.Length; i++)
            {
              string charFlagName = splitCharacterMask[i].Trim();
              CharacterFilterFlag aFlag = (CharacterFilterFlag)System.Enum.Parse(typeof(CharacterFilterFlag), charFlagName);
              characterMask |= aFlag;
            }
          }
        }
        aCustomItemData.characterMask = characterMask;

        aCustomItemData.premiumPercentage = ExtractIntFromDictionary("premiumPercentage", aCustomBotConfigDict, 0);
        aCustomItemData.vipPercentage = ExtractIntFromDictionary("vipPercentage", aCustomBotConfigDict, 0);
        // The flag is true for any positive number, so 1 gives true, while 0 or a missing key
        // (default 0) gives false.
        aCustomItemData.useOnlyDefaults = (ExtractIntFromDictionary("useOnlyDefaults",
                                                                    aCustomBotConfigDict,
                                                                    0) > 0);
        aCustomItemData.officialKitChance = ExtractFloatFromDictionary("officialKitChance",
                                                                       aCustomBotConfigDict,
                                                                       0f);
        // The lookup key is randomNuberChance, exactly as written, so the configuration must use
        // that spelling.
        aCustomItemData.randomNumberChance = ExtractFloatFromDictionary("randomNuberChance",
                                                                        aCustomBotConfigDict,
                                                                        0f);
        // The default here is -1, not 0, which keeps an unset override apart from an explicit 0.
        aCustomItemData.overrideFullRandomChance = ExtractFloatFromDictionary("overrideFullRandomChance",
                                                                   aCustomBotConfigDict,
                                                                   -1f);

		//setup forced items list
        aCustomItemData.forcedItemsConfigurations = new List<List<int>>();
        // The text holds groups separated by '/' and ids separated by ','. Every group becomes its
        // own inner list, even when none of its tokens parse. For example, "1,2/3" gives
        // [[1,2],[3]], and "5,,x" gives [[5]]. An empty string gives one empty list, while a null
        // value leaves the outer list empty.
        object forcedItemsValue = ExtractValue("forcedItems", aCustomBotConfigDict);
        string forcedItemsString = forcedItemsValue != null ? forcedItemsValue.ToString() : null;
        if (forcedItemsString != null)
        {
          string[] splitBySlash = forcedItemsString.Split('/');
          for (int i = 0; i < splitBySlash.Length; i++)
          {
            // A new inner list is added before its tokens are read, so Count - 1 below always
            // points at the group being filled.
            aCustomItemData.forcedItemsConfigurations.Add(new List<int>());
            string[] splitByComma = splitBySlash[i].Split(',');
            for (int j = 0; j < splitByComma.Length; j++)
            {
              int currentItemId;
              if (int.TryParse(splitByComma[j].Trim(), out currentItemId))
              {
                aCustomItemData.forcedItemsConfigurations[aCustomItemData.forcedItemsConfigurations.Count - 1].Add(currentItemId);
              }
            }
          }
        }


		// setup excluded items list
        aCustomItemData.excludedItemsConfigurations = new List<List<int>>();
        // Excluded items use the same '/' then ',' format and the same skipping of unparseable
        // tokens as forced items.
        object excludedItemsValue = ExtractValue("excludedItems", aCustomBotConfigDict);
        string excludedItemsString = excludedItemsValue != null ? excludedItemsValue.ToString() : null;
        if (excludedItemsString != null)
        {
          string[] splitBySlash = excludedItemsString.Split('/');
          for (int i = 0; i < splitBySlash.Length; i++)
          {
            aCustomItemData.excludedItemsConfigurations.Add(new List<int>());
            string[] splitByComma = splitBySlash[i].Split(',');
            for (int j = 0; j < splitByComma.Length; j++)
            {
              int currentItemId;
              if (int.TryParse(splitByComma[j].Trim(), out currentItemId))
              {
                aCustomItemData.excludedItemsConfigurations[aCustomItemData.excludedItemsConfigurations.Count - 1].Add(currentItemId);
              }
            }
          }
        }

		// setup excluded typetags list
		aCustomItemData.excludedTypeTags = new List<string>();
	
		// The value is read with an as string cast, and Split is then called on it, so
		// excludedTypeTags must be present as text in every bot entry. "a, b" gives ["a","b"], and
		// an empty string gives one empty tag.
		string excludedTypeTagsString = ExtractValue("excludedTypeTags", aCustomBotConfigDict) as string;
		string[] typeTagsNames = excludedTypeTagsString.Split(',');
		for(int i = 0; i < typeTagsNames.Length; i++)
		{
			aCustomItemData.excludedTypeTags.Add( typeTagsNames[i].Trim() );
		}


        // Bot configurations are keyed by id with Add, so a repeated id throws ArgumentException.
        botConfigurationData.Add(aCustomItemData.id, aCustomItemData);
      }
    }
  }


  /// <summary>
  /// initializes CharacterCustomizationManager with all parsed data for cutomization
  /// </summary>
  public void InitializeCharacterCustomizationManager()
  {
    // The call to Initialize happens only when Get() tests true. It passes the current field
    // references, so it sees the dictionaries from the most recent ParseCustomizationList.
    if (Manager<CharacterCustomizationManager>.Get())
    {
      Manager<CharacterCustomizationManager>.Get().Initialize(customItemDict,
                                                              customItemTypeDict,
                                                              cusomItemGroupDict,
                                                              botConfigurationData);
    }
  }

  /// <summary>
  /// Reads every kit and the per-country kit ordering. Both officialKits and officialKitsOrdering
  /// are indexed without a presence check. Distinct non-empty package names other than "none" are
  /// gathered into one request list. Exactly one of LoadRequest or SetNoNewRequests is called, and
  /// only then does OfficialKitsManager receive the kits and ordering.
  /// </summary>
  private void ParseOfficialKits()
  {
    List<object> officialKitsJSONList = latestConfiguration["officialKits"] as List<object>;

    List<OfficialKitsManager.OfficialKitDescription> officialKitsList = new List<OfficialKitsManager.OfficialKitDescription>();
    List<string> requestAssetBundles = new List<string>();


    foreach (object o in officialKitsJSONList)
    {
      Dictionary<string, object> kitDict = o as Dictionary<string, object>;
      OfficialKitsManager.OfficialKitDescription kit = new OfficialKitsManager.OfficialKitDescription();

      kit.id = System.Convert.ToInt32(ExtractValue("id", kitDict));
      kit.name = ExtractNullableString("officialKitName", kitDict);
      kit.packageName = ExtractNullableString("package", kitDict);
      kit.purchaseId = ExtractNullableString("purchaseId", kitDict);
      kit.localizedTextsIds = extractStringArrayFromDictionary("localizedTextsIds", kitDict);
      kit.itemIds = extractIntArrayFromDictionary("itemIds", kitDict);
      kit.canBeNew = ExtractBoolFromDictionary("canBeNew", kitDict, false);
      // Kit version bounds default to -1, whereas customization items default to 0.
      kit.minClientVersion = ExtractIntFromDictionary("minClientVersion", kitDict, -1);
      kit.maxClientVersion = ExtractIntFromDictionary("maxClientVersion", kitDict, -1);

      if (!string.IsNullOrEmpty(kit.packageName) && !kit.packageName.Equals("none"))
      {
        // anyIsTheSame turns false when the package is already in the request list, so each bundle
        // name is requested once, even when several kits share it.
        bool anyIsTheSame = true;
        for (int i = 0; i < requestAssetBundles.Count; i++)
        {
          if (requestAssetBundles[i].Equals(kit.packageName))
          {
            anyIsTheSame = false;
            break;
          }
        }

        if (anyIsTheSame)
        {
          requestAssetBundles.Add(kit.packageName);
        }
      }

      // Every kit is appended, including repeated ids, because this list has no duplicate check.
      officialKitsList.Add(kit);
    }

    // parse the countries ordering
    List<OfficialKitsManager.OfficialKitOrder> officialKitOrderingList = new List<OfficialKitsManager.OfficialKitOrder>();
    officialKitsJSONList = latestConfiguration["officialKitsOrdering"] as List<object>;
    foreach (object o in officialKitsJSONList)
    {
      Dictionary<string, object> kitOrderDict = o as Dictionary<string, object>;
      OfficialKitsManager.OfficialKitOrder kitOrder = new OfficialKitsManager.OfficialKitOrder();

      kitOrder.countryCode = ExtractNullableString("countryCode", kitOrderDict);
      // The ordering entry's key is officialKitNames. That differs from the kit's own
      // officialKitName key.
      kitOrder.officialKitsNames = extractStringArrayFromDictionary("officialKitNames", kitOrderDict);

      officialKitOrderingList.Add(kitOrder);
    }

    // The branch runs after the whole list is scanned, so the download manager gets a single call
    // per parse.
    if (requestAssetBundles.Count > 0)
    {
      OfficialKitsDownloadsManager.Get().LoadRequest(requestAssetBundles);
    }
    else
    {
      OfficialKitsDownloadsManager.Get().SetNoNewRequests();
    }

    Manager<OfficialKitsManager>.Get().Setup(officialKitsList, officialKitOrderingList);
  }

  /// <summary>
  /// Rebuilds skillList from skillsList and skips skills that need a newer client. A
  /// minClientVersion of 0 or a missing one never skips. With a minClientVersion of 120 and a
  /// client version of 115, the skill is left out. Each kept skill takes the product info found
  /// under its own id.
  /// </summary>
  private void ParseSkills()
  {
    int clientVersion = GetClientVersionId(ServerConnection.CLIENT_VERSION);
    List<object> skillsJSONList = null;
    skillList = new List<Soccer.Skill>();
    skillsJSONList = latestConfiguration["skillsList"] as List<object>;
    foreach (object o in skillsJSONList)
    {
      Dictionary<string, object> aSkillDict = o as Dictionary<string, object>;

      int minClientVersion = ExtractIntFromDictionary("minClientVersion", aSkillDict, 0);
      if (minClientVersion > 0 && clientVersion < minClientVersion)
      {
        continue;
      }

      int currentSkillID = ExtractIntFromDictionary("id", aSkillDict, 0);
      int quantityId = ExtractIntFromDictionary("quantityId", aSkillDict, 0);
      // The type text must be an exact Soccer.SkillTypes name, or Enum.Parse throws.
      var type = (Soccer.SkillTypes)System.Enum.Parse(typeof(Soccer.SkillTypes), ExtractValue("type", aSkillDict) as string);
      string maxValue = ExtractValue("maxValuePerLevel", aSkillDict) as string;
      string icon = ExtractValue("icon", aSkillDict) as string;
      string title = ExtractValue("title", aSkillDict) as string;
      string desc = ExtractValue("desc", aSkillDict) as string;
      var col = (Color)ExtractColorFromString("skillColor", aSkillDict);

      OtherProductData productData = GetOtherProductInfoByProductId(currentSkillID);

      var skill = new Soccer.Skill(new Soccer.SkillData(currentSkillID, type, maxValue, icon, title, desc, col, productData) { QuantityId = quantityId }, 0, 1);
      skillList.Add(skill);
    }
  }

  /// <summary>
  /// Returns the list instance built by ParseSkills itself, not a copy, so changes made by a caller
  /// show up here, and a later parse replaces it.
  /// </summary>
  public List<Soccer.Skill> getSkillList()
  {
    return skillList;
  }

  /// <summary>
  /// Rebuilds the plain bag dictionary from the required bagsList and the timed bag dictionary from
  /// the optional timedBagsList. Both are keyed by id with Add, so duplicate ids throw.
  /// </summary>
  private void ParseBagsList()
  {
    bagsDictionary = new Dictionary<int, BagData>();
    List<object> currentBagsList;

    currentBagsList = latestConfiguration["bagsList"] as List<object>;
    foreach (object o in currentBagsList)
    {
      Dictionary<string, object> aBagData = o as Dictionary<string, object>;
      BagData aBagObject = new BagData();

      aBagObject.id = System.Convert.ToInt32(ExtractValue("id", aBagData));
      aBagObject.tag = ExtractValue("tag", aBagData) as string;

      // Plain bags take their category from itemsType, whereas timed bags below take it from
      // category.
      aBagObject.category = (BagData.BagCategory)System.Enum.Parse(typeof(BagData.BagCategory), ExtractValue("itemsType", aBagData) as string);
      aBagObject.ItemNumber = ExtractIntFromDictionary("itemsNumber", aBagData, 0);
      aBagObject.vipCards = ExtractIntFromDictionary("vipCards", aBagData, 0);
      aBagObject.premiumCards = ExtractIntFromDictionary("premiumCards", aBagData, 0);

      bagsDictionary.Add(aBagObject.id, aBagObject);
    }

    timedBagsDictionary = new Dictionary<int, TimedBagData>();
    if (latestConfiguration.ContainsKey("timedBagsList"))
    {
      // parse timed bags
      currentBagsList = latestConfiguration["timedBagsList"] as List<object>;
      foreach (object o in currentBagsList)
      {
        Dictionary<string, object> aBagData = o as Dictionary<string, object>;
        TimedBagData aBagObject = new TimedBagData();

        aBagObject.id = System.Convert.ToInt32(ExtractValue("id", aBagData));

        aBagObject.ItemNumber = ExtractIntFromDictionary("itemsNumber", aBagData, 0);

        aBagObject.setCategory((BagData.BagCategory)System.Enum.Parse(typeof(BagData.BagCategory), ExtractValue("category", aBagData) as string));
        aBagObject.TimeMax = ParseABTest("time", aBagData, 0);
        aBagObject.OpenPriceType = ExtractValue("priceType", aBagData) as string;
        aBagObject.OpenPricePerTime = ExtractIntFromDictionary("pricePerTime", aBagData, 0);
        aBagObject.TimePerPrice = ExtractIntFromDictionary("timePerPrice", aBagData, 0);
        aBagObject.TierId = ExtractIntFromDictionary("tierId", aBagData, 0);
        // The three prize descriptions are read differently. coinsPrizeDesc takes any value's
        // string form. cardsPrizeDesc becomes null unless the value is text. cashPrizeDesc is read
        // as an int and turned back into text, giving "0" when absent.
        aBagObject.coinsPrizeDesc = ExtractValue("coinsPrizeDesc", aBagData).ToString();
        aBagObject.cardsPrizeDesc = ExtractValue("cardsPrizeDesc", aBagData) as string;
        aBagObject.cashPrizeDesc = ExtractIntFromDictionary("cashPrizeDesc", aBagData, 0).ToString();

        string strCanGetPremium = ExtractValue("canGetPremium", aBagData) as string;
        // Only the exact text "YES" counts as true. A non-string value becomes null through the as
        // cast and so gives false.
        aBagObject.canGetPremium = strCanGetPremium == "YES";

        string strCanGetVip = ExtractValue("canGetVip", aBagData) as string;
        aBagObject.canGetVip = strCanGetVip == "YES";

        timedBagsDictionary.Add(aBagObject.id, aBagObject);
      }
    }
  }

  /// <summary>
  /// Each element of the credits list replaces creditsDictionary, so only the last entry survives.
  /// An element that is not a Dictionary&lt;string, object&gt; leaves it null. An absent key or an
  /// empty list leaves the new empty dictionary.
  /// </summary>
  private void ParseCredits()
  {
    creditsDictionary = new Dictionary<string, object>();
    if (latestConfiguration.ContainsKey("credits"))
    {
      List<object> currentCreditsList;
      currentCreditsList = latestConfiguration["credits"] as List<object>;
      foreach (object o in currentCreditsList)
      {
        creditsDictionary = o as Dictionary<string, object>;
      }
    }
  }


  /// <summary>
  /// Builds one VideoAdsData per entry, keyed by its parsed Type. Two entries with the same type
  /// make Add throw. The enabled flag defaults to false and the daily maximum, read from the key
  /// daylyMax, to 20. Prize, chance, minDay and timeFromLast are required, and each is read with
  /// Convert.ToInt32.
  /// </summary>
  private void ParseVideoAds()
  {
    videoAdsDatas = new Dictionary<VideoAdsData.VideoAdsType, VideoAdsData>();
    if (latestConfiguration.ContainsKey("videoAds"))
    {
      List<object> currentVideoAdsList;
      currentVideoAdsList = latestConfiguration["videoAds"] as List<object>;

      foreach (object o in currentVideoAdsList)
      {
        Dictionary<string, object> aVideoAdsDataDict = o as Dictionary<string, object>;

        int id = System.Convert.ToInt32(ExtractValue("id", aVideoAdsDataDict));

        VideoAdsData aVideoAdsData = new VideoAdsData(id);
        aVideoAdsData.Type = (VideoAdsData.VideoAdsType)System.Enum.Parse(typeof(VideoAdsData.VideoAdsType), ExtractValue("type", aVideoAdsDataDict) as string);
        aVideoAdsData.IsEnabled = ParseABTest("enabled", aVideoAdsDataDict, false);
        aVideoAdsData.Prize = System.Convert.ToInt32(ExtractValue("prize", aVideoAdsDataDict));
        aVideoAdsData.Chance = System.Convert.ToInt32(ExtractValue("chance", aVideoAdsDataDict));
        aVideoAdsData.DailyMax = ParseABTest("daylyMax", aVideoAdsDataDict, 20);
        aVideoAdsData.MinDay = System.Convert.ToInt32(ExtractValue("minDay", aVideoAdsDataDict));
        aVideoAdsData.TimeFromLast = System.Convert.ToInt32(ExtractValue("timeFromLast", aVideoAdsDataDict));

        videoAdsDatas.Add(aVideoAdsData.Type, aVideoAdsData);
      }
    }
  }

  /// <summary>
  /// Configured languages are keyed by their id text, and each maps to a countryCode, languageName
  /// and languageIcon. A duplicate id throws. Without a languageList key, a fixed set of eight
  /// languages is used instead, each keyed by its two-letter code, which also serves as its
  /// countryCode.
  /// </summary>
  private void ParseLanguages()
  {
    languageDictionary = new Dictionary<string, Dictionary<string, string>>();
    string languageListId = "languageList";
    if (latestConfiguration.ContainsKey(languageListId))
    {
      List<object> currentLanguagesList;
      currentLanguagesList = latestConfiguration[languageListId] as List<object>;
      foreach (object o in currentLanguagesList)
      {
        Dictionary<string, object> aLangDict = o as Dictionary<string, object>;

        Dictionary<string, string> thisLangDictionary = new Dictionary<string, string>();

        thisLangDictionary.Add("countryCode", ExtractValue("countryCode", aLangDict) as string);
        thisLangDictionary.Add("languageName", ExtractValue("languageName", aLangDict) as string);
        thisLangDictionary.Add("languageIcon", ExtractValue("languageIcon", aLangDict) as string);


        languageDictionary.Add(ExtractValue("id", aLangDict) as string, thisLangDictionary);
      }
    }
    else
    {
      string language;
      Dictionary<string, string> thisLangDictionary;

      // Engish
      language = "en";
      // Each fallback language gets its own new inner dictionary, because reusing one instance
      // would make all keys share the last language's values.
      thisLangDictionary = new Dictionary<string, string>();
      thisLangDictionary.Add("countryCode", language);
      thisLangDictionary.Add("languageName", "English");
      thisLangDictionary.Add("languageIcon", "UK");
      languageDictionary.Add(language, thisLangDictionary);

      // German
      language = "de";
      thisLangDictionary = new Dictionary<string, string>();
      thisLangDictionary.Add("countryCode", language);
      thisLangDictionary.Add("languageName", "Deutsch");
      thisLangDictionary.Add("languageIcon", "DE");
      languageDictionary.Add(language, thisLangDictionary);

      // Spanish
      language = "es";
      thisLangDictionary = new Dictionary<string, string>();
      thisLangDictionary.Add("countryCode", language);
      thisLangDictionary.Add("languageName", "Español");
      thisLangDictionary.Add("languageIcon", "ES");
      languageDictionary.Add(language, thisLangDictionary);

      // French
      language = "fr";
      thisLangDictionary = new Dictionary<string, string>();
      thisLangDictionary.Add("countryCode", language);
      thisLangDictionary.Add("languageName", "Français");
      thisLangDictionary.Add("languageIcon", "FR");
      languageDictionary.Add(language, thisLangDictionary);

      // Italian
      language = "it";
      thisLangDictionary = new Dictionary<string, string>();
      thisLangDictionary.Add("countryCode", language);
      thisLangDictionary.Add("languageName", "Italiano");
      thisLangDictionary.Add("languageIcon", "IT");
      languageDictionary.Add(language, thisLangDictionary);

      // Portuguese
      language = "pt";
      thisLangDictionary = new Dictionary<string, string>();
      thisLangDictionary.Add("countryCode", language);
      thisLangDictionary.Add("languageName", "Português");
      thisLangDictionary.Add("languageIcon", "PT");
      languageDictionary.Add(language, thisLangDictionary);

      // Russian
      language = "ru";
      thisLangDictionary = new Dictionary<string, string>();
      thisLangDictionary.Add("countryCode", language);
      thisLangDictionary.Add("languageName", "Русский");
      thisLangDictionary.Add("languageIcon", "RU");
      languageDictionary.Add(language, thisLangDictionary);

      // Turkish
      language = "tr";
      thisLangDictionary = new Dictionary<string, string>();
      thisLangDictionary.Add("countryCode", language);
      thisLangDictionary.Add("languageName", "Türkçe");
      thisLangDictionary.Add("languageIcon", "TR");
      languageDictionary.Add(language, thisLangDictionary);
    }

  }

  /// <summary>
  /// Builds a new Achievement for every entry whose enabled value, lowercased, equals "yes". The
  /// default is "No", so entries without it are skipped. minVersion and maxVersion are stored on
  /// the achievement rather than filtered here, unlike ParseSkills. ResetAllAchievements is called
  /// only when AchievementsManager is already initialized.
  /// </summary>
  private void ParseAchievementsList()
  {
    parsedAchiList = new List<Achievement>();
    List<object> currentAchiList;

    currentAchiList = latestConfiguration["achievementsList"] as List<object>;

    foreach (object o in currentAchiList)
    {
      Dictionary<string, object> oneAchiData = o as Dictionary<string, object>;

      // check if achievement is enabled first, otherwise skip it
      if (!ParseABTest("enabled", oneAchiData, "No").ToLower().Equals("yes"))
      {
        continue;
      }
      // data from the dictionary
      // - id
      int achivemendId = System.Convert.ToInt32(ExtractValue("id", oneAchiData));

      // - android ids
      string[] androidAchiIdsByLevel = ParseStringArray(ExtractValue("idAndroid", oneAchiData).ToString());

      // hidden from UI
      bool hidden = ExtractIntFromDictionary("hidden", oneAchiData, 0) > 0;

      // - type
      System.Type actionType = System.Type.GetType(ExtractValue("actionType", oneAchiData) as string);

      // - action format
      string actionFormat = ExtractValue("actionData", oneAchiData) as string;

      // - show progress bar instead of stars
      bool useProgressBar = (ExtractIntFromDictionary("progressBar", oneAchiData, 0) > 0);

      // - template for title / description
      string titleTemplate = ExtractValue("titleTag", oneAchiData) as string;
      string descriptionTemplate = ExtractValue("descriptionTag", oneAchiData) as string;

      // - level ids
      int[] levelIds = ParseIntArray(ExtractValue("levelIds", oneAchiData).ToString());

      // - level objective
      int[] levelObjectives = ParseIntArray(ExtractValue("levelObjectives", oneAchiData).ToString());

      // - prizes 
      int[] pti = ParseIntArray(ExtractValue("prizes", oneAchiData).ToString());
      string[] ptt = ParseStringArray(ExtractValue("prizeTypes", oneAchiData).ToString());
      // The prize table takes its length from prizes, and each prize uses the type at the same
      // index, or the last type when prizeTypes is shorter. With prizes [100,200,300] and types
      // ["cash","coins"], the flags are true, false, false. prizeTypes must hold at least one
      // entry whenever prizes does, or the index becomes -1.
      Achievement.AchiReward[] prizeTable = new Achievement.AchiReward[pti.Length];
      for (int i = 0; i < pti.Length; i++)
        prizeTable[i] = new Achievement.AchiReward(pti[i], ptt[System.Math.Min(i, ptt.Length - 1)].Trim().ToLower().Equals("cash"));

      // - sorting order for UI
      int sortingOrder = 0;
      string dataString = ExtractValue("sortingOrderUI", oneAchiData).ToString();
      if (dataString != "none")
      {
        // As in the customization parsers, "none" leaves the order at 0 and anything else must be
        // numeric text.
        sortingOrder = System.Convert.ToInt32(dataString);
      }
      // - version
      int minVersion = ExtractIntFromDictionary("minVersion", oneAchiData, 0);
      int maxVersion = ExtractIntFromDictionary("maxVersion", oneAchiData, 0);
      // now that we have the data, create an instance of the Achievement object
      string[] androidIds = ParseAndroidAchievementsIds(androidAchiIdsByLevel, levelIds.Length);
      Achievement newAchi = new Achievement(achivemendId,
                                            androidIds,
                                            hidden,
                                            actionType,
                                            actionFormat,
                                            useProgressBar,
                                            titleTemplate,
                                            descriptionTemplate,
                                            levelIds,
                                            levelObjectives,
                                            prizeTable,
                                            sortingOrder,
                                            minVersion,
                                            maxVersion);
      // add it to the list
      parsedAchiList.Add(newAchi);
    }

    // make sure all achivements are refreshed..
    if (AchievementsManager.Instance.IsInitialized())
    {
      AchievementsManager.Instance.ResetAllAchievements();
    }
  }

  /// <summary>
  /// Maps entries to slots by level. An entry written as "level:id" goes to that level, and an
  /// entry with no colon goes to level 0. With entries ["abc","2:def"] and 3 levels, the result is
  /// ["abc", null, "def"]. Empty entries, levels outside the array and texts with more than one
  /// colon are dropped, and a later entry for the same level overwrites an earlier one.
  /// </summary>
  private static string[] ParseAndroidAchievementsIds(string[] androidIdsByLevel,
                                                        int numberOfLevels)
  {
    // initialize the string array
    string[] result = new string[numberOfLevels];

    // parse the ids
    for (int i = 0; i < androidIdsByLevel.Length; i++)
    {
      // ignore null or empty values
      if (!string.IsNullOrEmpty(androidIdsByLevel[i]))
      {
        // split at ':'
        string[] splited = androidIdsByLevel[i].Split(':');
        int id = -1;
        string androidId = string.Empty;
        // if there is no ':' => level 0
        if (splited.Length == 1)
        {
          id = 0;
          androidId = splited[0];
        }
        else
        {
          if (splited.Length == 2 && int.TryParse(splited[0], out id))
          {
            androidId = splited[1];
          }
        }

        // This range check also filters out the -1 left by the more-than-one-colon case, so only
        // valid slots are written.
        if (id >= 0 && id < result.Length)
        {
          result[id] = androidId;
        }
      }
    }
    return result;
  }

  /// <summary>
  /// Collects each entry's androidVersion as an int, in list order with duplicates kept. The list
  /// is rebuilt on every call and stays empty when versionMatrixList is absent.
  /// </summary>
  private void ParseVersionMatrix()
  {
    versionMatrixList = new List<int>();
    if (latestConfiguration.ContainsKey("versionMatrixList"))
    {
      List<object> currentVersionMatrixList;

      currentVersionMatrixList = latestConfiguration["versionMatrixList"] as List<object>;

      foreach (object o in currentVersionMatrixList)
      {
        Dictionary<string, object> aVersionMatrixData = o as Dictionary<string, object>;

        int id = 0;

        id = System.Convert.ToInt32(ExtractValue("androidVersion", aVersionMatrixData));

        versionMatrixList.Add(id);
      }
    }
  }
  #endregion
}
