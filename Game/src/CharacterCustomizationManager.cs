/*
 * Builds and serves the catalogue of customization items, item types and item groups from
 * JSON-derived dictionaries, links each item to whichever model assets are loaded, and generates
 * random equipment sets and name strings for bots and players. Initialize turns the raw data into
 * lookup dictionaries, cross-links items, types and groups, then re-initializes every subscribed
 * CharacterCustomizationHandler. Model assets arrive through the Add methods into pending lists
 * and are attached to items by InitLoadedItems, which runs from Initialize and whenever the
 * downloads manager reports a package loaded in RAM; unloading a package detaches them again.
 * Subscribed handlers are told about new items, unloaded packages and attachable meshes. Most
 * query methods read dictionaries that exist only after Initialize has run.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Registers itself with CustomizationDownloadsManager as a listener in Initialize; of the listener
/// callbacks, only the RAM load and RAM unload ones do any work.
/// </summary>
public class CharacterCustomizationManager : Manager<CharacterCustomizationManager>, AssetBundleDownloadsManager.IListener {
		
	/// <summary>
	/// Serialized models; downloaded models are appended here by InitLoadedItems, so a later
	/// Initialize rebuilds allModelsByTag with them included.
	/// </summary>
	public List<CharacterCustomizationModelSO> AllCharacterCustomizationModels = new List<CharacterCustomizationModelSO>();
	/// <summary>
	/// Models queued by AddCharacterCustomizationModel; the next InitLoadedItems moves them into
	/// the All list and the tag dictionary, then clears this list.
	/// </summary>
	private List<CharacterCustomizationModelSO> NewCharacterCustomizationModels = new List<CharacterCustomizationModelSO>();

	public List<CharacterCustomizationModelExtra1SO> AllCharacterCustomizationExtra1 = new List<CharacterCustomizationModelExtra1SO>();
	private List<CharacterCustomizationModelExtra1SO> NewCharacterCustomizationExtra1 = new List<CharacterCustomizationModelExtra1SO>();

	public List<BallCustomizationModelSO> AllBallCustomizationModels = new List<BallCustomizationModelSO>();
	/// <summary>
	/// Queued balls; unlike models and extra1, they are only added to allBallsByTag and are never
	/// appended to AllBallCustomizationModels.
	/// </summary>
	private List<BallCustomizationModelSO> NewBallCustomizationModels = new List<BallCustomizationModelSO>();

	/// <summary>
	/// Handlers that receive Initialize, ConfigureNewItems, UnloadItems and AddMeshesToAttach
	/// calls; the list is created in Awake, so Subscribe must not run before Awake.
	/// </summary>
	private List<CharacterCustomizationHandler> subscribedHandlers;
		
	/// <summary>
	/// Raw JSON data keyed by id. It is kept so that the parameterless Initialize and the load and
	/// unload paths can walk it again.
	/// </summary>
	private Dictionary<int, CharacterCustomizationJsonData> itemsData;
	private Dictionary<int, CustomizationItemTypeJsonData> typesData;
	private Dictionary<int, CustomizationItemGroupJsonData> groupsData;
	private Dictionary<int, CustomizationBotConfiguration> botConfigurationData;

	/// <summary>
	/// Built item objects keyed by id. Every Initialize rebuilds them from scratch, so references
	/// taken before a re-initialization still point at the previous objects.
	/// </summary>
	private Dictionary<int, CustomizationItemData> allCustomizationItems;
	/// <summary>
	/// Items grouped by asset bundle package name; items with a null or empty package are left out.
	/// </summary>
	private Dictionary<string, List<CustomizationItemData>> allCustomizationItemsByPackage;
	private Dictionary<int, CustomizationItemType> allCustomizationItemTypes;
	private Dictionary<int, CustomizationItemGroup> allCustomizationItemGroups;

	/// <summary>
	/// The first item seen for each tag keeps the slot; later items with the same tag can be
	/// reached only by id.
	/// </summary>
	private Dictionary<string, CustomizationItemData> allCustomizationItemsByTag;
	private Dictionary<string, CustomizationItemType> allCustomizationItemTypesByTag;
	/// <summary>
	/// Model assets keyed by their asset name in lower case, matched against each item's
	/// TagToLower.
	/// </summary>
	private Dictionary<string, CharacterCustomizationModelSO> allModelsByTag;
	private Dictionary<string, CharacterCustomizationModelExtra1SO> allExtra1ByTag;
	private Dictionary<string, BallCustomizationModelSO> allBallsByTag;
	/// <summary>
	/// Items keyed by official kit hash; GenerateRandomEquipmentSet picks one kit from here at
	/// random.
	/// </summary>
	private Dictionary<int, List<CustomizationItemData>> allCustomizationItemsByOfficialKit;

	/// <summary>
	/// One group per EquipmentUIGroups value; when several groups parse to the same value, the
	/// first one enumerated keeps the slot.
	/// </summary>
	private Dictionary<CharacterCustomizationModelSO.EquipmentUIGroups, CustomizationItemGroup> allCustomizationItemGroupsByTag;

	/// <summary>
	/// Attachable mesh prefabs keyed by game object name; null until the first AddAttachableMeshes
	/// call.
	/// </summary>
	private Dictionary<string, AttachableMesh> allAttachableMeshes;

	/// <summary>
	/// Indexed by writing id in FilterStringForWriting. Awake adds a single regex, so only writing
	/// id 0 is filtered.
	/// </summary>
	private List<Regex> writingExcludedCharactersRegexes;

	private bool ShouldUpdateContent = false;

	private void Awake() {
		base.Awake();

		subscribedHandlers = new List<CharacterCustomizationHandler>();
		writingExcludedCharactersRegexes = new List<Regex>();
		// Matches one character from a set of punctuation, symbols, currency signs and the digits
		// 0-9, and Replace with an empty string strips each match. For example "Player, 10"
		// becomes "Player " because the comma and both digits are removed.
		writingExcludedCharactersRegexes.Add(new Regex(@"([_+,!@#°$£%^&*();\\/|<>" + '"' + "§?\\[\\]{}=~€¥0-9])"));
	}

	public void Initialize() {
		// Passes nulls so that every data set stored by an earlier call of the four-argument
		// overload is kept and the dictionaries are rebuilt from it.
		Initialize(null, null, null, null);
	}

	public void Initialize(Dictionary<int, CharacterCustomizationJsonData> itemsData, Dictionary<int, CustomizationItemTypeJsonData> typesData, Dictionary<int, CustomizationItemGroupJsonData> groupsData, Dictionary<int, CustomizationBotConfiguration> botConfigurationData) {

		// Model and extra1 lookups are rebuilt from the All lists on each call, but allBallsByTag
		// is created only once. Downloaded balls live only in that dictionary, so recreating it
		// would drop them.
		allModelsByTag = new Dictionary<string, CharacterCustomizationModelSO>();
		allExtra1ByTag = new Dictionary<string, CharacterCustomizationModelExtra1SO>();
		if(allBallsByTag == null) {
			allBallsByTag = new Dictionary<string, BallCustomizationModelSO>();
		}
		allCustomizationItemGroupsByTag = new Dictionary<CharacterCustomizationModelSO.EquipmentUIGroups, CustomizationItemGroup>();

		// A null argument keeps the previously stored data set rather than clearing it, so callers
		// can refresh only some of the four.
		if(itemsData != null) {
			this.itemsData = itemsData;
		}
		if(typesData != null) {
			this.typesData = typesData;
		}
		if(groupsData != null) {
			this.groupsData = groupsData;
		}
		if(botConfigurationData != null) {
			this.botConfigurationData = botConfigurationData;
		}

		for(int a = 0; a < AllCharacterCustomizationModels.Count; a++) {
			// Names are lower-cased and duplicates are skipped, so with assets named "Hat" and
			// "hat" only the one earlier in the list is registered.
			if(AllCharacterCustomizationModels[a] != null && AllCharacterCustomizationModels[a].name != null && !allModelsByTag.ContainsKey(AllCharacterCustomizationModels[a].name.ToLower())) {
				allModelsByTag.Add(AllCharacterCustomizationModels[a].name.ToLower(), AllCharacterCustomizationModels[a]);
			}
		}
		for(int a = 0; a < AllCharacterCustomizationExtra1.Count; a++) {
			if(AllCharacterCustomizationExtra1[a] != null && AllCharacterCustomizationExtra1[a].name != null && !allExtra1ByTag.ContainsKey(AllCharacterCustomizationExtra1[a].name.ToLower())) {
				allExtra1ByTag.Add(AllCharacterCustomizationExtra1[a].name.ToLower(), AllCharacterCustomizationExtra1[a]);
			}
		}
		for(int b = 0; b < AllBallCustomizationModels.Count; b++) {
			if(AllBallCustomizationModels[b] != null && AllBallCustomizationModels[b].name != null && !allBallsByTag.ContainsKey(AllBallCustomizationModels[b].name.ToLower())) {
				allBallsByTag.Add(AllBallCustomizationModels[b].name.ToLower(), AllBallCustomizationModels[b]);
			}
		}

		// The order below matters. Items must exist before types and groups, and all three
		// dictionaries must be filled before the cross-reference passes, which look items, types
		// and groups up by id.
		allCustomizationItemsByOfficialKit = new Dictionary<int, List<CustomizationItemData>>();

		allCustomizationItems = new Dictionary<int, CustomizationItemData>();
		allCustomizationItemsByTag = new Dictionary<string, CustomizationItemData>();
		allCustomizationItemsByPackage = new Dictionary<string, List<CustomizationItemData>>();
		GenerateCustomizationItems(this.itemsData);

		allCustomizationItemTypes = new Dictionary<int, CustomizationItemType>();
		allCustomizationItemTypesByTag = new Dictionary<string, CustomizationItemType>();
		GenerateCustomizationItemTypes(this.typesData);

		allCustomizationItemGroups = new Dictionary<int, CustomizationItemGroup>();
		GenerateCustomizationItemGroups(this.groupsData);

		// Attaches already-loaded models to the newly built item objects. Handlers are fully
		// re-initialized below rather than told about individual new items.
		ReferenceItemsModels(this.itemsData);
		CrossReferenceItems(this.itemsData);
		CrossReferenceItemTypes(this.typesData);
		CrossReferenceItemGroups(this.groupsData);

		// Handlers rebuild against the fresh dictionaries. Models still pending at this point are
		// attached afterwards and reported through ConfigureNewItems.
		for(int a = 0; a < subscribedHandlers.Count; a++) {
			subscribedHandlers[a].Initialize();
		}

		// Guarded so that repeated Initialize calls register the listener only once.
		if(!CustomizationDownloadsManager.Get().IsSubscribed(this)) {
			CustomizationDownloadsManager.Get().Subscribe(this);
		}

		// Models queued by the Add methods before this point are attached now instead of waiting
		// for the next package load callback.
		if(NewCharacterCustomizationModels.Count > 0 || NewBallCustomizationModels.Count > 0 || NewCharacterCustomizationExtra1.Count > 0) {
			InitLoadedItems();
		}
	}

	/// <summary>
	/// Moves each pending list into its tag dictionary, links the new models to items that still
	/// lack one, and sends the ids of items that gained a model to every handler. It runs from
	/// Initialize and on every RAM load callback, whichever package finished.
	/// </summary>
	private void InitLoadedItems() {
		for(int i = 0; i < NewCharacterCustomizationModels.Count; i++) {
			if(NewCharacterCustomizationModels[i] != null && NewCharacterCustomizationModels[i].name != null && !allModelsByTag.ContainsKey(NewCharacterCustomizationModels[i].name.ToLower())) {
				allModelsByTag.Add(NewCharacterCustomizationModels[i].name.ToLower(), NewCharacterCustomizationModels[i]);
			}
		}
		// Appended after registering, so that a later Initialize, which rebuilds allModelsByTag
		// from this list, finds these models again.
		AllCharacterCustomizationModels.AddRange(NewCharacterCustomizationModels);
		NewCharacterCustomizationModels.Clear();

		for(int i = 0; i < NewCharacterCustomizationExtra1.Count; i++) {
			if(NewCharacterCustomizationExtra1[i] != null && NewCharacterCustomizationExtra1[i].name != null && !allExtra1ByTag.ContainsKey(NewCharacterCustomizationExtra1[i].name.ToLower())) {
				allExtra1ByTag.Add(NewCharacterCustomizationExtra1[i].name.ToLower(), NewCharacterCustomizationExtra1[i]);
			}
		}
		AllCharacterCustomizationExtra1.AddRange(NewCharacterCustomizationExtra1);
		NewCharacterCustomizationExtra1.Clear();

		for(int i = 0; i < NewBallCustomizationModels.Count; i++) {
			if(NewBallCustomizationModels[i] != null && NewBallCustomizationModels[i].name != null && !allBallsByTag.ContainsKey(NewBallCustomizationModels[i].name.ToLower())) {
				allBallsByTag.Add(NewBallCustomizationModels[i].name.ToLower(), NewBallCustomizationModels[i]);
			}
		}
		// Balls are only registered by tag; the pending list is cleared without appending to
		// AllBallCustomizationModels.
		NewBallCustomizationModels.Clear();

		// Uses the stored itemsData. Only items whose model was null and whose tag now matches a
		// loaded model are returned, so items that are already linked are not reported twice.
		List<int> newItemsId = ReferenceItemsModels(itemsData);

		for(int a = 0; a < subscribedHandlers.Count; a++) {
			subscribedHandlers[a].ConfigureNewItems(newItemsId);
		}
	}

	/// <summary>
	/// Handlers are told first, while the package's items still hold their model references;
	/// UnReferenceItemsModels then detaches those models.
	/// </summary>
	private void ClearUnloadedItems(string unloadedBundleName) {
		for(int a = 0; a < subscribedHandlers.Count; a++) {
			subscribedHandlers[a].UnloadItems(unloadedBundleName);
		}
		UnReferenceItemsModels(unloadedBundleName);
	}

	/// <summary>
	/// A late subscriber receives every mesh collected so far. It is initialized at once if
	/// Initialize already has all three data sets, and otherwise waits for Initialize. Subscribing
	/// the same handler twice has no effect.
	/// </summary>
	public void Subscribe(CharacterCustomizationHandler subscriber) {
		if(!subscribedHandlers.Contains(subscriber)) {
			subscribedHandlers.Add(subscriber);
			if(allAttachableMeshes != null) {
				subscriber.AddMeshesToAttach(allAttachableMeshes.Values.ToList());
			}
			if(itemsData != null && typesData != null && groupsData != null) {
				subscriber.Initialize();
			}
		}
	}

	public void Unsubscribe(CharacterCustomizationHandler subscriber) {
		if(subscribedHandlers.Contains(subscriber)) {
			subscribedHandlers.Remove(subscriber);
		}
	}

	public void SetCharacterCustomizationModelIsInCache(string packageName) {
		// Marks every item of the package as cached; unknown package names are ignored, and so is
		// every package before Initialize, which reads the cache state itself.
		if(allCustomizationItemsByPackage != null && allCustomizationItemsByPackage.ContainsKey(packageName)) {
			List<CustomizationItemData> customItems = allCustomizationItemsByPackage[packageName];
			for(int a = 0; a < customItems.Count; a++) {
				customItems[a].modelInCache = true;
			}
		}
	}

	/// <summary>
	/// Null is ignored. The model passes through CustomBundleItemsModifier before it is queued, and
	/// it is linked to items only on the next InitLoadedItems.
	/// </summary>
	public void AddCharacterCustomizationModel(CharacterCustomizationModelSO characterCustomizationModel) {
		if(characterCustomizationModel == null) {
			return;
		}
		CustomBundleItemsModifier.ModifyCustomizationItemModel(characterCustomizationModel);
		NewCharacterCustomizationModels.Add(characterCustomizationModel);
	}

	/// <summary>
	/// Queued like models, but without the CustomBundleItemsModifier step.
	/// </summary>
	public void AddCharacterCustomizationExtra1(CharacterCustomizationModelExtra1SO characterCustomizationExtra1) {
		if(characterCustomizationExtra1 == null) {
			return;
		}
		NewCharacterCustomizationExtra1.Add(characterCustomizationExtra1);
	}

	public void AddBallCustomizationModel(BallCustomizationModelSO ballCustomizationModel) {
		if(ballCustomizationModel == null) {
			return;
		}
		NewBallCustomizationModels.Add(ballCustomizationModel);
	}

	/// <summary>
	/// Meshes are keyed by gameObjectName, and the first prefab registered under a name keeps the
	/// slot. Only the prefabs newly added by this call are forwarded to handlers, because Subscribe
	/// gives later handlers the full set.
	/// </summary>
	public void AddAttachableMeshes(AttachableMeshesListSO attachableMeshesList) {

		if(allAttachableMeshes == null) {
			allAttachableMeshes = new Dictionary<string, AttachableMesh>();
		}
		List<AttachableMesh> newMeshes = new List<AttachableMesh>();
		for(int a = 0; a < attachableMeshesList.AttachableMeshesList.Count; a++) {
			if(!allAttachableMeshes.ContainsKey(attachableMeshesList.AttachableMeshesList[a].gameObjectName)) {
				allAttachableMeshes.Add(attachableMeshesList.AttachableMeshesList[a].gameObjectName, attachableMeshesList.AttachableMeshesList[a].prefab);
				newMeshes.Add(attachableMeshesList.AttachableMeshesList[a].prefab);
			}
		}
		for(int a = 0; a < subscribedHandlers.Count; a++) {
			subscribedHandlers[a].AddMeshesToAttach(newMeshes);
		}
	}

	/// <summary>
	/// Returns an empty list before Initialize instead of reading the null dictionary; the other
	/// lookups below expect Initialize to have run.
	/// </summary>
	public List<int> GetCustomizationItemIds() {
		if(allCustomizationItems != null) {
			return allCustomizationItems.Keys.ToList();
		}
		return new List<int>();
	}

	public bool IsCustomizationItem(int id) {
		return allCustomizationItems.ContainsKey(id);
	}

	public CustomizationItemData GetCustomizationItem(int id) {
		if(allCustomizationItems.ContainsKey(id)) {
			return allCustomizationItems[id];
		}
		return null;
	}

	/// <summary>
	/// True only once a loaded model has been linked to the item; unknown ids give false.
	/// </summary>
	public bool IsExternalCustomizationItemReady(int id) {
		if(allCustomizationItems.ContainsKey(id)) {
			return allCustomizationItems[id].model != null;
		}
		return false;
	}

	public List<string> GetCustomizationItemsAssetBundlePacks() {

		List<string> result = new List<string>();

		if(allCustomizationItemsByPackage != null) {
			foreach(KeyValuePair <string, List<CustomizationItemData>> data in allCustomizationItemsByPackage) {
				result.Add(data.Key);
			}
		}
		return result;
	}

	/// <summary>
	/// Collects distinct package names in order of first appearance, skipping unknown ids and items
	/// without a package. For example, ids whose packages are "a", "a" and empty give just ["a"]. A
	/// null list gives an empty result.
	/// </summary>
	public List<string> GetCustomizationItemsAssetBundlePacks(List<int> ids) {

		List<string> result = new List<string>();

		if(ids == null) {
			return result;
		}

		for(int a = 0; a < ids.Count; a++) {
			if(allCustomizationItems.ContainsKey(ids[a]) && !string.IsNullOrEmpty(allCustomizationItems[ids[a]].package)) {
				bool alreadyPresent = false;
				for(int b = 0; b < result.Count; b++) {
					if(result[b].Equals(allCustomizationItems[ids[a]].package)) {
						alreadyPresent = true;
						break;
					}
				}
				if(!alreadyPresent) {
					result.Add(allCustomizationItems[ids[a]].package);
				}
			}
		}

		return result;
	}

	public CustomizationItemData GetCustomizationItem(string tag) {
		if(allCustomizationItemsByTag.ContainsKey(tag)) {
			return allCustomizationItemsByTag[tag];
		}
		return null;
	}

	/// <summary>
	/// Returns the stored list itself, or null for a kit hash that has no items.
	/// </summary>
	public List<CustomizationItemData> GetCustomizationItemsOfOfficialKit(int officialKitHash) {
		if(allCustomizationItemsByOfficialKit.ContainsKey(officialKitHash)) {
			return allCustomizationItemsByOfficialKit[officialKitHash];
		}
		return null;
	}

	public List<int> GetCustomizationItemTypeIds() {
		return allCustomizationItemTypes.Keys.ToList();
	}

	public CustomizationItemType GetCustomizationItemType(int id) {
		if(allCustomizationItemTypes.ContainsKey(id)) {
			return allCustomizationItemTypes[id];
		}
		return null;
	}

	public CustomizationItemType GetCustomizationItemType(string tag) {
		if(allCustomizationItemTypesByTag.ContainsKey(tag)) {
			return allCustomizationItemTypesByTag[tag];
		}
		return null;
	}

	public List<int> GetCustomizationItemGroupIds() {
		return allCustomizationItemGroups.Keys.ToList();
	}

	public CustomizationItemGroup GetCustomizationItemGroup(int id) {
		if(allCustomizationItemGroups.ContainsKey(id)) {
			return allCustomizationItemGroups[id];
		}
		return null;
	}

	/// <summary>
	/// Returns the group's own itemsInThisGroup list, not a copy, so a caller that modifies it
	/// changes the group.
	/// </summary>
	public List<CustomizationItemData> GetFilteredItems(CharacterCustomizationModelSO.EquipmentUIGroups uiGroup) {
		if(allCustomizationItemGroupsByTag.ContainsKey(uiGroup)) {
			return allCustomizationItemGroupsByTag[uiGroup].itemsInThisGroup;
		}
		return new List<CustomizationItemData>();
	}

	/// <summary>
	/// An item matches when its availableForCharacters flags share any bit with character. Items
	/// without a loaded model are skipped unless includeNotLoaded is set.
	/// </summary>
	public List<CustomizationItemData> GetFilteredItems(CharacterFilterFlag character, bool sortByUIOrder = false, bool includeNotLoaded = false) {

		List<CustomizationItemData> result = new List<CustomizationItemData>();

		foreach(KeyValuePair<int, CustomizationItemData> data in allCustomizationItems) {
			if((data.Value.availableForCharacters & character) != 0) {
				if(includeNotLoaded || data.Value.model != null) {
					result.Add(data.Value);
				}
			}
		}

		if(sortByUIOrder) {
			SortDataForUI(result);
		}

		return result;
	}

	/// <summary>
	/// Filters run in this order: character flags, ownership through PlayerData, loaded model, the
	/// optional UI sort, and finally the search text, which is matched case-insensitively. An
	/// unknown uiGroup gives an empty list.
	/// </summary>
	public List<CustomizationItemData> GetFilteredItems(CharacterFilterFlag character, CharacterCustomizationModelSO.EquipmentUIGroups uiGroup, bool ownedByPlayer, bool sortByUIOrder = false, bool includeNotLoaded = false, string searchString = null) {

		if(!allCustomizationItemGroupsByTag.ContainsKey(uiGroup)) {
			return new List<CustomizationItemData>();
		}

		List<CustomizationItemData> result = new List<CustomizationItemData>();

		foreach(CustomizationItemData data in allCustomizationItemGroupsByTag[uiGroup].itemsInThisGroup) {
			if((data.availableForCharacters & character) != 0) {
				if(!ownedByPlayer || PlayerData.Instance.OwnProduct(data.id)) {
					if(includeNotLoaded || data.model != null) {
						result.Add(data);
					}
				}
			}
		}

		if(sortByUIOrder) {
			SortDataForUI(result);
		}

		if(searchString != null) {
			FilterItemListBySearchString(result, searchString, false);
		}

		return result;
	}

	/// <summary>
	/// Walks every item rather than a group or type list, and keeps only those with exactly the
	/// given rarity.
	/// </summary>
	public List<CustomizationItemData> GetFilteredItems(CharacterFilterFlag character, CustomizationItemRarity rarity, bool ownedByPlayer, bool sortByUIOrder = false, bool includeNotLoaded = false) {
		List<CustomizationItemData> result = new List<CustomizationItemData>();

		foreach(KeyValuePair<int, CustomizationItemData> data in allCustomizationItems) {
			if((data.Value.availableForCharacters & character) != 0 && data.Value.rarity == rarity) {
				if(!ownedByPlayer || PlayerData.Instance.OwnProduct(data.Value.id)) {
					if(includeNotLoaded || data.Value.model != null) {
						result.Add(data.Value);
					}
				}
			}
		}

		if(sortByUIOrder) {
			SortDataForUI(result);
		}

		return result;
	}

	/// <summary>
	/// Reads the type's itemsWithThisType list, which CrossReferenceItems fills, so an unknown
	/// typeTag gives an empty list.
	/// </summary>
	public List<CustomizationItemData> GetFilteredItems(CharacterFilterFlag character, string typeTag, CustomizationItemRarity rarity, bool ownedByPlayer, bool sortByUIOrder = false, bool includeNotLoaded = false) {

		if(!allCustomizationItemTypesByTag.ContainsKey(typeTag)) {
			return new List<CustomizationItemData>();
		}

		List<CustomizationItemData> result = new List<CustomizationItemData>();

		foreach(CustomizationItemData data in allCustomizationItemTypesByTag[typeTag].itemsWithThisType) {
			if((data.availableForCharacters & character) != 0 && data.rarity == rarity) {
				if(!ownedByPlayer || PlayerData.Instance.OwnProduct(data.id)) {
					if(includeNotLoaded || data.model != null) {
						result.Add(data);
					}
				}
			}
		}

		if(sortByUIOrder) {
			SortDataForUI(result);
		}

		return result;
	}

	/// <summary>
	/// Returns the live dictionary, which is null before Initialize.
	/// </summary>
	public Dictionary<string, List<CustomizationItemData>> GetCustomizationItemsByPackage() {
		return allCustomizationItemsByPackage;
	}

	public List<CustomizationItemData> GetCustomizationItemsByPackage(string packageName) {
		if(allCustomizationItemsByPackage.ContainsKey(packageName)) {
			return allCustomizationItemsByPackage[packageName];
		}
		return null;
	}

	/// <summary>
	/// Picks uniformly among every configuration whose CanBeUsed accepts the characters and bot
	/// level, and returns null when none does, so callers fall back to the generators without a
	/// configuration. Needs bot configuration data from Initialize.
	/// </summary>
	public CustomizationBotConfiguration FindBotConfiguration(CharacterFilterFlag characters, int botLevel) {
		CustomizationBotConfiguration result = null;

		List<CustomizationBotConfiguration> candidateConfigurations = new List<CustomizationBotConfiguration>();
		foreach(KeyValuePair<int, CustomizationBotConfiguration> config in botConfigurationData) {
			if(config.Value.CanBeUsed(characters, botLevel)) {
				candidateConfigurations.Add(config.Value);
			}
		}
		if(candidateConfigurations.Count > 0) {
			result = candidateConfigurations[Random.Range(0, candidateConfigurations.Count)];
		}

		return result;
	}

	/// <summary>
	/// Builds a bot loadout. It may first apply one whole official kit, then walks the equippable
	/// types in random order and, for each type, rolls whether to equip and which rarity bucket to
	/// draw from. Picks lean toward items whose tags fit those already chosen. One random
	/// forced-item list and one random excluded-item list from the configuration steer the choices.
	/// Without a usable configuration it falls back to the player generator.
	/// </summary>
	public List<int> GenerateRandomEquipmentSet(CharacterFilterFlag characters, int botLevel, bool canLoadPackagesFromDisk = true) {

		CustomizationBotConfiguration configuration = FindBotConfiguration(characters, botLevel);

		if(configuration == null) {
			return GenerateRandomEquipmentSet(characters, canLoadPackagesFromDisk);
		}

		// Index of one forced-items list, drawn once per call and used for every type; -1 when the
		// configuration has none.
		int forcedItemId = -1;
		if(configuration.forcedItemsConfigurations != null && configuration.forcedItemsConfigurations.Count > 0) {
			forcedItemId = Random.Range(0, configuration.forcedItemsConfigurations.Count);
		}

		// Index of one excluded-items list, likewise drawn once for the whole call; -1 when there
		// is none.
		int excludedItemId = -1;
		if(configuration.excludedItemsConfigurations != null && configuration.excludedItemsConfigurations.Count > 0) {
			excludedItemId = Random.Range(0, configuration.excludedItemsConfigurations.Count);
		}

		List<int> result = new List<int>();
		List<CustomizationItemData> candidateComuns = new List<CustomizationItemData>();
		List<CustomizationItemData> candidatePremiums = new List<CustomizationItemData>();
		List<CustomizationItemData> candidateVips = new List<CustomizationItemData>();
		// Tag hashes of every item picked so far; GetScore uses them to favour items that fit
		// earlier picks.
		List<int> tagHashes = new List<int>();
		// Types filled by the official kit; the type pass below skips these and any type that
		// conflicts with them.
		List<CustomizationItemType> forcedTypes = new List<CustomizationItemType>();

		if(configuration.officialKitChance > 0 && Random.value < configuration.officialKitChance) {

			// Chooses the kit by its position in dictionary enumeration order. With no kits,
			// Random.Range(0, 0) gives 0 and the loop finds nothing, so chosenKit stays null.
			int chosenKitIndex = Random.Range(0, allCustomizationItemsByOfficialKit.Count);
			int currentIndex = 0;
			List<CustomizationItemData> chosenKit = null;
			foreach(KeyValuePair<int, List<CustomizationItemData>> kit in allCustomizationItemsByOfficialKit){
				if(chosenKitIndex == currentIndex) {
					chosenKit = kit.Value;
					break;
				}
				currentIndex++;
			}

			if(chosenKit != null) {
				for(int a = 0; a < chosenKit.Count; a++) {
					// The kit is all or nothing. If any item is not cached, cannot be loaded, is
					// not for these characters, or is not a default item when only defaults are
					// allowed, the items taken so far are discarded and no kit is used.
					if(chosenKit[a].modelInCache && (canLoadPackagesFromDisk || chosenKit[a].model != null) && (chosenKit[a].availableForCharacters & characters) != 0 && (!configuration.useOnlyDefaults || chosenKit[a].ownedByDefault)) {
						result.Add(chosenKit[a].id);
						forcedTypes.Add(chosenKit[a].type);
					}
					else {
						result.Clear();
						forcedTypes.Clear();
						break;
					}
				}
			}
		}

		string log = "Official Kit Items: ";
		for(int a = 0; a < result.Count; a++) {
			log = log + result[a].ToString() + ", ";
		}
		log = "Official Kit Types: ";
		for(int a = 0; a < forcedTypes.Count; a++) {
			log = log + forcedTypes[a].typeTag.ToString() + ", ";
		}

		// addedChances gathers each picked type's chanceTempChanges, keyed by type id, and shifts
		// the equip chance of types processed later.
		List<CustomizationItemType> types = new List<CustomizationItemType>();
		Dictionary<int, float> addedChances = new Dictionary<int, float>();
		foreach(KeyValuePair<int, CustomizationItemType> data in allCustomizationItemTypes) {

			if(!configuration.CanEquipType(data.Value)) {
				continue;
			}
			// With a kit applied, a type is dropped if the kit already filled it, if it excludes
			// any kit type, or if it excludes any kit item.
			if(forcedTypes.Count > 0) {
				if(forcedTypes.Contains(data.Value)) {
					continue;
				}
				bool shouldExcludeType = false;
				for(int a = 0; a < data.Value.excludedTypes.Length; a++) {
					for(int b = 0; b < forcedTypes.Count; b++) {
						if(forcedTypes[b].id == data.Value.excludedTypes[a].id) {
							shouldExcludeType = true;
							break;
						}
					}
					if(shouldExcludeType) {
						break;
					}
				}
				for(int a = 0; a < data.Value.excludedItems.Length; a++) {
					if(result.Contains(data.Value.excludedItems[a].id)) {
						shouldExcludeType = true;
						break;
					}
				}
				if(shouldExcludeType) {
					continue;
				}
			}
			types.Add(data.Value);
		}

		// The shuffle decides which of two mutually exclusive types gets the first chance, because
		// a type that gets an item removes the later types it excludes.
		GameUtils.Shuffle(types);
		for(int a = 0; a < types.Count; a++) {
			if(types[a].itemsWithThisType == null || types[a].itemsWithThisType.Count <= 0) {
				continue;
			}

			candidateComuns.Clear();
			candidatePremiums.Clear();
			candidateVips.Clear();

			for(int b = 0; b < types[a].itemsWithThisType.Count; b++) {
				// Candidates must be cached and, when disk loads are not allowed, already loaded.
				// Official kit items never qualify here, and items marked
				// unavailableIfOfficialKitEquipped drop out when a kit was applied. Items that are
				// neither normal nor premium go to the vip bucket.
				if(types[a].itemsWithThisType[b].modelInCache && (canLoadPackagesFromDisk || types[a].itemsWithThisType[b].model != null)) {
					if((types[a].itemsWithThisType[b].availableForCharacters & characters) != 0) {
						if(!configuration.useOnlyDefaults || types[a].itemsWithThisType[b].ownedByDefault) {
							if(!types[a].itemsWithThisType[b].HasOfficialKit()) {
								if(forcedTypes.Count == 0 || !types[a].itemsWithThisType[b].unavailableIfOfficialKitEquipped) {
									if(types[a].itemsWithThisType[b].rarity == CustomizationItemRarity.normal) {
										candidateComuns.Add(types[a].itemsWithThisType[b]);
									}
									else if(types[a].itemsWithThisType[b].rarity == CustomizationItemRarity.premium) {
										candidatePremiums.Add(types[a].itemsWithThisType[b]);
									}
									else {
										candidateVips.Add(types[a].itemsWithThisType[b]);
									}
								}
							}
						}
					}
				}
			}

			bool isFirsTime = true;
			float chance = 0;
			bool forcePremium = false;
			bool forceVip = false;
			// If any candidate of this type is in the forced list, equipping is certain and the
			// bucket holding that item is preferred, checked in the order common, premium, vip.
			if(forcedItemId >= 0 && configuration.forcedItemsConfigurations[forcedItemId].Count > 0) {
				if(IsForced(candidateComuns, configuration.forcedItemsConfigurations[forcedItemId])) {
					chance = 1;
				}
				else if(IsForced(candidatePremiums, configuration.forcedItemsConfigurations[forcedItemId])) {
					forcePremium = true;
					chance = 1;
				}
				else if(IsForced(candidateVips, configuration.forcedItemsConfigurations[forcedItemId])) {
					forceVip = true;
					chance = 1;
				}
			}

			// Excluded ids are removed from all three buckets before the equip roll. The loops
			// walk backwards so that RemoveAt does not skip entries.
			if(excludedItemId >= 0 && configuration.excludedItemsConfigurations[excludedItemId].Count > 0) {
				List<int> excludedItems = configuration.excludedItemsConfigurations[excludedItemId];
				for(int b = candidateComuns.Count - 1; b >= 0; b--) {
					if(excludedItems.Contains(candidateComuns[b].id)) {
						candidateComuns.RemoveAt(b);
					}
				}
				for(int b = candidatePremiums.Count - 1; b >= 0; b--) {
					if(excludedItems.Contains(candidatePremiums[b].id)) {
						candidatePremiums.RemoveAt(b);
					}
				}
				for(int b = candidateVips.Count - 1; b >= 0; b--) {
					if(excludedItems.Contains(candidateVips[b].id)) {
						candidateVips.RemoveAt(b);
					}
				}
			}

			// The chance is the entry keyed by configuration.id when one exists, otherwise the
			// type's base chance, plus any shift added by earlier picks, clamped to 0..1. For
			// example, base 0.5 with +0.8 added becomes 1.3 and is clamped to 1; with -0.2 added
			// it becomes 0.3.
			if(chance == 0) {
				if(types[a].botEquipChanceByLevel.ContainsKey(configuration.id)) {
					chance = types[a].botEquipChanceByLevel[configuration.id];
				}
				else {
					chance = types[a].botEquipChance;
				}
				if(addedChances.ContainsKey(types[a].id)) {
					chance += addedChances[types[a].id];
					chance = Mathf.Min(Mathf.Max(chance, 0), 1);
				}
			}

			// Keeps drawing while candidates remain and the roll passes; after the first pick,
			// only types with Multiple combo criteria go on.
			while((candidateComuns.Count + candidatePremiums.Count + candidateVips.Count) > 0 && Random.value <= chance && ((isFirsTime) || types[a].comboCriteria == CustomizationItemTypeComboCriteria.Multiple)) {

				CustomizationItemData selectedId = null;
				while(selectedId == null) {
					// rarityChance is on a 0-100 scale and is compared with cumulative
					// percentages. With vip 5 and premium 20, a roll of 3 tries vip, 15 tries
					// premium and 60 goes to common. An empty bucket clears its force flag and
					// falls through to the next rarity.
					float rarityChance = Random.value * 100;
					// Also goes to vip when vip has any probability and both other buckets are
					// empty.
					if(rarityChance < configuration.GetVipProbability() || forceVip || ((configuration.GetVipProbability() > 0) && candidatePremiums.Count == 0 && candidateComuns.Count == 0)) {
						if(candidateVips.Count > 0) {
							selectedId = ExtractBestFitRandomCID(ref candidateVips, tagHashes, forcedItemId >= 0 ? configuration.forcedItemsConfigurations[forcedItemId] : null, excludedItemId >= 0 ? configuration.excludedItemsConfigurations[excludedItemId] : null, configuration.overrideFullRandomChance >= 0 ? configuration.overrideFullRandomChance : types[a].botFullRandomChance);
							break;
						}
						else {
							forceVip = false;
						}
					}
					if(rarityChance < configuration.GetVipProbability() + configuration.GetPremiumProbability() || forcePremium || (configuration.GetPremiumProbability() > 0 && candidateComuns.Count == 0)) {
						if(candidatePremiums.Count > 0) {
							selectedId = ExtractBestFitRandomCID(ref candidatePremiums, tagHashes, forcedItemId >= 0 ? configuration.forcedItemsConfigurations[forcedItemId] : null, excludedItemId >= 0 ? configuration.excludedItemsConfigurations[excludedItemId] : null, configuration.overrideFullRandomChance >= 0 ? configuration.overrideFullRandomChance : types[a].botFullRandomChance);
							break;
						}
						else {
							forcePremium = false;
						}
					}

					if(candidateComuns.Count > 0) {
						selectedId = ExtractBestFitRandomCID(ref candidateComuns, tagHashes, forcedItemId >= 0 ? configuration.forcedItemsConfigurations[forcedItemId] : null, excludedItemId >= 0 ? configuration.excludedItemsConfigurations[excludedItemId] : null, configuration.overrideFullRandomChance >= 0 ? configuration.overrideFullRandomChance : types[a].botFullRandomChance);
						break;
					}

					// When nothing was extracted, a type whose base chance is below 1 gives up
					// this draw; otherwise the loop rolls the rarity again.
					if(types[a].botEquipChance < 1) {
						break;
					}
				}

				// A failed draw goes back to the outer loop condition with the same chance.
				if(selectedId == null) {
					continue;
				}

				result.Add(selectedId.id);
				// Tags of the chosen item feed the scoring of every later pick.
				selectedId.AddTagHashes(ref tagHashes);

				// Exclusions and chance shifts apply once per type, on its first pick. Only types
				// after position a are removed, because earlier ones have already been processed.
				if(isFirsTime) {
					for(int b = a + 1; b < types.Count;) {
						if(types[a].excludedTypes.Contains(types[b])) {
							types.RemoveAt(b);
						}
						else {
							b++;
						}
					}
					foreach(KeyValuePair<int, float> chanceData in types[a].chanceTempChanges) {
						if(addedChances.ContainsKey(chanceData.Key)) {
							addedChances[chanceData.Key] += chanceData.Value;
						}
						else {
							addedChances.Add(chanceData.Key, chanceData.Value);
						}
					}
				}

				isFirsTime = false;
				// Each extra pick of a Multiple type is less likely. Starting from 1, the chance
				// goes 0.7, 0.49, 0.343, 0.24, 0.168; the next step, 0.118, is below 0.15 and
				// becomes 0.
				chance *= 0.7f;
				if(chance < 0.15) {
					chance = 0;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// True when any entry of list is in forcedItems; a null forcedItems means nothing is forced.
	/// </summary>
	private bool IsForced(List<CustomizationItemData> list, List<int> forcedItems) {
		if(forcedItems != null) {
			for(int a = 0; a < list.Count; a++) {
				if(forcedItems.Contains(list[a].id)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Picks one item and removes it from cids. A forced id wins outright and skips exclusions and
	/// scoring; excluded ids are removed next. With probability fullRandomChance the pick is
	/// weighted random over all remaining items; otherwise it is weighted random among the items
	/// tied for the highest score.
	/// </summary>
	private CustomizationItemData ExtractBestFitRandomCID(ref List<CustomizationItemData> cids, List<int> tagHashes, List<int> forcedItems, List<int> excludedItems, float fullRandomChance = 0) {

		int index;

		if(forcedItems != null) {
			for(int a = 0; a < cids.Count; a++) {
				if(forcedItems.Contains(cids[a].id)) {
					CustomizationItemData result = cids[a];
					cids.RemoveAt(a);
					return result;
				}
			}
		}

		if(excludedItems != null) {
			for(int a = cids.Count - 1; a >= 0; a--) {
				if(excludedItems.Contains(cids[a].id)) {
					cids.RemoveAt(a);
				}
			}
		}

		if(UnityEngine.Random.value < fullRandomChance) {

			index = GetRandomItemWithWeight(cids);

			// GetRandomItemWithWeight returns -1 for an empty list, which gives null here.
			if(index >= 0) {
				CustomizationItemData result = cids[index];
				cids.RemoveAt(index);
				return result;
			}
			return null;
		}

		//ordina la lista dei cids secondo lo score crescente.
		List<CustomizationItemData> scoredAndSortedCids = cids.OrderBy(item => item.GetScore(tagHashes)).ToList();
		// After the ascending sort the best score is last, as reported by GetLastScore. The walk
		// moves back over entries with the same score and stops one past the first lower score.
		// For scores 1, 2, 3, 3 it stops at index 2 and keeps both 3s; if every score is equal it
		// reaches index 0 and keeps all.
		int currentIndex = scoredAndSortedCids.Count - 1;
		int lastScore = scoredAndSortedCids[currentIndex].GetLastScore();

		while(currentIndex > 0) {
			currentIndex--;
			if(scoredAndSortedCids[currentIndex].GetLastScore() < lastScore) {
				currentIndex++;
				break;
			}
		}

		List<CustomizationItemData> subListOfCIDs = scoredAndSortedCids.SubList(currentIndex, scoredAndSortedCids.Count - currentIndex);

		index = GetRandomItemWithWeight(subListOfCIDs);

		CustomizationItemData cid = subListOfCIDs[index];
		// Removed by reference from the caller's list, because the sorted list from ToList is a
		// separate copy.
		cids.Remove(cid);

		return cid;
	}

	/// <summary>
	/// Roulette selection over botEquipChanceMultiplier. Weights 1 and 3 give a total of 4; a roll
	/// of 2.5 passes the first running sum of 1 and lands within 4, returning index 1. An empty
	/// list skips both loops and returns -1 through the final line.
	/// </summary>
	public int GetRandomItemWithWeight(List<CustomizationItemData> list) {

		float maxWeight = 0;
		for(int a = 0; a < list.Count; a++) {
			maxWeight += list[a].botEquipChanceMultiplier;
		}

		float weight = Random.Range(0, maxWeight);

		float currentWeight = 0;
		for(int a = 0; a < list.Count; a++) {
			currentWeight += list[a].botEquipChanceMultiplier;
			if(weight <= currentWeight) {
				return a;
			}
		}

		return list.Count - 1;
	}

	//Doesn't touch official kit logic as we're using this only for the Player.
	public List<int> GenerateRandomEquipmentSet(CharacterFilterFlag characters, bool canLoadPackagesFromDisk = true) {

		List<int> result = new List<int>();
		List<int> remainingTypes = GetCustomizationItemTypeIds();

		List<CustomizationItemData> subList = new List<CustomizationItemData>();

		// Each type is tried once, in dictionary key order. Types with an unequipFallback item are
		// always rolled in, others with probability 0.33, and the item is drawn uniformly among
		// the cached, loadable items for these characters. Rarity and type exclusions play no part
		// here.
		for(int a = 0; a < remainingTypes.Count; a++) {

			CustomizationItemType currentType = GetCustomizationItemType(remainingTypes[a]);

			if(currentType.itemsWithThisType == null || currentType.itemsWithThisType.Count == 0) {
				continue;
			}

			float chance;
			if(currentType.unequipFallback != null) {
				chance = 1.0f;
			}
			else {
				chance = 0.33f;
			}

			if(UnityEngine.Random.value < chance) {

				subList.Clear();

				for(int b = 0; b < currentType.itemsWithThisType.Count; b++) {
					if(((int)currentType.itemsWithThisType[b].availableForCharacters & (int)characters) != 0 && currentType.itemsWithThisType[b].modelInCache) {
						if(canLoadPackagesFromDisk || currentType.itemsWithThisType[b].model != null) {
							subList.Add(currentType.itemsWithThisType[b]);
						}
					}
				}

				// A type with no matching items adds nothing, even when its roll succeeded.
				if(subList.Count > 0) {
					int newItem = subList[UnityEngine.Random.Range(0, subList.Count)].id;
					result.Add(newItem);
				}

			}
		}

		return result;
	}

	/// <summary>
	/// Joins the generated ids with commas through ListExtensions.Log.
	/// </summary>
	public string GenerateRandomEquipmentSetCSV(CharacterFilterFlag characters, bool canLoadPackagesFromDisk = true) {
		List<int> equipment = GenerateRandomEquipmentSet(characters, canLoadPackagesFromDisk);
		return ListExtensions.Log<int>(equipment, ",");
	}

	public string GenerateRandomEquipmentSetCSV(CharacterFilterFlag characters, int botLevel, bool canLoadPackagesFromDisk = true) {
		
		List<int> equipment;

		equipment = GenerateRandomEquipmentSet(characters, botLevel, canLoadPackagesFromDisk);

		return ListExtensions.Log<int>(equipment, ",");
	}

	/// <summary>
	/// Fixed fallback strings: Striker gets 10 and every other character filter gets 1.
	/// </summary>
	public string GenerateWritingSet(CharacterFilterFlag characters) {
		if(characters == CharacterFilterFlag.Striker) {
			return "Player, 10";
		}
		return "Player, 1";
	}

	public string GenerateWritingSet(CharacterFilterFlag characters, int botLevel) {

		CustomizationBotConfiguration config = FindBotConfiguration(characters, botLevel);

		if(config == null) {
			return GenerateWritingSet(characters);
		}

		// With probability randomNumberChance the number is replaced by a value from 0 to 99,
		// since the integer Random.Range excludes its upper bound.
		if(UnityEngine.Random.value < config.randomNumberChance) {
			return "Player, " + UnityEngine.Random.Range(0, 100);
		}
		return GenerateWritingSet(characters);
	}

	/// <summary>
	/// Each string is filtered with the regex at its own position in the list, so only the first
	/// string is stripped.
	/// </summary>
	public void FilterStringsForWriting(ref List<string> originalStrings) {
		if(originalStrings == null) {
			return;
		}
		for(int a = 0; a < originalStrings.Count; a++) {
			originalStrings[a] = FilterStringForWriting(a, originalStrings[a]);
		}
	}

	public string FilterStringForWriting(int writingId, string originalString) {
		if(writingExcludedCharactersRegexes.Count > writingId) {
			Regex regex = writingExcludedCharactersRegexes[writingId];
			return regex.Replace(originalString, string.Empty);
		}
		return originalString;
	}

	/// <summary>
	/// Creates one CustomizationItemData per JSON entry and files it by id, tag, official kit hash
	/// and package. An id that is already present makes Dictionary.Add throw.
	/// </summary>
	private void GenerateCustomizationItems(Dictionary<int, CharacterCustomizationJsonData> itemsData) {

		foreach(KeyValuePair<int, CharacterCustomizationJsonData> itemData in itemsData) {
			CustomizationItemData data = new CustomizationItemData {
				id = itemData.Value.id,
				tag = itemData.Value.tag,
				rarity = itemData.Value.rarity,
				availableForCharacters = itemData.Value.availableForCharacters,
				alwaysOnTop = itemData.Value.alwaysOnTop,
				sortingOrderInUi = itemData.Value.sortingOrderInUi,
				botEquipChanceMultiplier = itemData.Value.botEquipChanceMultiplier,
				minClientVersion = itemData.Value.minClientVersion,
				maxClientVersion = itemData.Value.maxClientVersion,
				package = itemData.Value.package,
				foundInBags = itemData.Value.foundInBags,
				ownedByDefault = itemData.Value.ownedByDefault,
				unavailableIfOfficialKitEquipped = itemData.Value.unavailableIfOfficialKitEquipped,
				officialKitTag = itemData.Value.officialKitTag,
				associationTags = itemData.Value.associationTagsString == null ? new List<string>() : itemData.Value.associationTagsString.GetStringsFromCSV(',', true)
			};

			allCustomizationItems.Add(data.id, data);

			if(!allCustomizationItemsByTag.ContainsKey(data.tag)) {
				allCustomizationItemsByTag.Add(data.tag, data);
			}

			if(data.HasOfficialKit()) {
				if(!allCustomizationItemsByOfficialKit.ContainsKey(data.GetOfficialKitHash())) {
					allCustomizationItemsByOfficialKit[data.GetOfficialKitHash()] = new List<CustomizationItemData>();
				}
				allCustomizationItemsByOfficialKit[data.GetOfficialKitHash()].Add(data);
			}

			if(!string.IsNullOrEmpty(data.package)) {
				if(!allCustomizationItemsByPackage.ContainsKey(data.package)) {
					allCustomizationItemsByPackage.Add(data.package, new List<CustomizationItemData>());
				}
				allCustomizationItemsByPackage[data.package].Add(data);
				// Cache state is read from the downloads manager for each item; items without a
				// package keep whatever modelInCache they start with until a model is linked.
				data.modelInCache = CustomizationDownloadsManager.Get().GetIsRequestInCache(data.package);
			}
		}
	}

	/// <summary>
	/// Creates the types with empty reference arrays sized from the JSON id arrays;
	/// CrossReferenceItemTypes fills those arrays afterwards.
	/// </summary>
	private void GenerateCustomizationItemTypes(Dictionary<int, CustomizationItemTypeJsonData> typesData) {

		foreach(KeyValuePair<int, CustomizationItemTypeJsonData> itemTypeData in typesData) {
			CustomizationItemType data = new CustomizationItemType {
				id = itemTypeData.Value.id,
				typeTag = itemTypeData.Value.typeTag,
				comboCriteria = itemTypeData.Value.comboCriteria,
				neededItems = itemTypeData.Value.neededItemsIds != null ? new CustomizationItemData[itemTypeData.Value.neededItemsIds.Length] : new CustomizationItemData[0],
				excludedItems = itemTypeData.Value.excludedItemsIds != null ? new CustomizationItemData[itemTypeData.Value.excludedItemsIds.Length] : new CustomizationItemData[0],
				excludedTypes = itemTypeData.Value.excludedTypesIds != null ? new CustomizationItemType[itemTypeData.Value.excludedTypesIds.Length] : new CustomizationItemType[0],
				botEquipChanceByLevel = new Dictionary<int, float>(),
				chanceTempChanges = new Dictionary<int, float>(),
				botFullRandomChance = itemTypeData.Value.botFullRandomChance,
				itemsWithThisType = new List<CustomizationItemData>()
			};

			// chanceTempChanges is a semicolon list of typeId:shift pairs; "12:0.2;15:-0.1" gives
			// a shift of 0.2 for type 12 and -0.1 for type 15. Malformed pairs are skipped, and a
			// repeated id keeps the last value.
			if(!string.IsNullOrEmpty(itemTypeData.Value.chanceTempChanges)) {
				string[] chanceTempChangesCouples = itemTypeData.Value.chanceTempChanges.Split(';');
				for(int a = 0; a < chanceTempChangesCouples.Length; a++) {
					string[] idAndChance = chanceTempChangesCouples[a].Split(':');
					int id;
					float chance;
					if(idAndChance.Length >= 2 && int.TryParse(idAndChance[0], out id) && float.TryParse(idAndChance[1], out chance)) {
						data.chanceTempChanges[id] = chance;
					}
				}
			}

			// botEquipChance mixes a bare base chance with key:chance pairs. "0.4;3:0.8" sets the
			// base to 0.4 and the entry keyed 3 to 0.8, and GenerateRandomEquipmentSet looks that
			// entry up by configuration id. An empty string sets the base to 0.5.
			if(!string.IsNullOrEmpty(itemTypeData.Value.botEquipChance)) {
				string[] equipChancePerLevel = itemTypeData.Value.botEquipChance.Split(';');
				for(int a = 0; a < equipChancePerLevel.Length; a++) {
					string[] levelAndChance = equipChancePerLevel[a].Split(':');
					int level;
					float chance;
					if(levelAndChance.Length == 1 && float.TryParse(levelAndChance[0], out chance)) {
						data.botEquipChance = chance;
					}
					else if(levelAndChance.Length >= 2 && int.TryParse(levelAndChance[0], out level) && float.TryParse(levelAndChance[1], out chance)) {
						data.botEquipChanceByLevel[level] = chance;
					}
				}
			}
			else {
				data.botEquipChance = 0.5f;
			}

			allCustomizationItemTypes.Add(data.id, data);
			// Add throws on a repeated typeTag, unlike the item tag index, which keeps the first
			// entry.
			allCustomizationItemTypesByTag.Add(data.typeTag, data);
		}
	}

	private void GenerateCustomizationItemGroups(Dictionary<int, CustomizationItemGroupJsonData> groupsData) {

		foreach(KeyValuePair<int, CustomizationItemGroupJsonData> itemGroupData in groupsData) {
			CustomizationItemGroup data = new CustomizationItemGroup {
				id = itemGroupData.Value.id,
				groupTag = itemGroupData.Value.groupTag,
				categoryTag = itemGroupData.Value.categoryTag,
				itemsInThisGroup = new List<CustomizationItemData>()
			};

			// A groupTag or categoryTag that is not an exact enum name leaves group or category
			// unset; Enum.IsDefined compares strings case-sensitively.
			if(System.Enum.IsDefined(typeof(CharacterCustomizationModelSO.EquipmentUIGroups), data.groupTag)) {
				data.group = (CharacterCustomizationModelSO.EquipmentUIGroups) System.Enum.Parse(typeof(CharacterCustomizationModelSO.EquipmentUIGroups), data.groupTag);
			}

			if(System.Enum.IsDefined(typeof(CharacterCustomizationModelSO.EquipmentUICategories), data.categoryTag)) {
				data.category = (CharacterCustomizationModelSO.EquipmentUICategories) System.Enum.Parse(typeof(CharacterCustomizationModelSO.EquipmentUICategories), data.categoryTag);
			}

			allCustomizationItemGroups.Add(data.id, data);
			if(!allCustomizationItemGroupsByTag.ContainsKey(data.group)) {
				allCustomizationItemGroupsByTag.Add(data.group, data);
			}
		}
	}

	/// <summary>
	/// Links each item that has no model yet to the loaded model and extra1 whose lower-cased name
	/// equals the item's TagToLower, and marks the item cached. Returns only the ids that gained a
	/// model, so an item is reported once per load.
	/// </summary>
	private List<int> ReferenceItemsModels(Dictionary<int, CharacterCustomizationJsonData> itemsData) {

		List<int> newItemsId = new List<int>();

		foreach(KeyValuePair<int, CharacterCustomizationJsonData> itemData in itemsData) {
			CustomizationItemData item = allCustomizationItems[itemData.Key];
			if(item.model == null) {
				if(allModelsByTag.ContainsKey(itemData.Value.TagToLower())) {
					item.modelInCache = true;
					item.model = allModelsByTag[itemData.Value.TagToLower()];
					newItemsId.Add(item.id);
				}
				if(allExtra1ByTag.ContainsKey(itemData.Value.TagToLower())) {
					item.extra1 = allExtra1ByTag[itemData.Value.TagToLower()];
				}
			}
		}
		return newItemsId;
	}

	/// <summary>
	/// Detaches models and extra1 from items of the given package and removes them from the All
	/// lists and the tag dictionaries. It then drops the tags of balls from the same package from
	/// allBallsByTag. Items without a model are left as they are.
	/// </summary>
	private List<int> UnReferenceItemsModels(string packageName) {

		List<int> unloadedItemsId = new List<int>();

		foreach(KeyValuePair<int, CharacterCustomizationJsonData> itemData in itemsData) {
			CustomizationItemData item = allCustomizationItems[itemData.Key];
			if(item.model != null && item.package != null && item.package.Equals(packageName)) {

				if(AllCharacterCustomizationModels.Contains(item.model)) {
					AllCharacterCustomizationModels.Remove(item.model);
				}
				if(AllCharacterCustomizationExtra1.Contains(item.extra1)) {
					AllCharacterCustomizationExtra1.Remove(item.extra1);
				}

				if(allModelsByTag.ContainsKey(itemData.Value.TagToLower())) {
					allModelsByTag.Remove(itemData.Value.TagToLower());
					item.model = null;
					unloadedItemsId.Add(item.id);
				}
				if(allExtra1ByTag.ContainsKey(itemData.Value.TagToLower())) {
					allExtra1ByTag.Remove(itemData.Value.TagToLower());
					item.extra1 = null;
				}
			}
		}

		// Which balls belong to the package is read from BallsManager's JSON data for every ball
		// id.
		List<int> ballToUnload = BallsManager.Get().GetBallIds();
		for(int i = 0; i < ballToUnload.Count; i++) {
			BallJsonData bData = BallsManager.Get().GetBallJsonData(ballToUnload[i]);
			BallObj ball = BallsManager.Get().GetBall(ballToUnload[i]);

			if(!string.IsNullOrEmpty(bData.package) && bData.package.Equals(packageName)){
				if(allBallsByTag.ContainsKey(bData.TagToLower()) ) {
					allBallsByTag.Remove(bData.TagToLower());
				}
				
			}
		}

		return unloadedItemsId;
	}

	/// <summary>
	/// Gives each item its type, group and default item, and adds the item to the type's and
	/// group's item lists. Unknown ids set the reference to null, and an item that names itself as
	/// its default gets null.
	/// </summary>
	private void CrossReferenceItems(Dictionary<int, CharacterCustomizationJsonData> itemsData) {

		foreach(KeyValuePair<int, CharacterCustomizationJsonData> itemData in itemsData) {
			CustomizationItemData cItem = allCustomizationItems[itemData.Key];

			if(allCustomizationItemTypes.ContainsKey(itemData.Value.typeId)) {
				cItem.type = allCustomizationItemTypes[itemData.Value.typeId];
				allCustomizationItemTypes[itemData.Value.typeId].itemsWithThisType.Add(cItem);
			}
			else {
				cItem.type = null;
			}

			if(allCustomizationItemGroups.ContainsKey(itemData.Value.groupId)) {
				cItem.group = allCustomizationItemGroups[itemData.Value.groupId];
				allCustomizationItemGroups[itemData.Value.groupId].itemsInThisGroup.Add(cItem);
			}
			else {
				cItem.group = null;
			}

			if(itemData.Value.defaultItemId >= 0 && itemData.Value.defaultItemId != itemData.Value.id && allCustomizationItems.ContainsKey(itemData.Value.defaultItemId)) {
				cItem.defaultItem = allCustomizationItems[itemData.Value.defaultItemId];
			}
			else {
				cItem.defaultItem = null;
			}
		}
	}

	/// <summary>
	/// Fills the arrays sized in GenerateCustomizationItemTypes position by position, storing null
	/// for ids that match nothing. unequipFallback is set only when the id is non-negative.
	/// </summary>
	private void CrossReferenceItemTypes(Dictionary<int, CustomizationItemTypeJsonData> typesData) {

		foreach(KeyValuePair<int, CustomizationItemTypeJsonData> itemTypeData in typesData) {
			CustomizationItemType cType = allCustomizationItemTypes[itemTypeData.Key];

			if(itemTypeData.Value.neededItemsIds != null) {
				for(int a = 0; a < itemTypeData.Value.neededItemsIds.Length; a++) {
					if(allCustomizationItems.ContainsKey(itemTypeData.Value.neededItemsIds[a])) {
						cType.neededItems[a] = allCustomizationItems[itemTypeData.Value.neededItemsIds[a]];
					}
					else {
						cType.neededItems[a] = null;
					}
				}
			}

			if(itemTypeData.Value.excludedItemsIds != null) {
				for(int a = 0; a < itemTypeData.Value.excludedItemsIds.Length; a++) {
					if(allCustomizationItems.ContainsKey(itemTypeData.Value.excludedItemsIds[a])) {
						cType.excludedItems[a] = allCustomizationItems[itemTypeData.Value.excludedItemsIds[a]];
					}
					else {
						cType.excludedItems[a] = null;
					}
				}
			}

			if(itemTypeData.Value.excludedTypesIds != null) {
				for(int a = 0; a < itemTypeData.Value.excludedTypesIds.Length; a++) {
					if(allCustomizationItemTypes.ContainsKey(itemTypeData.Value.excludedTypesIds[a])) {
						cType.excludedTypes[a] = allCustomizationItemTypes[itemTypeData.Value.excludedTypesIds[a]];
					}
					else {
						cType.excludedTypes[a] = null;
					}
				}
			}

			if(itemTypeData.Value.unequipFallback >= 0) {
				if(allCustomizationItems.ContainsKey(itemTypeData.Value.unequipFallback)) {
					cType.unequipFallback = allCustomizationItems[itemTypeData.Value.unequipFallback];
				}
				else {
					cType.unequipFallback = null;
				}
			}
		}
	}

	private void CrossReferenceItemGroups(Dictionary<int, CustomizationItemGroupJsonData> groupsData) {

		foreach(KeyValuePair<int, CustomizationItemGroupJsonData> itemGroupData in groupsData) {
			CustomizationItemGroup cGroup = allCustomizationItemGroups[itemGroupData.Key];

			// defaultItemId is nullable; a null or unknown id leaves the group without a default.
			if(itemGroupData.Value.defaultItemId != null && allCustomizationItems.ContainsKey((int) itemGroupData.Value.defaultItemId)) {
				cGroup.defaultItem = allCustomizationItems[(int) itemGroupData.Value.defaultItemId];
			}
			else {
				cGroup.defaultItem = null;
			}
		}
	}

	/// <summary>
	/// A numeric search keeps items whose id starts with the normalized number: "007" parses to 7
	/// and keeps ids 7, 70 and 712. Any other text keeps items whose tag contains it, lower-casing
	/// both sides when caseSensitive is false. The list is filtered in place, back to front.
	/// </summary>
	private void FilterItemListBySearchString(List<CustomizationItemData> list, string searchString, bool caseSensitive = true) {

		searchString = searchString.Trim();

		if(!caseSensitive) {
			searchString = searchString.ToLower();
		}

		int number;
		if(int.TryParse(searchString, out number)) {
			searchString = number.ToString();
			for(int a = list.Count - 1; a >= 0; a--) {
				if(!list[a].id.ToString().StartsWith(searchString)) {
					list.RemoveAt(a);
				}
			}
		}
		else {
			for(int a = list.Count - 1; a >= 0; a--) {
				if((!caseSensitive && !list[a].tag.ToLower().Contains(searchString)) || (caseSensitive && !list[a].tag.Contains(searchString))) {
					list.RemoveAt(a);
				}
			}
		}
	}

	/// <summary>
	/// Sort order: alwaysOnTop items first, then higher rarity value, then higher sortingOrderInUi,
	/// then higher id. Of two normal items with sort orders 5 and 2, the one with 5 comes first.
	/// </summary>
	private void SortDataForUI(List<CustomizationItemData> dataList) {
		
		dataList.Sort(delegate(CustomizationItemData x, CustomizationItemData y) {
			
			if(x.alwaysOnTop && !y.alwaysOnTop) {
				return -1;
			}
			if(y.alwaysOnTop && !x.alwaysOnTop) {
				return 1;
			}

			if(x.rarity == y.rarity) {
				if(y.sortingOrderInUi == x.sortingOrderInUi) {
					return y.id.CompareTo(x.id);
				}
				return y.sortingOrderInUi.CompareTo(x.sortingOrderInUi);
			}
			return ((int) y.rarity).CompareTo((int) x.rarity);
		});
	}

	public void RequestLoadPackage(int customizationItemId) {
		
		if(allCustomizationItems.ContainsKey(customizationItemId)) {
			
			CustomizationItemData customizationItem = allCustomizationItems[customizationItemId];

			// Asks the downloads manager to load the item's package into RAM; unknown ids do
			// nothing.
			CustomizationDownloadsManager.Get().SetRequestLoadInRam(customizationItem.package, true);
		}
	}

	public void RequestLoadPackages(List<int> customizationItemIds) {
		
		List<string> requestedPackages = new List<string>();

		// Packages are deduplicated, so several items from one bundle produce a single request;
		// unknown ids are skipped.
		for(int a = 0; a < customizationItemIds.Count; a++) {
			if(allCustomizationItems.ContainsKey(customizationItemIds[a])) {
				CustomizationItemData customizationItem = allCustomizationItems[customizationItemIds[a]];
				
				if(!requestedPackages.Contains(customizationItem.package)) {
					requestedPackages.Add(customizationItem.package);
				}
			}
		}

		CustomizationDownloadsManager.Get().SetRequestsLoadInRam(requestedPackages, true);

	}

	public void RequestLoadPackages(List<string> packageNames) {
		
		CustomizationDownloadsManager.Get().SetRequestsLoadInRam(packageNames, true);
	}

	public Dictionary<string,BallCustomizationModelSO> GetAllBallsByTag() {
		return allBallsByTag;
	}

	public BallCustomizationModelSO getBallCustomizationModel( string tag ) {
		// The tag is lower-cased to match the dictionary keys; returns null when the ball is not
		// loaded.
		if( allBallsByTag.ContainsKey(tag.ToLower()) ) {
			return allBallsByTag[tag.ToLower()];
		}
		return null;
	}

	public BallCustomizationModelSO getBallCustomizationModelFallBack(BallJsonData BallData ){

		/// NOTE
		/// This method behavior was changed to prevent a Parameters insecurity with some BallName.
		/// Il's possible that a gameServer will send a ball not already loaded.
		/// The previous version returned a Null Ball that generate a Crash on specific scenario.


		BallCustomizationModelSO _ball = null;
		if( allBallsByTag.ContainsKey(BallData.TagToLower()) ) {
			_ball = allBallsByTag[BallData.TagToLower()];
		}


		// A missing ball is replaced by the fallback ball that BallsManager names for its
		// category. The fallback tag is read with the indexer, so that ball must be present in
		// allBallsByTag.
		if(_ball == null) {
			int _ballID = 5000;

			if(BallData.category == BallJsonData.BallCategory.common) {
				_ballID = BallsManager.Get().kFallbackCommonBallID;
			}
			if(BallData.category == BallJsonData.BallCategory.premium) {
				_ballID = BallsManager.Get().kFallbackPremiumBallID;
			}
			if(BallData.category == BallJsonData.BallCategory.vip) {
				_ballID = BallsManager.Get().kFallbackVipBallID;
			}
			if(BallData.category == BallJsonData.BallCategory.legendary) {
				_ballID = BallsManager.Get().kFallbackLegendBallID;
			}

			string _ballTag = BallsManager.Get().GetBallJsonData(_ballID).TagToLower();

			_ball = allBallsByTag[_ballTag];
		}


		return _ball;
	}

	public bool TryGetBallCustomizationModelFallBack( BallJsonData BallData, out BallCustomizationModelSO result ){

		result = null;
		// Returns false when the fallback ball was substituted, while result still holds that
		// fallback.
		bool success = true;

		if( allBallsByTag.ContainsKey(BallData.TagToLower()) ) {
			result = allBallsByTag[BallData.TagToLower()];
		}

		if(result == null) {
			success = false;
			int _ballID = 5000;

			if(BallData.category == BallJsonData.BallCategory.common) {
				_ballID = BallsManager.Get().kFallbackCommonBallID;
			}
			if(BallData.category == BallJsonData.BallCategory.premium) {
				_ballID = BallsManager.Get().kFallbackPremiumBallID;
			}
			if(BallData.category == BallJsonData.BallCategory.vip) {
				_ballID = BallsManager.Get().kFallbackVipBallID;
			}
			if(BallData.category == BallJsonData.BallCategory.legendary) {
				_ballID = BallsManager.Get().kFallbackLegendBallID;
			}

			string _ballTag = BallsManager.Get().GetBallJsonData(_ballID).Tag;

			result = allBallsByTag[_ballTag.ToLower()];
		}

		return success;
	}



	/// <summary>
	/// Priority value this listener reports to the downloads manager.
	/// </summary>
	public int GetPriority() {
		return 0;
	}

	public void OnRequestReceived() {
	}

	public void OnPackageDownloadStarted(string packageName) {
	}

	public void OnPackageDownloadEnded(string packageName, string error) {
	}

	public void OnPackageLoadFromCacheStarted(string packageName) {
	}

	public void OnPackageLoadFromCacheEnded(string packageName) {
	}

	public void OnPackageLoadInRAMStarted(string packageName) {
	}

	public void OnPackageLoadInRAMEnded(string packageName) {
		
		// Attaches everything queued so far, not just the models of the named package.
		InitLoadedItems();
		
	}

	public void OnPackageUnloadFromRAM(string packageName){
		// Notifies handlers and then detaches the models of the unloaded package.
		ClearUnloadedItems(packageName);
	}

	public void OnCurrentRequestsCompleted(bool newContentDownloaded) {
	}

	public void OnUpdateContentAllowed() {
	}
}
