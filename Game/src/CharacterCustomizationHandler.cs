/*
 * Keeps one character's outfit in step with its scene: each item's model is resolved to named
 * child objects, items are put on and taken off under type, kit and fallback rules, and render
 * textures on the clothing are repainted with image and text blits. Initialize builds the lookup
 * tables from the manager's item list, and names not found yet wait in a pending map until
 * AttachNewMeshes adds matching meshes. Equip and unequip changes run between InitializeSession,
 * which snapshots equipped ids and enabled rules, and FinalizeSession, which settles needed,
 * excluded and alternative objects and fallbacks, then diffs the rules. The diff fills a
 * priority-sorted queue that UpdateBlits drains either at once or from Update within a time
 * budget, and finally copies finished materials to sharing objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using DALTETEC.Core;

/// <summary>
/// Keeps one character's clothing and accessories in step with its scene objects. Equipping runs
/// inside a session: InitializeSession snapshots the state and FinalizeSession settles fallbacks,
/// needed and excluded objects, alternative objects and painted textures against that snapshot.
/// </summary>
public class CharacterCustomizationHandler : MonoBehaviour
{
    /// <summary>
    /// When the count of material instances swapped in by ApplyAppearances passes this value,
    /// FinalizeSession resets the counter and asks for unused assets to be unloaded.
    /// </summary>
    public static readonly int MATERIAL_INST_MAX = 5;
    /// <summary>
    /// This counter is static, so every handler in the scene adds to the same count and any of them
    /// can trigger the unload.
    /// </summary>
    public static int MATERIAL_INST = 0;

    /// <summary>
    /// Raised at the end of each Initialize call that finds a manager, with this handler as sender
    /// and null arguments. A call that returns early for lack of a manager raises nothing, and
    /// ConfigureNewItems raises it only when it falls back to a full Initialize.
    /// </summary>
    public event EventHandler OnInitializationFinished;
    
    /// <summary>
    /// IsEquippable(CustomizationItemData) tests these in a fixed order and returns the first that
    /// applies. EquipInternal rejects Error, NotInTheory, AlreadyEquipped and
    /// IncompatibleWithOfficialKit outright. For NotInRam, NotInCache and
    /// NotCompatibleWithClientVersion it tries a default item instead.
    /// </summary>
    public enum EquippableStateReason
    {
        /// <summary>
        /// Returned when the handler is not ready, when an id resolves to no item, or when the
        /// item's model has no scene references built for it.
        /// </summary>
        Error,
        /// <summary>
        /// A null item, or one whose availableForCharacters shares no bit with ThisCharacter.
        /// </summary>
        NotInTheory,
        /// <summary>
        /// The client version is below minClientVersion, or above a maxClientVersion that is
        /// greater than zero.
        /// </summary>
        NotCompatibleWithClientVersion,
        /// <summary>
        /// The item's modelInCache flag is false. EquipInternal remembers such an item for loading
        /// and wears its default meanwhile.
        /// </summary>
        NotInCache,
        /// <summary>
        /// The item is cached but its model reference is null. It is handled like NotInCache.
        /// </summary>
        NotInRam,
        /// <summary>
        /// The item's id is already in equippedItems. This is tested only after every model check
        /// has passed.
        /// </summary>
        AlreadyEquipped,
        /// <summary>
        /// The item is flagged unavailableIfOfficialKitEquipped while some equipped item belongs to
        /// an official kit.
        /// </summary>
        IncompatibleWithOfficialKit,
        Equippable,
    }

    /// <summary>
    /// Bit mask tested with a bitwise AND against each item's availableForCharacters. Any shared
    /// bit makes an item usable for this character, so a value of zero admits no item at all.
    /// </summary>
    public CharacterFilterFlag ThisCharacter;

    /// <summary>
    /// Receives the queued meshes in AttachNewMeshes. While it is null, meshes stay in the queue
    /// and nothing waiting on their names is resolved.
    /// </summary>
    public JointParentSetter jointParentSetter;

    /// <summary>
    /// When true, SetEquippedItems and SetEquippedItemsAndWriteInstances leave their queued blits
    /// for Update to draw over later frames. When false, they draw everything before returning.
    /// Single equips and unequips always draw at once, whatever this says.
    /// </summary>
    public bool allowDelayedBlitting = true;
    /// <summary>
    /// Gates EvaluateTempFallbacksForOfficialKits in FinalizeSession. With it off, kit swaps no
    /// longer record or forget fallbacks, but entries already in tempFallbacks, including those
    /// from SetTempFallbackDictionary, are still used by CheckTypesFallbacks.
    /// </summary>
    public bool EnableTempFallbacks = true;
    /// <summary>
    /// Draws the text of text rules into render textures. When it is null, BlitInstance still draws
    /// the images but skips every text.
    /// </summary>
    public TextToTexture textToTextureUtility;

    /// <summary>
    /// Values handed to the render texture generator, picked by each rule's
    /// renderTextureGeneratorGroupId after clamping into range. It must hold at least one entry
    /// before BlitInstance first has to create a render texture.
    /// </summary>
    public List<string> renderTextureGeneratorGroups;
    /// <summary>
    /// Blit rules whose ruleGroupId appears here are never enabled by EquipModel. Null disables no
    /// group. A change here affects only models equipped afterwards, since rules already enabled
    /// stay enabled.
    /// </summary>
    public List<int> disabledRuleGroups;

    /// <summary>
    /// When set, Initialize equips a random set for ThisCharacter with no bot level, through the
    /// same path as RandomEquip.
    /// </summary>
    public bool randomEquipAtStart;

    public bool enableDebug;

    public Texture2D TextureToChange;
    public Texture2D[] PossibleTextures;

    /// <summary>
    /// Optional. GetHead3DPosition reads its world position and returns the world origin when it is
    /// not set.
    /// </summary>
    public Transform endHeadPoint;

    /// <summary>
    /// Set by Initialize before its tables are built. Most public methods return a not-ready value
    /// while it is false.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// Cleared by the first FinalizeSession of any kind. PreloadDefaultItems acts only while it is
    /// still true.
    /// </summary>
    private bool neverEquippedAnything = true;
    
    /// <summary>
    /// Resolved once per Initialize from the client version constant, then compared with each
    /// item's min and max client version.
    /// </summary>
    private int clientVersion;
    private CharacterCustomizationManager myManager;

    /// <summary>
    /// Maps each model used by this character's items to its resolved scene objects. Being a key is
    /// what makes a model equippable here. Keys are added by Initialize and ConfigureNewItems and
    /// are never removed, so one entry serves every item that shares the model.
    /// </summary>
    private Dictionary<CharacterCustomizationModelSO, CharacterCustomizationModelInGame> modelDataToInGameReferences;
    /// <summary>
    /// For each blit rule, one target object per entry of the rule's blitInstances, in the same
    /// order, with null for a target not found yet. The value is null when the rule has no
    /// instances.
    /// </summary>
    private Dictionary<CharacterCustomizationModelSO.BlitRule, List<GameObject>> blitRuleToBlitInstancesGOs;
    /// <summary>
    /// The target object of each anchor rule. A rule whose target was missing has no key until
    /// UpdateCharacterCustomizationModelInGame finds it and adds one.
    /// </summary>
    private Dictionary<CharacterCustomizationModelSO.PositionAnchorRule, GameObject> positionAnchorRuleToBlitInstanceGOs;
    /// <summary>
    /// Child object names that were not found yet, each with the items waiting on them.
    /// AttachNewMeshes consumes entries whose key matches the name of an attached mesh.
    /// </summary>
    private Dictionary<string, List<CustomizationItemData>> pendingObjectInGameReferences;
    /// <summary>
    /// Ids currently shown, in the order they were equipped. Kit pieces and needed items pulled in
    /// by another item come before that item.
    /// </summary>
    private List<int> equippedItems;
    /// <summary>
    /// Copy of equippedItems taken by InitializeSession. FinalizeSession compares it with the
    /// current list to find removed items and the non-kit items that a kit replaced.
    /// </summary>
    private List<int> lastEquippedItems;
    /// <summary>
    /// Ids requested while their model was not cached or not loaded. FinalizeSession asks the
    /// manager to load their packages, and ConfigureNewItems puts each one on in place of its
    /// default when it arrives.
    /// </summary>
    private List<int> shouldHaveEquippedItems;
    /// <summary>
    /// For each equipped id, the objects its chosen excluded alternative hid in the last pass, kept
    /// so they can be shown again once that item is gone.
    /// </summary>
    private Dictionary<int, List<GameObject>> equippedItemsExcludedObjects;
    /// <summary>
    /// Texts that text rules reference by index through writeInstanceRef. BlitInstance draws them
    /// upper-cased.
    /// </summary>
    private List<string> writeInstances;
    /// <summary>
    /// Blit rules of the equipped models, without duplicates. EquipModel and UnequipModel change it
    /// at once, while the textures change only when the diff runs.
    /// </summary>
    private List<CharacterCustomizationModelSO.BlitRule> currentlyEnabledBlitRules;
    /// <summary>
    /// Snapshot taken at session start. The diff in UpdateBlitsPreparation compares it with the
    /// enabled list to find added and removed rules.
    /// </summary>
    private List<CharacterCustomizationModelSO.BlitRule> lastEnabledBlitRules;
    /// <summary>
    /// Rules from the snapshot that drew onto a material slot replaced during this session.
    /// UpdateBlitsPreparation keeps those still enabled and then clears this list.
    /// </summary>
    private List<CharacterCustomizationModelSO.BlitRule> possiblyClashingBlitRules;
    /// <summary>
    /// Anchor rules of the equipped models, without duplicates. A tag rule draws only on targets of
    /// anchors found in this list.
    /// </summary>
    private List<CharacterCustomizationModelSO.PositionAnchorRule> currentlyEnabledPositionAnchorRules;
    /// <summary>
    /// Snapshot of the enabled anchor rules taken at session start, compared with the current list
    /// to find anchors that came or went.
    /// </summary>
    private List<CharacterCustomizationModelSO.PositionAnchorRule> lastEnabledPositionAnchorRules;
    /// <summary>
    /// Every registered anchor rule grouped by tag, whether its model is equipped or not. Lookups
    /// through it also check the enabled anchor list.
    /// </summary>
    private Dictionary<string, List<CharacterCustomizationModelSO.PositionAnchorRule>> positionAnchorRuleByRuleTag;
    /// <summary>
    /// For each renderer and material slot, the texture property names holding render textures that
    /// BlitInstance created, so ApplyAppearances can release them along with the slot's old
    /// material.
    /// </summary>
    private Dictionary<Renderer, Dictionary<int, List<string>>> instantiatedRenderTextures;
    /// <summary>
    /// Null until SaveTempState runs. Awake and OnDestroy reset it.
    /// </summary>
    private SavedState tmpSavedState;
    /// <summary>
    /// For each type, an item that CheckTypesFallbacks prefers over the type's unequipFallback. It
    /// is filled by kit swaps or by SetTempFallbackDictionary, and it survives a repeated
    /// Initialize.
    /// </summary>
    private Dictionary<CustomizationItemType, CustomizationItemData> tempFallbacks;

    /// <summary>
    /// Meshes waiting for AttachNewMeshes. They are cleared only after they have been handed to the
    /// jointParentSetter.
    /// </summary>
    private List<AttachableMesh> meshesToAttach;

    /// <summary>
    /// Exposed live through GetWeatherAffectedMaterials. ApplyAppearances adds or extends entries,
    /// and UnequipModel drops an entry once no model requests it.
    /// </summary>
    private List<WeatherAffectedMaterialData> currentlyEquippedWeatherAffectdMaterials;

    /// <summary>
    /// Keyed by model name, the temporary objects that model turned on. Two models with the same
    /// name would share one entry, so unequipping either one hides the objects of both.
    /// </summary>
    private Dictionary<string, List<GameObject>> activatedTemporaryObjects;

    /// <summary>
    /// One entry per renderer and material slot whose appearance is weather affected. Several
    /// models can share one entry, and it is dropped only when its last requestor is unequipped.
    /// </summary>
    public class WeatherAffectedMaterialData
    {
        public List<CharacterCustomizationModelSO> requestors;
        public Renderer renderer;
        /// <summary>
        /// Index into renderer.materials for the slot this entry follows.
        /// </summary>
        public int materialIdx;
        public WeatherManager.WeatherType currentType;
        /// <summary>
        /// Neither constructor sets it, so HasDefaultParam returns false until it is assigned.
        /// </summary>
        public List<WeatherManager.MaterialParam> defaultMaterialParams;

        /// <summary>
        /// Leaves renderer, materialIdx and defaultMaterialParams at their defaults. Only the
        /// requestor list and the weather fields are set.
        /// </summary>
        public WeatherAffectedMaterialData()
        {
            requestors = new List<CharacterCustomizationModelSO>();
            currentType = WeatherManager.WeatherType.Sunny;
            defaultWeatherVariationsCategory = null;
            customWeatherVariations = null;
        }

        /// <summary>
        /// Starts with the requesting model already in the list, so HasRequestors is true from the
        /// start.
        /// </summary>
        public WeatherAffectedMaterialData(CharacterCustomizationModelSO requestor, Renderer renderer, int materialIdx)
        {
            requestors = new List<CharacterCustomizationModelSO>();
            requestors.Add(requestor);
            this.renderer = renderer;
            this.materialIdx = materialIdx;
            currentType = WeatherManager.WeatherType.Sunny;
            defaultWeatherVariationsCategory = null;
            customWeatherVariations = null;
        }

        /// <summary>
        /// ApplyAppearances fills one of these two fields per appearance. A later appearance for
        /// the same slot can fill the other one, so both can end up set.
        /// </summary>
        public string defaultWeatherVariationsCategory;
        public List<WeatherManager.MaterialVariation> customWeatherVariations;

        /// <summary>
        /// Returns the params of the first variation that matches the weather. Returns null when
        /// there are no custom variations or none matches.
        /// </summary>
        public List<WeatherManager.MaterialParam> GetParamsForWeather(WeatherManager.WeatherType weather)
        {
            if (customWeatherVariations == null)
            {
                return null;
            }

            foreach (WeatherManager.MaterialVariation variation in customWeatherVariations)
            {
                // Variations are tested in list order, so for a weather listed twice only the
                // first entry is ever read.
                if (variation.weatherType == weather)
                {
                    return variation.materialParams;
                }
            }

            return null;
        }

        /// <summary>
        /// AlphaCutOff and ShaderWithTexture params match on type alone, whatever the paramId.
        /// Every other type must match both type and id.
        /// </summary>
        public bool HasDefaultParam(WeatherManager.ParamType paramType, string paramId)
        {
            if (defaultMaterialParams == null)
            {
                return false;
            }

            // The loop returns on the first param that matches, so the order of
            // defaultMaterialParams never changes the answer.
            foreach (WeatherManager.MaterialParam param in defaultMaterialParams)
            {
                if (param.paramType == WeatherManager.ParamType.AlphaCutOff && paramType == param.paramType)
                {
                    return true;
                }

                if (param.paramType == WeatherManager.ParamType.ShaderWithTexture && param.paramType == paramType)
                {
                    return true;
                }

                if (param.paramType == paramType && param.paramId == paramId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Requestors are never duplicated, so a single RemoveRequestor always drops a model
        /// completely.
        /// </summary>
        public void AddRequestor(CharacterCustomizationModelSO requestor)
        {
            if (requestors.Contains(requestor))
            {
                return;
            }

            requestors.Add(requestor);
        }

        public bool HasRequestor(CharacterCustomizationModelSO requestor)
        {
            return requestors.Contains(requestor);
        }

        public void RemoveRequestor(CharacterCustomizationModelSO requestor)
        {
            if (!requestors.Contains(requestor))
            {
                return;
            }

            requestors.Remove(requestor);
        }

        public bool HasRequestors()
        {
            return requestors.Count > 0;
        }
    }

    /// <summary>
    /// Copy of the equipped ids and written texts, kept so they can be put back later.
    /// </summary>
    private class SavedState
    {
        /// <summary>
        /// SaveTempState creates both lists together and clears them, instead of replacing them, on
        /// later saves.
        /// </summary>
        public List<int> equippedItems;
        public List<string> writeInstances;
    }

    /// <summary>
    /// One blit onto one target object, with the rect and material values already resolved from its
    /// rule. discardPrevious makes the blit replace the texture contents instead of drawing over
    /// them.
    /// </summary>
    class BlitInstanceData
    {
        public GameObject go;
        public int destMaterialIdx;
        public string destMaterialTextureName;
        public int renderTextureMinSquare;
        public int renderTextureGeneratorGroupId;
        public Rect? destRect;
        public Rect? srcRect;
        public Material blitMaterial;
        public Texture2D blitTexture;
        public Color tint;
        public Color specular;
        public List<CharacterCustomizationModelSO.BlitRule.CustomParameter> customParameters;
        public bool discardPrevious;

        /// <summary>
        /// Index into writeInstances, or null for a rule that draws no text.
        /// </summary>
        public int? refWriteInstance;
        public TextToTexture.TextRenderPosition textPosition;
        public TextToTexture.TextRenderDefinition textDefinition;
        /// <summary>
        /// Kept so that RestoreBlitTexture can reset blitTexture to the rule's own texture.
        /// </summary>
        private CharacterCustomizationModelSO.BlitRule blitRule;

        /// <summary>
        /// blitRule is passed by ref, but the constructor only copies the reference into the field
        /// and never assigns to the parameter, so the caller's variable is left as it was.
        /// </summary>
        public BlitInstanceData(GameObject go, int destMaterialIdx, string destMaterialTextureName, int renderTextureMinSquare, int renderTextureGeneratorGroupId, Rect? destRect, Rect? srcRect, Material blitMaterial, Texture2D blitTexture, Color tint, Color specular, List<CharacterCustomizationModelSO.BlitRule.CustomParameter> customParameters, bool discardPrevious, int? refWriteInstance, TextToTexture.TextRenderPosition textPosition, TextToTexture.TextRenderDefinition textDefinition, ref CharacterCustomizationModelSO.BlitRule blitRule)
        {
            this.go = go;
            this.destMaterialIdx = destMaterialIdx;
            this.destMaterialTextureName = destMaterialTextureName;
            this.renderTextureMinSquare = renderTextureMinSquare;
            this.renderTextureGeneratorGroupId = renderTextureGeneratorGroupId;
            this.destRect = destRect;
            this.srcRect = srcRect;
            this.blitMaterial = blitMaterial;
            this.blitTexture = blitTexture;
            this.tint = tint;
            this.specular = specular;
            this.customParameters = customParameters;
            this.discardPrevious = discardPrevious;
            this.refWriteInstance = refWriteInstance;
            this.textPosition = textPosition;
            this.textDefinition = textDefinition;
            this.blitRule = blitRule;
        }

        /// <summary>
        /// Puts the rule's own texture back. It has no effect when the rule or its texture is null.
        /// </summary>
        public void RestoreBlitTexture()
        {
            if (blitRule != null && blitRule.blitTexture != null)
            {
                blitTexture = blitRule.blitTexture;
            }
        }
    }

    /// <summary>
    /// Rules waiting to be drawn, sorted by blitPriority. blitsToBeAddedIdx is the next one to
    /// draw, so the queue can be drained over several frames.
    /// </summary>
    private List<CharacterCustomizationModelSO.BlitRule> blitsToBeAdded = new List<CharacterCustomizationModelSO.BlitRule>();
    private int blitsToBeAddedIdx;
    /// <summary>
    /// Adds up drawing time across rules in delayed mode. It is reset only when a pause starts, so
    /// several short rules can add up to one pause.
    /// </summary>
    private Stopwatch sw = new Stopwatch();
    /// <summary>
    /// Seconds left before delayed blitting resumes. Time.deltaTime is subtracted from it each
    /// frame.
    /// </summary>
    private float timeToWait = 0f;

    /// <summary>
    /// Subscribes to the manager. Most public calls do nothing until Initialize has run.
    /// </summary>
    private void Awake()
    {
        initialized = false;
        neverEquippedAnything = true;
        tmpSavedState = null;
        // Subscribing hands this handler to the manager. When no manager exists, myManager stays
        // null and Initialize returns without doing anything.
        myManager = Manager<CharacterCustomizationManager>.Get();
        if (myManager != null)
        {
            myManager.Subscribe(this);
        }
    }

    /// <summary>
    /// Drains the blit queue a little at a time, within a per-frame time budget.
    /// </summary>
    void Update()
    {
        // Passing true draws nothing while timeToWait is still positive, and it leaves an empty
        // queue untouched, so no material copy runs from Update when nothing is pending.
        UpdateBlits(true);
    }
    
    void OnDestroy()
    {
        tmpSavedState = null;
        // The manager is fetched again here, so unsubscribing does not depend on Awake having
        // found one.
        myManager = Manager<CharacterCustomizationManager>.Get();
        if (myManager != null)
        {
            myManager.Unsubscribe(this);
        }
    }

    public Vector3 GetHead3DPosition()
    {
        if (endHeadPoint == null)
        {
            return Vector3.zero;
        }

        return endHeadPoint.position;
    }

    /// <summary>
    /// Without a manager this returns early and initialized stays false. Every public method then
    /// returns its not-ready value.
    /// </summary>
    public void Initialize()
    {
        if (myManager == null)
        {
            return;
        }
        
        // Set before the lookups below, because RandomEquip and the equip paths check it.
        initialized = true;

        // Read once here. Every version check uses this value until Initialize runs again.
        clientVersion = ConfigurationManager.Instance.GetClientVersionId(ServerConnection.CLIENT_VERSION);

        // Each call replaces these tables with empty ones, so running Initialize again drops the
        // recorded equipped ids and rules, while scene objects keep their current active state.
        modelDataToInGameReferences = new Dictionary<CharacterCustomizationModelSO, CharacterCustomizationModelInGame>();
        blitRuleToBlitInstancesGOs = new Dictionary<CharacterCustomizationModelSO.BlitRule, List<GameObject>>();
        positionAnchorRuleToBlitInstanceGOs = new Dictionary<CharacterCustomizationModelSO.PositionAnchorRule, GameObject>();
        pendingObjectInGameReferences = new Dictionary<string, List<CustomizationItemData>>();
        equippedItems = new List<int>();
        lastEquippedItems = new List<int>();
        shouldHaveEquippedItems = new List<int>();
        equippedItemsExcludedObjects = new Dictionary<int, List<GameObject>>();
        currentlyEnabledBlitRules = new List<CharacterCustomizationModelSO.BlitRule>();
        lastEnabledBlitRules = new List<CharacterCustomizationModelSO.BlitRule>();
        possiblyClashingBlitRules = new List<CharacterCustomizationModelSO.BlitRule>();
        currentlyEnabledPositionAnchorRules = new List<CharacterCustomizationModelSO.PositionAnchorRule>();
        lastEnabledPositionAnchorRules = new List<CharacterCustomizationModelSO.PositionAnchorRule>();
        positionAnchorRuleByRuleTag = new Dictionary<string, List<CharacterCustomizationModelSO.PositionAnchorRule>>();
        instantiatedRenderTextures = new Dictionary<Renderer, Dictionary<int, List<string>>>();
        writeInstances = new List<string>();

        // tempFallbacks and meshesToAttach are created only when missing, so fallbacks and queued
        // meshes set before a repeated Initialize are kept.
        if (tempFallbacks == null)
        {
            tempFallbacks = new Dictionary<CustomizationItemType, CustomizationItemData>();
        }
        if (meshesToAttach == null)
        {
            meshesToAttach = new List<AttachableMesh>();
        }
        // New meshes are attached before any lookup, so children they add can be found by name.
        // The pending list they would resolve is still empty at this point.
        AttachNewMeshes();
        currentlyEquippedWeatherAffectdMaterials = new List<WeatherAffectedMaterialData>();
        activatedTemporaryObjects = new Dictionary<string, List<GameObject>>();

        // Every id in the manager's full list is expected to resolve to an item, because cid is
        // read right away.
        List<int> ids = myManager.GetCustomizationItemIds();
        for (int i = 0; i < ids.Count; i++)
        {
            CustomizationItemData cid = myManager.GetCustomizationItem(ids[i]);
            // Only items for this character that have a model get scene references. Several items
            // can share one model, and that model is resolved only once.
            if ((cid.availableForCharacters & ThisCharacter) == 0 || cid.model == null) { continue; }
            if (modelDataToInGameReferences.ContainsKey(cid.model)) { continue; }

            CharacterCustomizationModelInGame modelInGame = GenerateCharacterCustomizationModelInGame(cid);
            modelDataToInGameReferences.Add(cid.model, modelInGame);
        }
        
        // The initialized event fires after any random outfit, so listeners see the final equipped
        // set.
        if (randomEquipAtStart)
        {
            RandomEquip();
        }

        if (OnInitializationFinished != null)
        {
            OnInitializationFinished.Invoke(this, null);
        }
    }

    /// <summary>
    /// Called when more items become loadable. Before initialization it runs the full Initialize,
    /// which already covers every known id.
    /// </summary>
    public void ConfigureNewItems(List<int> newItemsIds)
    {
        if (!initialized)
        {
            Initialize();
            return;
        }
        
        // Meshes queued since the last call are attached first, so the lookups below can find
        // their children and the items waiting on them get their slots filled.
        AttachNewMeshes();

        // Uses the same filter as Initialize. An item is skipped when it shares no character bit,
        // has no model, or shares a model that already has references.
        for (int q = 0; q < newItemsIds.Count; q++)
        {
            CustomizationItemData cid = myManager.GetCustomizationItem(newItemsIds[q]);
            if ((cid.availableForCharacters & ThisCharacter) == 0 || cid.model == null) { continue; }
            if (modelDataToInGameReferences.ContainsKey(cid.model)) { continue; }

            CharacterCustomizationModelInGame modelInGame = GenerateCharacterCustomizationModelInGame(cid);
            modelDataToInGameReferences.Add(cid.model, modelInGame);
        }

        // Changes are gathered in newEquippedItems and applied together below, so at most one
        // session and one redraw follow however many items arrived.
        List<int> newEquippedItems = equippedItems.SoftClone();
        bool needsRefresh = false;

        // Items asked for while still loading were stood in for by their default item. Now that
        // they are loaded, they replace that default in a single refresh.
        for (int q = 0; q < newItemsIds.Count; q++)
        {
            if (shouldHaveEquippedItems.Contains(newItemsIds[q]))
            {
                CustomizationItemData cid = myManager.GetCustomizationItem(newItemsIds[q]);

                // Same lookup order as EquipInternal: the item's own default first, then its
                // group's default. For example, for an item with no default of its own whose group
                // default is id 12, id 12 is taken out of the list before the item goes in.
                CustomizationItemData defaultItem = null;
                if (cid.defaultItem != null)
                {
                    defaultItem = cid.defaultItem;
                }
                else if (cid.group != null && cid.group.defaultItem != null)
                {
                    defaultItem = cid.group.defaultItem;
                }

                if (defaultItem != null && newEquippedItems.Contains(defaultItem.id))
                {
                    newEquippedItems.Remove(defaultItem.id);
                }

                // The arrived item is appended even when no default was being worn, so it goes on
                // at the refresh whatever stood in for it.
                newEquippedItems.Add(cid.id);
                shouldHaveEquippedItems.Remove(cid.id);

                needsRefresh = true;
            }
        }

        if (needsRefresh)
        {
            // Copies are passed because SetEquippedItemsAndWriteInstances clears its own lists
            // before reading the arguments.
            SetEquippedItemsAndWriteInstances(newEquippedItems, writeInstances.SoftClone());
        }
    }

    /// <summary>
    /// Unequips every equipped item of the package, one at a time, each in its own session.
    /// </summary>
    public void UnloadItems(string packageName)
    {
        if (!initialized)
        {
            return;
        }

        // A null list unequips nothing and opens no session.
        List<CustomizationItemData> itemsToUnload = myManager.GetCustomizationItemsByPackage(packageName);

        if (itemsToUnload == null)
        {
            return;
        }

        for (int i = 0; i < itemsToUnload.Count; i++)
        {
            // Each Unequip opens and finalizes its own session, so the textures are redrawn once
            // per item. A kit piece also takes the rest of its kit with it.
            if (equippedItems.Contains(itemsToUnload[i].id))
            {
                Unequip(itemsToUnload[i].id);
            }
        }
    }

    /// <summary>
    /// Needs a jointParentSetter. Without one the meshes stay queued for a later call. After
    /// attaching, every item waiting on a child with a mesh's name is looked up again, and its
    /// pending entry is dropped.
    /// </summary>
    private void AttachNewMeshes()
    {
        if (meshesToAttach != null && meshesToAttach.Count > 0 && jointParentSetter != null)
        {
            jointParentSetter.InstantiateAndAttachChildren(meshesToAttach);
            
            if (pendingObjectInGameReferences != null)
            {
                for (int i = 0; i < meshesToAttach.Count; i++)
                {
                    // Matching is by the mesh's name, which is the same key
                    // GenerateCharacterCustomizationModelInGame used when a child was missing.
                    if (meshesToAttach[i] != null && pendingObjectInGameReferences.ContainsKey(meshesToAttach[i].name))
                    {
                        List<CustomizationItemData> reference = pendingObjectInGameReferences[meshesToAttach[i].name];
                        for (int j = 0; j < reference.Count; j++)
                        {
                            // The waiting item is refreshed in full. Apart from alternative
                            // objects, which match only the given name, every slot of its model
                            // that is still null is searched again.
                            UpdateCharacterCustomizationModelInGame(reference[j], meshesToAttach[i].name);
                        }

                        // The entry is removed whether or not every slot was filled.
                        pendingObjectInGameReferences.Remove(meshesToAttach[i].name);
                    }
                }
            }

            // Cleared only inside this branch, so without a jointParentSetter the queue keeps
            // every mesh across calls.
            meshesToAttach.Clear();
        }
    }

    /// <summary>
    /// Looks up, by name under this object, every scene object a model refers to. A name that is
    /// not found yet still gets a null slot, so each list stays index-aligned with the model's own
    /// lists. The name is also queued in pendingObjectInGameReferences so that AttachNewMeshes can
    /// fill the slot later.
    /// </summary>
    private CharacterCustomizationModelInGame GenerateCharacterCustomizationModelInGame(CustomizationItemData cid)
    {
        CharacterCustomizationModelInGame modelInGame = new CharacterCustomizationModelInGame();
        
        Transform objectTransform;

        // An empty GOName leaves GO null and queues nothing.
        if (!string.IsNullOrEmpty(cid.model.GOName))
        {
            objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.GOName);
            if (objectTransform != null)
            {
                modelInGame.GO = objectTransform.gameObject;
            }
            else
            {
                // The item is queued under the missing name. Until the object is found, EquipModel
                // still succeeds but has no main object to show.
                DictionaryExtensions.AddElement(pendingObjectInGameReferences, cid.model.GOName, cid, true);
            }
        }

        // One relation per entry of alternativeGOs, in the same order, so
        // UpdateCharacterCustomizationModelInGame can index both lists with the same i.
        if (cid.model.alternativeGOs != null && cid.model.alternativeGOs.Count > 0)
        {
            modelInGame.alternativeGO = new List<CharacterCustomizationModelInGame.GameObjectsRelation>();
            for (int i = 0; i < cid.model.alternativeGOs.Count; i++)
            {
                CharacterCustomizationModelInGame.GameObjectsRelation alternativeGO = new CharacterCustomizationModelInGame.GameObjectsRelation();
                // Single is handled as OR over one condition, so it passes when that one object is
                // active.
                alternativeGO.conditionsAreInOR = cid.model.alternativeGOs[i].conditionRelation == CharacterCustomizationModelSO.GameObjectsRelation.ConditionRelation.Or || cid.model.alternativeGOs[i].conditionRelation == CharacterCustomizationModelSO.GameObjectsRelation.ConditionRelation.Single;
                alternativeGO.conditions = new List<GameObject>();
                // Single reads the one conditionName. Every other relation reads the
                // conditionNames list, with one slot per name.
                if (cid.model.alternativeGOs[i].conditionRelation == CharacterCustomizationModelSO.GameObjectsRelation.ConditionRelation.Single)
                {
                    objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.alternativeGOs[i].conditionName);
                    if (objectTransform != null)
                    {
                        alternativeGO.conditions.Add(objectTransform.gameObject);
                    }
                    else
                    {
                        alternativeGO.conditions.Add(null);
                        DictionaryExtensions.AddElement(pendingObjectInGameReferences, cid.model.alternativeGOs[i].conditionName, cid, true);
                    }
                }
                else
                {
                    for (int j = 0; j < cid.model.alternativeGOs[i].conditionNames.Count; j++)
                    {
                        objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.alternativeGOs[i].conditionNames[j]);
                        if (objectTransform != null)
                        {
                            alternativeGO.conditions.Add(objectTransform.gameObject);
                        }
                        else
                        {
                            alternativeGO.conditions.Add(null);
                            DictionaryExtensions.AddElement(pendingObjectInGameReferences, cid.model.alternativeGOs[i].conditionNames[j], cid, true);
                        }
                    }
                }

                // An empty GOName leaves GO null, and CheckAlternativeGOToUse then skips this
                // relation altogether.
                if (!string.IsNullOrEmpty(cid.model.alternativeGOs[i].GOName))
                {
                    objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.alternativeGOs[i].GOName);
                    if (objectTransform != null)
                    {
                        alternativeGO.GO = objectTransform.gameObject;
                    }
                    else
                    {
                        alternativeGO.GO = null;
                        DictionaryExtensions.AddElement(pendingObjectInGameReferences, cid.model.alternativeGOs[i].GOName, cid, true);
                    }
                }

                modelInGame.alternativeGO.Add(alternativeGO);
            }
        }

        // One slot per related spec. EquipModel pairs slot j with spec j's appearances.
        if (cid.model.RelatedModelSpecsList != null && cid.model.RelatedModelSpecsList.Count > 0)
        {
            modelInGame.relatedGOs = new List<GameObject>();
            for (int i = 0; i < cid.model.RelatedModelSpecsList.Count; i++)
            {
                objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.RelatedModelSpecsList[i].RelatedGOName);
                if (objectTransform != null)
                {
                    modelInGame.relatedGOs.Add(objectTransform.gameObject);
                }
                else
                {
                    modelInGame.relatedGOs.Add(null);
                    DictionaryExtensions.AddElement(pendingObjectInGameReferences, cid.model.RelatedModelSpecsList[i].RelatedGOName, cid, true);
                }
            }
        }

        // neededGOs[i] mirrors neededObjects[i].GONames. An entry with null GONames still gets an
        // empty list, so indexes stay aligned with the model's entries, and the excluded lists
        // below follow the same scheme.
        if (cid.model.neededObjects != null && cid.model.neededObjects.Count > 0)
        {
            modelInGame.neededGOs = new List<List<GameObject>>();
            for (int i = 0; i < cid.model.neededObjects.Count; i++)
            {
                modelInGame.neededGOs.Add(new List<GameObject>());
                if (cid.model.neededObjects[i].GONames != null)
                {
                    for (int j = 0; j < cid.model.neededObjects[i].GONames.Count; j++)
                    {
                        objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.neededObjects[i].GONames[j]);
                        if (objectTransform != null)
                        {
                            modelInGame.neededGOs[i].Add(objectTransform.gameObject);
                        }
                        else
                        {
                            modelInGame.neededGOs[i].Add(null);
                            DictionaryExtensions.AddElement(pendingObjectInGameReferences, cid.model.neededObjects[i].GONames[j], cid, true);
                        }
                    }
                }
            }
        }

        if (cid.model.excludedObjects != null && cid.model.excludedObjects.Count > 0)
        {
            modelInGame.excludedGOs = new List<List<GameObject>>();
            for (int i = 0; i < cid.model.excludedObjects.Count; i++)
            {
                modelInGame.excludedGOs.Add(new List<GameObject>());
                if (cid.model.excludedObjects[i].GONames != null)
                {
                    for (int j = 0; j < cid.model.excludedObjects[i].GONames.Count; j++)
                    {
                        objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.excludedObjects[i].GONames[j]);
                        if (objectTransform != null)
                        {
                            modelInGame.excludedGOs[i].Add(objectTransform.gameObject);
                        }
                        else
                        {
                            modelInGame.excludedGOs[i].Add(null);
                            DictionaryExtensions.AddElement(pendingObjectInGameReferences, cid.model.excludedObjects[i].GONames[j], cid, true);
                        }
                    }
                }
            }
        }

        // Temporary object names come from extra1 of the item, not from the model. When several
        // items share a model, the names of whichever item built the model first are the ones
        // used.
        if (cid.extra1 != null && cid.extra1.temporaryObjects != null && cid.extra1.temporaryObjects.Count > 0)
        {
            modelInGame.temporaryGOs = new List<GameObject>();
            for (int i = 0; i < cid.extra1.temporaryObjects.Count; i++)
            {
                objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.extra1.temporaryObjects[i]);
                if (objectTransform != null)
                {
                    modelInGame.temporaryGOs.Add(objectTransform.gameObject);
                }
                else
                {
                    modelInGame.temporaryGOs.Add(null);
                    DictionaryExtensions.AddElement(pendingObjectInGameReferences, cid.extra1.temporaryObjects[i], cid, true);
                }
            }
        }

        // Objects that CheckRuntimeMaterialSharingObjects later gives copies of the main object's
        // materials.
        if (cid.model.runtimeMaterialSharingGOs != null && cid.model.runtimeMaterialSharingGOs.Count > 0)
        {
            modelInGame.runtimeMaterialSharingGOs = new List<GameObject>();
            for (int i = 0; i < cid.model.runtimeMaterialSharingGOs.Count; i++)
            {
                objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.runtimeMaterialSharingGOs[i]);
                if (objectTransform != null)
                {
                    modelInGame.runtimeMaterialSharingGOs.Add(objectTransform.gameObject);
                }
                else
                {
                    modelInGame.runtimeMaterialSharingGOs.Add(null);
                    DictionaryExtensions.AddElement(pendingObjectInGameReferences, cid.model.runtimeMaterialSharingGOs[i], cid, true);
                }
            }
        }

        // Every blit rule gets an entry, with null when it has no instances.
        // UpdateBlitsPreparation skips a null entry.
        if (cid.model.BlitRulesList != null && cid.model.BlitRulesList.Count > 0)
        {
            List<GameObject> blitInstancesGOs;
            for (int i = 0; i < cid.model.BlitRulesList.Count; i++)
            {
                CharacterCustomizationModelSO.BlitRule cRule = cid.model.BlitRulesList[i];

                if (cRule.blitInstances != null && cRule.blitInstances.Count > 0)
                {
                    blitInstancesGOs = new List<GameObject>();
                    for (int j = 0; j < cRule.blitInstances.Count; j++)
                    {
                        // blitInstancesGOs[j] pairs with cRule.blitInstances[j]. The blit and
                        // unblit code reads both lists with the same j.
                        objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cRule.blitInstances[j].goName);
                        if (objectTransform != null)
                        {
                            blitInstancesGOs.Add(objectTransform.gameObject);
                        }
                        else
                        {
                            blitInstancesGOs.Add(null);
                            DictionaryExtensions.AddElement(pendingObjectInGameReferences, cRule.blitInstances[j].goName, cid, true);
                        }
                    }
                }
                else
                {
                    blitInstancesGOs = null;
                }

                // Dictionary.Add throws on a duplicate key. Each model is processed once, and that
                // keeps each rule unique.
                blitRuleToBlitInstancesGOs.Add(cRule, blitInstancesGOs);
            }
        }

        // Anchor rules are registered whether or not the model also has blit rules.
        if (cid.model.PositionAnchorRulesList != null && cid.model.PositionAnchorRulesList.Count > 0)
        {
            for (int i = 0; i < cid.model.PositionAnchorRulesList.Count; i++)
            {
                CharacterCustomizationModelSO.PositionAnchorRule cRule = cid.model.PositionAnchorRulesList[i];

                // Tags collect anchor rules from every model, so a tag rule can land on whichever
                // of them is enabled at draw time.
                if (!positionAnchorRuleByRuleTag.ContainsKey(cRule.ruleTag))
                {
                    positionAnchorRuleByRuleTag.Add(cRule.ruleTag, new List<CharacterCustomizationModelSO.PositionAnchorRule>());
                }

                positionAnchorRuleByRuleTag[cRule.ruleTag].Add(cRule);

                // A rule without a blitInstance is registered under its tag but gets no target
                // object.
                if (cRule.blitInstance != null)
                {
                    objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cRule.blitInstance.goName);
                    if (objectTransform != null)
                    {
                        positionAnchorRuleToBlitInstanceGOs.Add(cRule, objectTransform.gameObject);
                    }
                    else
                    {
                        DictionaryExtensions.AddElement(pendingObjectInGameReferences, cRule.blitInstance.goName, cid, true);
                    }
                }
            }
        }

        return modelInGame;
    }

    /// <summary>
    /// Fills only the slots still null, using the same indexes
    /// GenerateCharacterCustomizationModelInGame built. Slots already resolved are never searched
    /// again.
    /// </summary>
    private void UpdateCharacterCustomizationModelInGame(CustomizationItemData cid, string updatedGameObjectName)
    {
        // A model never registered has no slots, so nothing is searched.
        if (cid.model == null || !modelDataToInGameReferences.ContainsKey(cid.model))
        {
            return;
        }

        CharacterCustomizationModelInGame modelInGame = modelDataToInGameReferences[cid.model];
        
        Transform objectTransform;

        if (!string.IsNullOrEmpty(cid.model.GOName) && modelInGame.GO == null)
        {
            objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.GOName);
            if (objectTransform != null)
            {
                modelInGame.GO = objectTransform.gameObject;
            }
        }

        if (cid.model.alternativeGOs != null && cid.model.alternativeGOs.Count > 0)
        {
            for (int i = 0; i < cid.model.alternativeGOs.Count; i++)
            {
                CharacterCustomizationModelInGame.GameObjectsRelation alternativeGO = modelInGame.alternativeGO[i];
                if (cid.model.alternativeGOs[i].conditionRelation == CharacterCustomizationModelSO.GameObjectsRelation.ConditionRelation.Single)
                {
                    // For a Single relation, the one condition always sits at index 0.
                    if (alternativeGO.conditions.Count > 0 && alternativeGO.conditions[0] == null && updatedGameObjectName.Equals(cid.model.alternativeGOs[i].conditionName))
                    {
                        objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.alternativeGOs[i].conditionName);
                        if (objectTransform != null)
                        {
                            alternativeGO.conditions[0] = objectTransform.gameObject;
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < cid.model.alternativeGOs[i].conditionNames.Count; j++)
                    {
                        // The Count check keeps j inside the slot list built when the model was
                        // first resolved.
                        if (alternativeGO.conditions.Count > j && alternativeGO.conditions[j] == null && updatedGameObjectName.Equals(cid.model.alternativeGOs[i].conditionNames[j]))
                        {
                            objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.alternativeGOs[i].conditionNames[j]);
                            if (objectTransform != null)
                            {
                                alternativeGO.conditions[j] = objectTransform.gameObject;
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(cid.model.alternativeGOs[i].GOName) && alternativeGO.GO == null && updatedGameObjectName.Equals(cid.model.alternativeGOs[i].GOName))
                {
                    objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.alternativeGOs[i].GOName);
                    if (objectTransform != null)
                    {
                        alternativeGO.GO = objectTransform.gameObject;
                    }
                }
            }
        }

        if (cid.model.RelatedModelSpecsList != null && cid.model.RelatedModelSpecsList.Count > 0)
        {
            // Walks the built slots and reads spec i for each one, relying on both lists having
            // been built with the same length.
            for (int i = 0; i < modelInGame.relatedGOs.Count; i++)
            {
                if (modelInGame.relatedGOs[i] == null)
                {
                    objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.RelatedModelSpecsList[i].RelatedGOName);
                    if (objectTransform != null)
                    {
                        modelInGame.relatedGOs[i] = objectTransform.gameObject;
                    }
                }
            }
        }

        if (cid.model.neededObjects != null && cid.model.neededObjects.Count > 0)
        {
            for (int i = 0; i < modelInGame.neededGOs.Count; i++)
            {
                for (int j = 0; j < modelInGame.neededGOs[i].Count; j++)
                {
                    // The GONames count check skips a slot that no longer has a name at that
                    // index.
                    if (modelInGame.neededGOs[i][j] == null && cid.model.neededObjects[i].GONames.Count > j)
                    {
                        objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.neededObjects[i].GONames[j]);
                        if (objectTransform != null)
                        {
                            modelInGame.neededGOs[i][j] = objectTransform.gameObject;
                        }
                    }
                }
            }
        }

        if (cid.model.excludedObjects != null && cid.model.excludedObjects.Count > 0)
        {
            for (int i = 0; i < modelInGame.excludedGOs.Count; i++)
            {
                for (int j = 0; j < modelInGame.excludedGOs[i].Count; j++)
                {
                    if (modelInGame.excludedGOs[i][j] == null && cid.model.excludedObjects[i].GONames.Count > j)
                    {
                        objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.excludedObjects[i].GONames[j]);
                        if (objectTransform != null)
                        {
                            modelInGame.excludedGOs[i][j] = objectTransform.gameObject;
                        }
                    }
                }
            }
        }

        if (cid.extra1 != null && cid.extra1.temporaryObjects != null && cid.extra1.temporaryObjects.Count > 0)
        {
            for (int i = 0; i < modelInGame.temporaryGOs.Count; i++)
            {
                if (modelInGame.temporaryGOs[i] == null)
                {
                    objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.extra1.temporaryObjects[i]);
                    if (objectTransform != null)
                    {
                        modelInGame.temporaryGOs[i] = objectTransform.gameObject;
                    }
                }
            }
        }

        if (cid.model.runtimeMaterialSharingGOs != null && cid.model.runtimeMaterialSharingGOs.Count > 0)
        {
            for (int i = 0; i < modelInGame.runtimeMaterialSharingGOs.Count; i++)
            {
                if (modelInGame.runtimeMaterialSharingGOs[i] == null)
                {
                    objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cid.model.runtimeMaterialSharingGOs[i]);
                    if (objectTransform != null)
                    {
                        modelInGame.runtimeMaterialSharingGOs[i] = objectTransform.gameObject;
                    }
                }
            }
        }

        if (cid.model.BlitRulesList != null && cid.model.BlitRulesList.Count > 0)
        {
            for (int i = 0; i < cid.model.BlitRulesList.Count; i++)
            {
                CharacterCustomizationModelSO.BlitRule cRule = cid.model.BlitRulesList[i];
                
                // Rules never registered by GenerateCharacterCustomizationModelInGame are skipped,
                // because there are no slots to fill.
                if (!blitRuleToBlitInstancesGOs.ContainsKey(cRule))
                {
                    continue;
                }

                List<GameObject> blitInstancesGOs = blitRuleToBlitInstancesGOs[cRule];

                if (cRule.blitInstances != null && cRule.blitInstances.Count > 0)
                {
                    for (int j = 0; j < blitInstancesGOs.Count; j++)
                    {
                        if (blitInstancesGOs[j] == null)
                        {
                            objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cRule.blitInstances[j].goName);
                            if (objectTransform != null)
                            {
                                blitInstancesGOs[j] = objectTransform.gameObject;
                            }
                        }
                    }
                }
            }
        }

        if (cid.model.PositionAnchorRulesList != null && cid.model.PositionAnchorRulesList.Count > 0)
        {
            for (int i = 0; i < cid.model.PositionAnchorRulesList.Count; i++)
            {
                CharacterCustomizationModelSO.PositionAnchorRule cRule = cid.model.PositionAnchorRulesList[i];

                // Anchor targets that were missing have no key yet, so they are added here rather
                // than replaced.
                if (cRule.blitInstance != null && !positionAnchorRuleToBlitInstanceGOs.ContainsKey(cRule))
                {
                    objectTransform = GameUtils.FindChildRecursive(gameObject.transform, cRule.blitInstance.goName);
                    if (objectTransform != null)
                    {
                        positionAnchorRuleToBlitInstanceGOs.Add(cRule, objectTransform.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false before initialization, and also when the item was rejected or its model could
    /// not be shown.
    /// </summary>
    public bool Equip(CustomizationItemData customizationItem)
    {
        if (!initialized || myManager == null)
        {
            return false;
        }

        return EquipInternal(customizationItem);
    }

    public bool Equip(int customizationItemId)
    {
        if (!initialized || myManager == null)
        {
            return false;
        }
        
        // An unknown id returns false without opening a session.
        CustomizationItemData cid = myManager.GetCustomizationItem(customizationItemId);
        if (cid == null) { return false; }

        return EquipInternal(cid);
    }

    /// <summary>
    /// Returns -1 when not ready or given null, as distinct from 0 items equipped. Each id runs its
    /// own session.
    /// </summary>
    public int EquipList(List<int> ids)
    {
        if (!initialized || myManager == null || ids == null)
        {
            return -1;
        }

        int equippedNum = 0;

        // Counts calls that returned true, not items still worn afterwards. For example, with [5,
        // 5, 7] where both are equippable, the second 5 is AlreadyEquipped and the result is 2,
        // even if 7 then removed 5 as an Exclusive type mate. A default standing in for an
        // unloaded item also counts.
        for (int i = 0; i < ids.Count; i++)
        {
            if (Equip(ids[i]))
            {
                equippedNum++;
            }
        }

        return equippedNum;
    }

    public bool Unequip(CustomizationItemData customizationItem)
    {
        if (!initialized || myManager == null)
        {
            return false;
        }

        return UnequipInternal(customizationItem);
    }

    public bool Unequip(int customizationItemId)
    {
        if (!initialized || myManager == null)
        {
            return false;
        }
        
        CustomizationItemData cid = myManager.GetCustomizationItem(customizationItemId);
        if (cid == null) { return false; }

        return UnequipInternal(cid);
    }

    /// <summary>
    /// This overload and the next only answer true or false. The overloads without a bool give the
    /// reason.
    /// </summary>
    public bool IsEquippable(int customizationItemId, bool inTheory) //inTheory determines if it removes checks that are not based on this.EquippedItems
    {
        if (!initialized || myManager == null)
        {
            return false;
        }
        
        CustomizationItemData cid = myManager.GetCustomizationItem(customizationItemId);
        if (cid == null) { return false; }

        return IsEquippable(cid, inTheory);
    }

    public bool IsEquippable(CustomizationItemData customizationItem, bool inTheory) //inTheory determines if it removes checks that are not based on this.EquippedItems
    {
        if (!initialized || myManager == null)
        {
            return false;
        }

        // Even inTheory, the item must be cached and available for this character. A
        // maxClientVersion of zero or less means there is no upper bound.
        return
            customizationItem != null &&
            customizationItem.modelInCache &&
            (customizationItem.availableForCharacters & ThisCharacter) != 0 &&
            (inTheory ||
                (
                    (customizationItem.minClientVersion <= clientVersion) &&
                    (customizationItem.maxClientVersion >= clientVersion || customizationItem.maxClientVersion <= 0) &&
                    customizationItem.model != null && modelDataToInGameReferences.ContainsKey(customizationItem.model)
                )
            );
    }

    public EquippableStateReason IsEquippable(int customizationItemId)
    {
        if (!initialized || myManager == null)
        {
            return EquippableStateReason.Error;
        }

        CustomizationItemData cid = myManager.GetCustomizationItem(customizationItemId);
        if (cid == null) { return EquippableStateReason.Error; }

        return IsEquippable(cid);
    }

    /// <summary>
    /// The checks run from least to most specific. For example, with min 3, max 0 and client
    /// version 5, the item passes the version test.
    /// </summary>
    public EquippableStateReason IsEquippable(CustomizationItemData customizationItem)
    {
        if (!initialized || myManager == null)
        {
            return EquippableStateReason.Error;
        }

        // Each test returns at once, so an item failing several reports only the earliest.
        if (customizationItem == null || (customizationItem.availableForCharacters & ThisCharacter) == 0)
        {
            return EquippableStateReason.NotInTheory;
        }

        // For example, with client version 5, min 3 and max 4 the item is rejected here, while min
        // 6 would be rejected whatever max says.
        if (customizationItem.minClientVersion > clientVersion || (customizationItem.maxClientVersion > 0 && customizationItem.maxClientVersion < clientVersion))
        {
            return EquippableStateReason.NotCompatibleWithClientVersion;
        }

        // Version is tested before the cache, so an outdated item that is also uncached reports
        // NotCompatibleWithClientVersion, and EquipInternal then wears its default without
        // queueing it for loading.
        if (!customizationItem.modelInCache)
        {
            return EquippableStateReason.NotInCache;
        }

        if (customizationItem.model == null)
        {
            return EquippableStateReason.NotInRam;
        }

        // A model with no scene references was skipped at initialization, for example because it
        // is not available for this character.
        if (!modelDataToInGameReferences.ContainsKey(customizationItem.model))
        {
            return EquippableStateReason.Error;
        }

        if (IsEquipped(customizationItem.id))
        {
            return EquippableStateReason.AlreadyEquipped;
        }

        if (customizationItem.unavailableIfOfficialKitEquipped && IsAnyOfficialKitEquipped())
        {
            return EquippableStateReason.IncompatibleWithOfficialKit;
        }

        return EquippableStateReason.Equippable;
    }

    public bool CantEquipBecauseOfOfficialKit(int customizationItemId)
    {
        if (!initialized || myManager == null)
        {
            return false;
        }
        
        CustomizationItemData cid = myManager.GetCustomizationItem(customizationItemId);
        if (cid == null) { return false; }

        return CantEquipBecauseOfOfficialKit(cid);
    }

    /// <summary>
    /// Returns false whenever the model is not loaded, even if the item is banned while a kit is
    /// worn.
    /// </summary>
    public bool CantEquipBecauseOfOfficialKit(CustomizationItemData customizationItem)
    {
        if (customizationItem.model == null)
        {
            return false;
        }

        return customizationItem.unavailableIfOfficialKitEquipped && IsAnyOfficialKitEquipped();
    }

    /// <summary>
    /// countLoadingItemsToo also counts items requested but still waiting for their package.
    /// </summary>
    public bool IsEquipped(int customizationItemId, bool countLoadingItemsToo = false)
    {
        if (!initialized || myManager == null)
        {
            return false;
        }

        return equippedItems.Contains(customizationItemId) || (countLoadingItemsToo && shouldHaveEquippedItems.Contains(customizationItemId));
    }

    public bool IsEquipped(string customizationItemModelName)
    {
        if (!initialized || myManager == null)
        {
            return false;
        }

        // The item is looked up by its model name through the manager. An unknown name returns
        // false.
        CustomizationItemData cid = myManager.GetCustomizationItem(customizationItemModelName);

        return cid != null && equippedItems.Contains(cid.id);
    }

    public bool IsTypeEquipped(int customizationItemTypeId)
    {
        if (!initialized || myManager == null)
        {
            return false;
        }

        CustomizationItemType cit = myManager.GetCustomizationItemType(customizationItemTypeId);

        if (cit == null || cit.itemsWithThisType == null)
        {
            return false;
        }

        // True as soon as any item of the type is equipped. The type's combo criteria are not
        // consulted, and the string overload below differs only in how the type is found.
        for (int i = 0; i < cit.itemsWithThisType.Count; i++)
        {
            if (equippedItems.Contains(cit.itemsWithThisType[i].id))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsTypeEquipped(string customizationItemTypeName)
    {
        if (!initialized || myManager == null)
        {
            return false;
        }

        CustomizationItemType cit = myManager.GetCustomizationItemType(customizationItemTypeName);

        if (cit == null || cit.itemsWithThisType == null)
        {
            return false;
        }

        for (int i = 0; i < cit.itemsWithThisType.Count; i++)
        {
            if (equippedItems.Contains(cit.itemsWithThisType[i].id))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsEquipped(CustomizationItemData customizationItem)
    {
        if (!initialized || myManager == null)
        {
            return false;
        }

        return equippedItems.Contains(customizationItem.id);
    }

    public bool IsAnyOfficialKitEquipped()
    {
        if (!initialized || myManager == null)
        {
            return false;
        }

        // Stops at the first equipped kit piece. An empty outfit returns false.
        for (int i = 0; i < equippedItems.Count; i++)
        {
            // Every equipped id is expected to resolve to an item.
            if (myManager.GetCustomizationItem(equippedItems[i]).HasOfficialKit())
            {
                return true;
            }
        }

        return false;
    }

    public List<int> GetOfficialKitEquippedItems()
    {
        // A new list is built on each call, empty when not ready, with ids in equip order.
        List<int> items = new List<int>();

        if (!initialized || myManager == null)
        {
            return items;
        }

        for (int i = 0; i < equippedItems.Count; i++)
        {
            if (myManager.GetCustomizationItem(equippedItems[i]).HasOfficialKit())
            {
                items.Add(equippedItems[i]);
            }
        }

        return items;
    }

    /// <summary>
    /// createSession false is used from inside a session that is already open. forceEmpty skips the
    /// type fallbacks, so the character really ends up wearing nothing.
    /// </summary>
    public void UnequipAll(bool createSession = true, bool forceEmpty = false)
    {
        // An empty outfit returns before any session is opened, so no fallbacks are applied and
        // FinalizeSession does not run.
        if (!initialized || myManager == null || equippedItems == null || equippedItems.Count == 0)
        {
            return;
        }
        if (createSession)
        {
            InitializeSession();
        }
        // Always takes the first entry, because each successful unequip removes it from
        // equippedItems.
        while(equippedItems.Count > 0)
        {
            // isInternalLoop true keeps each removal from opening or finalizing a session of its
            // own, and a kit piece still takes the rest of its kit with it.
            UnequipInternal(myManager.GetCustomizationItem(equippedItems[0]), true);
        }
        if (createSession)
        {
            // updateBlits is false here, so this call neither wipes nor redraws any texture.
            FinalizeSession(!forceEmpty, false);
        }
    }

    /// <summary>
    /// Hides the main and alternative objects of every known model, whether equipped or not. This
    /// clears anything left active outside equippedItems.
    /// </summary>
    private void ForceCleanupAllItems()
    {
        if (!initialized || myManager == null)
        {
            return;
        }

        List<int> ids = myManager.GetCustomizationItemIds();
        CustomizationItemData customizationItemData;
        for (int i = 0; i < ids.Count; i++)
        {
            customizationItemData = myManager.GetCustomizationItem(ids[i]);
            if (customizationItemData != null && customizationItemData.model != null)
            {
                if (modelDataToInGameReferences.ContainsKey(customizationItemData.model))
                {
                    ForceCleanupItem(modelDataToInGameReferences[customizationItemData.model]);
                }
            }
        }
    }

    /// <summary>
    /// Only the main object and alternative objects are hidden. Needed, excluded, related and
    /// temporary objects keep their state.
    /// </summary>
    private void ForceCleanupItem(CharacterCustomizationModelInGame modelInGame)
    {
        if (modelInGame.GO != null && modelInGame.GO.activeSelf)
        {
            modelInGame.GO.SetActive(false);
        }

        if (modelInGame.alternativeGO != null)
        {
            for (int i = 0; i < modelInGame.alternativeGO.Count; i++)
            {
                if (modelInGame.alternativeGO[i].GO != null && modelInGame.alternativeGO[i].GO.activeSelf)
                {
                    modelInGame.alternativeGO[i].GO.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Without botLevel, the manager's level-free random set is used.
    /// </summary>
    public void RandomEquip(int? botLevel = null, bool canLoadPackagesFromDisk = true)
    {
        if (!initialized || myManager == null)
        {
            return;
        }

        List<int> newEquippedItems;

        if (botLevel == null)
        {
            newEquippedItems = myManager.GenerateRandomEquipmentSet(ThisCharacter, canLoadPackagesFromDisk);
        }
        else
        {
            newEquippedItems = myManager.GenerateRandomEquipmentSet(ThisCharacter, botLevel.Value, canLoadPackagesFromDisk);
        }

        // The random set goes through SetEquippedItems, so it replaces the whole outfit in one
        // session and follows allowDelayedBlitting.
        SetEquippedItems(newEquippedItems);
    }

    #region Saved State Logic
    /// <summary>
    /// Copies the values, so later equips do not change the saved state.
    /// </summary>
    public void SaveTempState()
    {
        if (!initialized || myManager == null)
        {
            return;
        }

        if (tmpSavedState == null)
        {
            tmpSavedState = new SavedState();
            tmpSavedState.equippedItems = new List<int>();
            tmpSavedState.writeInstances = new List<string>();
        }
        else
        {
            tmpSavedState.equippedItems.Clear();
            tmpSavedState.writeInstances.Clear();
        }

        // Only ids in equippedItems are saved. Items still waiting for their package are not part
        // of the saved state.
        for (int i = 0; i < equippedItems.Count; i++)
        {
            tmpSavedState.equippedItems.Add(equippedItems[i]);
        }

        for (int i = 0; i < writeInstances.Count; i++)
        {
            tmpSavedState.writeInstances.Add(writeInstances[i]);
        }
    }

    /// <summary>
    /// When both lists exist, equips and texts are restored together in one session, so the texts
    /// are drawn once.
    /// </summary>
    public void RestoreSavedTempState()
    {
        if (!initialized || myManager == null)
        {
            return;
        }

        // Nothing happens when SaveTempState never ran. The saved state is not cleared, so it can
        // be restored more than once.
        if (tmpSavedState != null && tmpSavedState.equippedItems != null)
        {
            if (tmpSavedState.equippedItems != null && tmpSavedState.writeInstances != null)
            {
                // The saved lists are passed in directly. The callee clears its own lists, which
                // are separate objects, so the saved copies survive the restore.
                SetEquippedItemsAndWriteInstances(tmpSavedState.equippedItems, tmpSavedState.writeInstances);
            }
            else
            {
                if (tmpSavedState.equippedItems != null)
                {
                    SetEquippedItems(tmpSavedState.equippedItems);
                }

                if (tmpSavedState.writeInstances != null)
                {
                    SetWriteInstances(tmpSavedState.writeInstances);
                }
            }
        }
    }
    #endregion
    #region DEBUG ONLY Functions
    private Coroutine stressTest = null;

    /// <summary>
    /// Starts the coroutine when none is running, and stops it otherwise, so two calls return to
    /// the starting state.
    /// </summary>
    public void ToggleStressTest()
    {
        if (stressTest == null)
        {
            stressTest = StartCoroutine(StressTestCoroutine());
        }
        else
        {
            StopCoroutine(stressTest);
            stressTest = null;
        }
    }

    public void StopStressTest()
    {
        if (stressTest != null)
        {
            StopCoroutine(stressTest);
            stressTest = null;
        }
    }

    private Coroutine badgeTest = null;

    /// <summary>
    /// Same toggle scheme as ToggleStressTest, for the badge loop.
    /// </summary>
    public void TestBadge()
    {
        if (badgeTest == null)
        {
            badgeTest = StartCoroutine(BadgeTestCoroutine());
        }
        else
        {
            StopCoroutine(badgeTest);
            badgeTest = null;
        }
    }

    public IEnumerator BadgeTestCoroutine()
    {
        while (true)
        {
            // Each cycle unequips and equips the same id, each in its own session, so every cycle
            // runs two full finalizations.
            Unequip(647);
            yield return new WaitForSeconds(0.1f);
            Equip(647);
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Keeps re-rolling a bot outfit, raising the level by one every ten outfits.
    /// </summary>
    public IEnumerator StressTestCoroutine()
    {
        int lv = 25;
        int lvChange = 0;

        while (true)
        {
            lvChange++;
            // lvChange is raised before equipping, so outfits 1 to 10 use level 25, the tenth
            // raises lv to 26, and outfits 11 to 20 use 26.
            RandomEquip(lv);
            if (lvChange >= 10)
            {
                lv++;
                lvChange = 0;
            }
            yield return new WaitForSeconds(0.25f);
        }
    }
    #endregion

    /// <summary>
    /// Runs only before anything has been equipped. It equips every type's unequip fallback that
    /// suits this character, in one session.
    /// </summary>
    public void PreloadDefaultItems()
    {
        if (initialized && neverEquippedAnything)
        {
            List<int> ids = myManager.GetCustomizationItemTypeIds();
            List<int> tempList = new List<int>();
            for (int i = 0; i < ids.Count; i++)
            {
                CustomizationItemType item = myManager.GetCustomizationItemType(ids[i]);
                // A type with no unequipFallback, or whose fallback is not for this character,
                // adds nothing.
                if (item.unequipFallback != null && (item.unequipFallback.availableForCharacters & ThisCharacter) != 0)
                {
                    tempList.Add(item.unequipFallback.id);
                }
            }

            if (tempList.Count > 0)
            {
                // SetEquippedItems replaces the outfit, so these fallbacks become the whole
                // starting outfit. Its FinalizeSession clears neverEquippedAnything, so a later
                // call does nothing.
                SetEquippedItems(tempList);
            }
        }
    }

    /// <summary>
    /// Replaces the whole outfit in one session. Returns how many items were equipped, or -1 when
    /// not ready, and 0 for a null list.
    /// </summary>
    public int SetEquippedItems(List<int> equippedItems)
    {
        if (!initialized || myManager == null)
        {
            return -1;
        }

        int equippedNum = 0;

        // A null list returns before any session, leaving the outfit as it was.
        if (equippedItems == null) return equippedNum;
        InitializeSession();

        // Neither call opens a session of its own, so one FinalizeSession settles both the removal
        // and the new items.
        UnequipAll(false, true);
        // ForceCleanupAllItems hides the objects of every known model, so objects left on outside
        // equippedItems, which UnequipAll cannot reach, are hidden too.
        ForceCleanupAllItems();
        for (int i = 0; i < equippedItems.Count; i++)
        {
            CustomizationItemData cid = myManager.GetCustomizationItem(equippedItems[i]);
            if (cid == null) { continue; }
            // isInternalLoop keeps each equip from finalizing. Type rules still apply in list
            // order, so of two Exclusive items of one type the later one stays, and items not
            // loaded yet are replaced by their defaults.
            if (EquipInternal(cid, null, true))
            {
                equippedNum++;
            }
        }

        // Blits run right away only when delayed blitting is off.
        FinalizeSession(true, true, !allowDelayedBlitting);

        return equippedNum;
    }

    /// <summary>
    /// Rules are saved first, so the diff finds no equip changes. Every text index is then marked
    /// as changed, so every text rule is redrawn.
    /// </summary>
    public void SetWriteInstances(List<string> values)
    {
        if (!initialized || myManager == null)
        {
            return;
        }

        if (writeInstances != null)
        {
            writeInstances.Clear();
        }
        else
        {
            writeInstances = new List<string>();
        }

        // A null values list makes AddRange throw.
        writeInstances.AddRange(values);
        SaveEnabledBlitRules();
        SaveEnabledPositionAnchorRules();
        List<int> changedIds = new List<int>();
        for (int i = 0; i < writeInstances.Count; i++)
        {
            changedIds.Add(i);
        }

        // updateImmediately true draws the whole queue before returning, whatever
        // allowDelayedBlitting says. No session is opened, so fallbacks and weather are left
        // alone.
        UpdateBlitsPreparation(changedIds, true);
    }

    /// <summary>
    /// The texts are stored before FinalizeSession, so the queued text blits read the new values.
    /// </summary>
    public int SetEquippedItemsAndWriteInstances(List<int> equippedItems, List<string> writeInstances)
    {
        if (!initialized || myManager == null)
        {
            return -1;
        }

        int equippedNum = 0;

        if (equippedItems == null) return equippedNum;
        InitializeSession();

        UnequipAll(false, true);
        ForceCleanupAllItems();
        for (int i = 0; i < equippedItems.Count; i++)
        {
            CustomizationItemData cid = myManager.GetCustomizationItem(equippedItems[i]);
            if (cid == null) { continue; }
            if (EquipInternal(cid, null, true))
            {
                equippedNum++;
            }
        }

        if (this.writeInstances != null)
        {
            this.writeInstances.Clear();
        }
        else
        {
            this.writeInstances = new List<string>();
        }

        // A null texts argument leaves the stored texts empty.
        if (writeInstances != null)
        {
            this.writeInstances.AddRange(writeInstances);
        }

        // The last argument marks every text index as changed, so every enabled text rule is
        // queued along with the equip diff.
        FinalizeSession(true, true, !allowDelayedBlitting, true);

        return equippedNum;
    }

    public List<int> GetEquippedItems()
    {
        if (!initialized || myManager == null)
        {
            return null;
        }

        // Returns the live list. Changing it bypasses sessions and rule tracking.
        return equippedItems;
    }

    /// <summary>
    /// Replaces all temporary fallbacks. A null or empty list leaves the current ones untouched. A
    /// later pair for the same type overwrites an earlier one, and pairs with an unknown id are
    /// skipped.
    /// </summary>
    public void SetTempFallbackDictionary(List<DALTETEC.Core.Tuple<int, int>> fallbacks)
    {
        // Works before Initialize too, since tempFallbacks is created here when missing.
        if (fallbacks == null || fallbacks.Count == 0 || myManager == null)
        { 
            return;
        }

        if (tempFallbacks == null)
        {
            tempFallbacks = new Dictionary<CustomizationItemType, CustomizationItemData>();
        }
        else
        {
            tempFallbacks.Clear();
        }

        for (int i = 0; i < fallbacks.Count; i++)
        {
            CustomizationItemType cit = myManager.GetCustomizationItemType(fallbacks[i].First);
            // Ids are resolved here, so the dictionary holds item and type objects rather than
            // ids.
            CustomizationItemData cid = myManager.GetCustomizationItem(fallbacks[i].Second);

            if (cit != null && cid != null)
            {
                tempFallbacks[cit] = cid;
            }
        }
    }

    /// <summary>
    /// Lists the pairs as type id and item id, the same shape SetTempFallbackDictionary takes.
    /// </summary>
    public List<DALTETEC.Core.Tuple<int, int>> GetTempFallbackDictionary()
    {
        List<DALTETEC.Core.Tuple<int, int>> items = new List<DALTETEC.Core.Tuple<int, int>>();

        // A new list is built on each call, in the dictionary's own enumeration order.
        foreach (var kvp in tempFallbacks)
        {
            items.Add(new DALTETEC.Core.Tuple<int, int>(kvp.Key.id, kvp.Value.id));
        }

        return items;
    }

    public List<string> GetWritingInstances()
    {
        if (!initialized || myManager == null)
        {
            return null;
        }

        // Returns the live list, as GetEquippedItems does.
        return writeInstances;
    }

    /// <summary>
    /// The meshes are only queued here. They are attached on the next Initialize or
    /// ConfigureNewItems.
    /// </summary>
    public void AddMeshesToAttach(List<AttachableMesh> newAttachableMeshes)
    {
        if (meshesToAttach == null)
        {
            meshesToAttach = new List<AttachableMesh>();
        }
        // A null list makes AddRange throw.
        meshesToAttach.AddRange(newAttachableMeshes);
    }

    /// <summary>
    /// True when no requested item is still waiting for its package.
    /// </summary>
    public bool AreEquippedItemsLoaded()
    {
        if (!initialized || myManager == null)
        {
            return false;
        }

        return shouldHaveEquippedItems == null || shouldHaveEquippedItems.Count == 0;
    }

    #region EquipsUnequipLogic
    //Main Phase
    private bool EquipInternal(CustomizationItemData item, List<int> recursionIds = null, bool isInternalLoop = false, int officialKitRecursionHash = -1)
    {
        // recursionIds holds the items being equipped further up the call chain, which stops
        // cycles through needed items and kits. Only the outermost call opens and closes a
        // session.
        EquippableStateReason stateReason = IsEquippable(item);
        // NotInRam, NotInCache and NotCompatibleWithClientVersion fall through to the default
        // lookup below, and Equippable goes straight on.
        if (stateReason == EquippableStateReason.Error
            || stateReason == EquippableStateReason.NotInTheory
            || stateReason == EquippableStateReason.AlreadyEquipped
            || stateReason == EquippableStateReason.IncompatibleWithOfficialKit)
        {
            return false;
        }

        // An item that is not loaded yet is remembered, and loaded in FinalizeSession. Its default
        // item is worn meanwhile. An incompatible version item is not remembered, only stood in
        // for.
        if (stateReason == EquippableStateReason.NotInRam || stateReason == EquippableStateReason.NotInCache || stateReason == EquippableStateReason.NotCompatibleWithClientVersion)
        {
            if (stateReason == EquippableStateReason.NotInRam || stateReason == EquippableStateReason.NotInCache)
            {
                // Recorded before the default is looked up, so the request is remembered even when
                // no default exists and false is returned.
                shouldHaveEquippedItems.Add(item.id);
            }
            CustomizationItemData defaultItem = null;

            if (item.defaultItem != null)
            {
                defaultItem = item.defaultItem;
            }
            else if (item.group != null && item.group.defaultItem != null)
            {
                defaultItem = item.group.defaultItem;
            }

            // With no default item, nothing is equipped and false is returned.
            if (defaultItem == null) { return false; }

            // From here on the default stands in for the item, so recursion, exclusions and the
            // final equippedItems entry all use the default's id. The default itself is not passed
            // through IsEquippable.
            item = defaultItem;
        }

        // A null recursionIds marks the outermost call. For example, equipping item 4 with needed
        // item 9: the outer call opens the session, the call for 9 receives [4], adds and removes
        // 9 and does not finalize, then the outer call removes 4, shows its model and finalizes
        // once.
        if (recursionIds == null)
        {
            recursionIds = new List<int>();
            if (!isInternalLoop)
            {
                InitializeSession();
            }
        }
        else if (recursionIds.Contains(item.id))
        {
            return false;
        }

        recursionIds.Add(item.id);

        if (item.type != null)
        {
            // Exclusive and Single types allow one item at a time, so every item of the type is
            // removed first.
            if (item.type.comboCriteria == CustomizationItemTypeComboCriteria.Exclusive || item.type.comboCriteria == CustomizationItemTypeComboCriteria.Single)
            {
                // The type list includes this item, but it is not equipped yet, so that call
                // returns true and changes nothing.
                for (int i = 0; i < item.type.itemsWithThisType.Count; i++)
                {
                    UnequipInternal(item.type.itemsWithThisType[i], true);
                }
            }
            // Excluded types and excluded items are removed whatever the comboCriteria of this
            // item's type is.
            if (item.type.excludedTypes != null)
            {
                for (int k = 0; k < item.type.excludedTypes.Length; k++)
                {
                    for (int i = 0; i < item.type.excludedTypes[k].itemsWithThisType.Count; i++)
                    {
                        UnequipInternal(item.type.excludedTypes[k].itemsWithThisType[i], true);
                    }
                }
            }
            if (item.type.excludedItems != null)
            {
                for (int k = 0; k < item.type.excludedItems.Length; k++)
                {
                    UnequipInternal(item.type.excludedItems[k], true);
                }
            }
            
            // These removals apply only to a direct equip, not to items pulled in by kits or
            // fallbacks.
            if(!isInternalLoop && item.model.unequipWhenManuallyEquipped != null)
            {
                for (int i = 0; i < item.model.unequipWhenManuallyEquipped.Count; i++)
                {
                    CustomizationItemData customizationItemToUnequip = myManager.GetCustomizationItem(item.model.unequipWhenManuallyEquipped[i]);
                    if (customizationItemToUnequip != null)
                    {
                        UnequipInternal(customizationItemToUnequip, true);
                    }
                }
            }

            if (item.type.neededItems != null)
            {
                for (int k = 0; k < item.type.neededItems.Length; k++)
                {
                    // A needed item already worn is left as it is. Others recurse with
                    // isInternalLoop false, so their own unequipWhenManuallyEquipped lists apply,
                    // and they inherit the current kit hash.
                    if (!equippedItems.Contains(item.type.neededItems[k].id))
                    {
                        // Needed items recurse with a non-null recursionIds, so they neither open
                        // nor close a session of their own.
                        EquipInternal(item.type.neededItems[k], recursionIds, false, officialKitRecursionHash);
                    }
                }
            }
        }

        // The first kit item equips its whole kit. The hash passed down stops the other pieces
        // from starting the same process again.
        if (officialKitRecursionHash == -1 && item.HasOfficialKit())
        {
            officialKitRecursionHash = item.GetOfficialKitHash();

            List<CustomizationItemData> itemsToRemove = new List<CustomizationItemData>();
            CustomizationItemData equippedItem;
            // Removals are gathered first and carried out after the loop, because UnequipInternal
            // changes equippedItems while it would be walked.
            for (int i = 0; i < equippedItems.Count; i++)
            {
                equippedItem = myManager.GetCustomizationItem(equippedItems[i]);
                // Pieces of other kits, and items banned while a kit is worn, are taken off before
                // this kit goes on.
                if ((equippedItem.HasOfficialKit() && !equippedItem.IsOfOfficialKit(officialKitRecursionHash)) || equippedItem.unavailableIfOfficialKitEquipped)
                {
                    itemsToRemove.Add(equippedItem);
                }
            }

            for (int i = 0; i < itemsToRemove.Count; i++)
            {
                UnequipInternal(itemsToRemove[i], true);
            }

            List<CustomizationItemData> rest = myManager.GetCustomizationItemsOfOfficialKit(officialKitRecursionHash);
            if (rest != null)
            {
                for (int i = 0; i < rest.Count; i++)
                {
                    if (rest[i] != item)
                    {
                        // isInternalLoop true keeps each piece from opening or finalizing a
                        // session and skips their unequipWhenManuallyEquipped lists.
                        EquipInternal(rest[i], recursionIds, true, officialKitRecursionHash);
                    }
                }
            }
        }

        // Removed before the model is shown, so the outermost call sees an empty list and
        // finalizes the session.
        recursionIds.Remove(item.id);

        bool equipModelSuccess = EquipModel(item.model);

        if (equipModelSuccess)
        {
            // The id is added after the kit pieces and needed items, so they appear earlier in
            // equippedItems than the item that pulled them in.
            equippedItems.Add(item.id);
            if (recursionIds.Count == 0 && !isInternalLoop)
            {
                FinalizeSession(true, true, true);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows the model and applies its materials. It also enables its blit and anchor rules, and
    /// turns on its temporary objects. Returns false only when the model has no scene references.
    /// </summary>
    private bool EquipModel(CharacterCustomizationModelSO modelSO)
    {
        if (!modelDataToInGameReferences.ContainsKey(modelSO))
        {
            return false;
        }

        CharacterCustomizationModelInGame modelInGame = modelDataToInGameReferences[modelSO];

        // Alternative objects are not shown here. CheckAlternativeGOToUse decides them when the
        // session is finalized.
        if (modelInGame.GO != null)
        {
            modelInGame.GO.SetActive(true);

            if (modelSO.AppearancesList != null && modelSO.AppearancesList.Count > 0)
            {
                Renderer modelInGameRenderer = modelInGame.GO.GetComponent<Renderer>();
                if (modelInGameRenderer == null)
                {
                    // The renderer may sit on a child instead of the model object itself.
                    modelInGameRenderer = modelInGame.GO.GetComponentInChildren<Renderer>();
                }
                List<int> modifiedMaterials = ApplyAppearances(modelInGameRenderer, modelSO.AppearancesList, modelSO);
                // The main object's name is passed, so rules from the session start that drew on
                // the replaced slots are queued for redraw.
                CheckBlitClashesWithModifiedMaterials(modelSO.GOName, modifiedMaterials);
            }
        }

        if (modelSO.BlitRulesList != null)
        {
            for (int j = 0; j < modelSO.BlitRulesList.Count; j++)
            {
                if (!currentlyEnabledBlitRules.Contains(modelSO.BlitRulesList[j]))
                {
                    // Rules whose group is disabled are never enabled, so they are never drawn.
                    if (disabledRuleGroups == null || !disabledRuleGroups.Contains(modelSO.BlitRulesList[j].ruleGroupId))
                    {
                        currentlyEnabledBlitRules.Add(modelSO.BlitRulesList[j]);
                    }
                }
            }
        }

        if (modelSO.PositionAnchorRulesList != null)
        {
            for (int j = 0; j < modelSO.PositionAnchorRulesList.Count; j++)
            {
                if (!currentlyEnabledPositionAnchorRules.Contains(modelSO.PositionAnchorRulesList[j]))
                {
                    currentlyEnabledPositionAnchorRules.Add(modelSO.PositionAnchorRulesList[j]);
                }
            }
        }

        if (modelSO.RelatedModelSpecsList != null)
        {
            for (int j = 0; j < modelSO.RelatedModelSpecsList.Count; j++)
            {
                // Stops when the spec list is longer than the slots built for it.
                if (modelInGame.relatedGOs.Count <= j) { break; }

                if (modelInGame.relatedGOs[j] != null && modelSO.RelatedModelSpecsList[j].AppearancesList != null && modelSO.RelatedModelSpecsList[j].AppearancesList.Count > 0)
                {
                    Renderer modelInGameRenderer = modelInGame.relatedGOs[j].GetComponent<Renderer>();
                    if (modelInGameRenderer == null)
                    {
                        modelInGameRenderer = modelInGame.relatedGOs[j].GetComponentInChildren<Renderer>();
                    }
                    // Related objects get the related spec's appearances and the same clash check,
                    // under their own names.
                    List<int> modifiedMaterials = ApplyAppearances(modelInGameRenderer, modelSO.RelatedModelSpecsList[j].AppearancesList, modelSO);
                    CheckBlitClashesWithModifiedMaterials(modelSO.RelatedModelSpecsList[j].RelatedGOName, modifiedMaterials);
                }
            }
        }

        if (modelInGame.temporaryGOs != null)
        {
            for (int i = 0; i < modelInGame.temporaryGOs.Count; i++)
            {
                // Only objects that were inactive are recorded, so unequipping never hides an
                // object the model did not turn on.
                if (modelInGame.temporaryGOs[i] != null && !modelInGame.temporaryGOs[i].activeSelf)
                {
                    modelInGame.temporaryGOs[i].SetActive(true);
                    if (!activatedTemporaryObjects.ContainsKey(modelSO.name))
                    {
                        activatedTemporaryObjects.Add(modelSO.name, new List<GameObject>());
                    }

                    activatedTemporaryObjects[modelSO.name].Add(modelInGame.temporaryGOs[i]);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true for an item that is not equipped, so repeated unequips do no harm. Returns
    /// false for an item that fails the basic checks.
    /// </summary>
    private bool UnequipInternal(CustomizationItemData item, bool isInternalLoop = false, int officialKitHashRecursion = -1)
    {
        // inTheory skips the version and model checks, so an item can be removed even if its
        // client version range no longer fits.
        if (!IsEquippable(item, true))
        {
            return false;
        }

        if (!IsEquipped(item))
        {
            return true;
        }

        // A nested call from a kit, an exclusion or UnequipAll passes isInternalLoop true and
        // joins the caller's session.
        if (!isInternalLoop)
        {
            InitializeSession();
        }

        // Removing one kit piece removes the whole kit. The hash stops the other pieces from
        // repeating this.
        if (officialKitHashRecursion == -1 && item.HasOfficialKit())
        {
            officialKitHashRecursion = item.GetOfficialKitHash();

            // For example, removing one piece of a three-piece kit calls this for the two others
            // with the hash set, so neither of them repeats the kit lookup.
            List<CustomizationItemData> rest = myManager.GetCustomizationItemsOfOfficialKit(item.GetOfficialKitHash());
            if (rest != null)
            {
                for (int i = 0; i < rest.Count; i++)
                {
                    if (rest[i] != item)
                    {
                        UnequipInternal(rest[i], true, officialKitHashRecursion);
                    }
                }
            }
        }

        // The other kit pieces are removed first, so their ids leave equippedItems before this
        // item's.
        bool unequipModelSuccess = UnequipModel(item.model);

        if (unequipModelSuccess)
        {
            equippedItems.Remove(item.id);
            if (!isInternalLoop)
            {
                // Only a top-level call finalizes, with fallbacks on and immediate blits, which is
                // where an emptied type gets its fallback back.
                FinalizeSession(true, true, true);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Disables the model's rules, hides its objects and releases its weather and temporary-object
    /// claims. The painted textures are handled later, when the rule diff runs.
    /// </summary>
    private bool UnequipModel(CharacterCustomizationModelSO modelSO)
    {
        if (!modelDataToInGameReferences.ContainsKey(modelSO))
        {
            return false;
        }

        CharacterCustomizationModelInGame modelInGame = modelDataToInGameReferences[modelSO];

        if (modelSO.BlitRulesList != null)
        {
            for (int j = 0; j < modelSO.BlitRulesList.Count; j++)
            {
                if (currentlyEnabledBlitRules.Contains(modelSO.BlitRulesList[j]))
                {
                    currentlyEnabledBlitRules.Remove(modelSO.BlitRulesList[j]);
                }
            }
        }

        if (modelSO.PositionAnchorRulesList != null)
        {
            for (int j = 0; j < modelSO.PositionAnchorRulesList.Count; j++)
            {
                if (currentlyEnabledPositionAnchorRules.Contains(modelSO.PositionAnchorRulesList[j]))
                {
                    currentlyEnabledPositionAnchorRules.Remove(modelSO.PositionAnchorRulesList[j]);
                }
            }
        }

        // Needed and related objects are not touched here.
        if (modelInGame.GO != null)
        {
            modelInGame.GO.SetActive(false);
        }

        if (modelInGame.alternativeGO != null && modelInGame.alternativeGO.Count > 0)
        {
            for (int i = 0; i < modelInGame.alternativeGO.Count; i++)
            {
                if (modelInGame.alternativeGO[i].GO != null)
                {
                    modelInGame.alternativeGO[i].GO.SetActive(false);
                }
            }
        }

        // Walks backwards because entries are removed during the loop.
        for (int i = currentlyEquippedWeatherAffectdMaterials.Count - 1; i >= 0; i--)
        {
            if (currentlyEquippedWeatherAffectdMaterials[i].HasRequestor(modelSO))
            {
                currentlyEquippedWeatherAffectdMaterials[i].RemoveRequestor(modelSO);
                if (!currentlyEquippedWeatherAffectdMaterials[i].HasRequestors())
                {
                    currentlyEquippedWeatherAffectdMaterials.RemoveAt(i);
                }
            }
        }

        //Remove all the temporary objects added by this model
        if (activatedTemporaryObjects.ContainsKey(modelSO.name))
        {
            // Objects already turned off elsewhere are skipped, and the whole entry is dropped
            // either way.
            List<GameObject> toDeactivate = activatedTemporaryObjects[modelSO.name];
            for (int i = 0; i < toDeactivate.Count; i++)
            {
                if (toDeactivate[i].activeSelf)
                {
                    toDeactivate[i].SetActive(false);
                }
            }

            activatedTemporaryObjects.Remove(modelSO.name);
        }

        return true;
    }

    /// <summary>
    /// Appearance i applies to material slot i, and appearances past the last slot are ignored.
    /// Returns the slots whose material or textures changed, so blits on them can be redrawn. Tint
    /// alone does not count.
    /// </summary>
    private List<int> ApplyAppearances(Renderer renderer, List<CharacterCustomizationModelSO.Appearance> appearances, CharacterCustomizationModelSO requestor)
    {
        // A null renderer or appearance list returns an empty list, so the clash check that
        // follows queues nothing.
        List<int> modifiedMaterials = new List<int>();
        if (renderer != null && appearances != null)
        {
            // Reading renderer.materials gives this renderer its own material instances, so the
            // edits below do not change shared material assets.
            Material[] materials = renderer.materials;
            if (materials != null)
            {
                for (int i = 0; i < appearances.Count; i++)
                {
                    if (materials.Length <= i) { break; }
                    if (appearances[i].material != null)
                    {
                        if (materials[i] != null)
                        {
                            // Render textures that BlitInstance made for this slot belong to the
                            // old material instance, so they are released with it.
                            if (instantiatedRenderTextures.ContainsKey(renderer) && instantiatedRenderTextures[renderer].ContainsKey(i))
                            {
                                for (int j = 0; j < instantiatedRenderTextures[renderer][i].Count; j++)
                                {
                                    RenderTexture rt = materials[i].GetTexture(instantiatedRenderTextures[renderer][i][j]) as RenderTexture;
                                    if (rt != null)
                                    {
                                        rt.Release();
                                        Destroy(rt);
                                    }
                                }

                                instantiatedRenderTextures[renderer].Remove(i);
                            }

                            // The old instance is destroyed before the slot takes the appearance's
                            // material.
                            Destroy(materials[i]);
                        }

                        materials[i] = appearances[i].material;
                        // Counted once per replaced slot. For example, six replacements raise it
                        // to 6, above the limit of 5, and the next FinalizeSession requests an
                        // unload and resets it to 0.
                        MATERIAL_INST++;
                        modifiedMaterials.Add(i);
                    }
                }

                // renderer.materials hands back an array, so the changes take effect only when it
                // is assigned back.
                renderer.materials = materials;

                for (int i = 0; i < appearances.Count; i++)
                {
                    if (renderer.materials.Length <= i) { break; }
                    if (appearances[i].mainTexture != null)
                    {
                        // Takes effect only on shaders that have a _Texture property.
                        renderer.materials[i].SetTexture("_Texture", appearances[i].mainTexture);
                        if (!modifiedMaterials.Contains(i))
                        {
                            modifiedMaterials.Add(i);
                        }
                    }

                    // Texture names come from the appearance data, and each name set here marks
                    // the slot as modified for the clash check.
                    if (appearances[i].otherTextures != null)
                    {
                        bool hasTexture = false;
                        for (int j = 0; j < appearances[i].otherTextures.Count; j++)
                        {
                            renderer.materials[i].SetTexture(appearances[i].otherTextures[j].textureName, appearances[i].otherTextures[j].texture);
                            hasTexture = true;
                        }
                        if (hasTexture && !modifiedMaterials.Contains(i))
                        {
                            modifiedMaterials.Add(i);
                        }
                    }

                    if (appearances[i].setTint)
                    {
                        renderer.materials[i].SetColor("_Color", appearances[i].tint);
                        renderer.materials[i].SetColor("_SpecularColor", appearances[i].specular);
                    }

                    if (appearances[i].weatherAffected)
                    {
                        WeatherAffectedMaterialData newData = null;

                        for (int j = 0; j < currentlyEquippedWeatherAffectdMaterials.Count; j++)
                        {
                            if (currentlyEquippedWeatherAffectdMaterials[j].renderer == renderer && currentlyEquippedWeatherAffectdMaterials[j].materialIdx == i)
                            {
                                newData = currentlyEquippedWeatherAffectdMaterials[j];
                                newData.AddRequestor(requestor);
                                break;
                            }
                        }

                        if (newData == null)
                        {
                            newData = new WeatherAffectedMaterialData(requestor, renderer, i);
                            currentlyEquippedWeatherAffectdMaterials.Add(newData);
                        }

                        // Keeps one kind of weather data: custom variations, or a category name.
                        if (appearances[i].customWeatherData)
                        {
                            newData.customWeatherVariations = appearances[i].customWeatherVariations;
                        }
                        else
                        {
                            newData.defaultWeatherVariationsCategory = appearances[i].defaultWeatherVariationsCategory;
                        }
                    }
                }
            }

            // Shared copies of this renderer's materials are told to refresh.
            MaterialSharer materialSharer = renderer.GetComponent<MaterialSharer>();
            if (materialSharer != null)
            {
                materialSharer.OnMaterialChanged();
            }
        }

        return modifiedMaterials;
    }
    #endregion

    #region BlitLogic
    /// <summary>
    /// Values are copied into the existing list, so lastEquippedItems never refers to the same list
    /// as equippedItems.
    /// </summary>
    private void SaveEquippedItems()
    {
        lastEquippedItems.Clear();
        for (int i = 0; i < equippedItems.Count; i++)
        {
            lastEquippedItems.Add(equippedItems[i]);
        }
    }

    private void SaveEnabledBlitRules()
    {
        lastEnabledBlitRules.Clear();
        for (int i = 0; i < currentlyEnabledBlitRules.Count; i++)
        {
            lastEnabledBlitRules.Add(currentlyEnabledBlitRules[i]);
        }
    }

    private void SaveEnabledPositionAnchorRules()
    {
        lastEnabledPositionAnchorRules.Clear();
        for (int i = 0; i < currentlyEnabledPositionAnchorRules.Count; i++)
        {
            lastEnabledPositionAnchorRules.Add(currentlyEnabledPositionAnchorRules[i]);
        }
    }

    /// <summary>
    /// Queues for redraw every rule from the last session that drew onto this object's replaced
    /// material slots. A null list means every slot changed.
    /// </summary>
    private void CheckBlitClashesWithModifiedMaterials(string GOName, List<int> modifiedMaterials)
    {
        // Only rules from the session start are checked. Rules enabled during the session are
        // already queued by the diff as new.
        for (int i = 0; i < lastEnabledBlitRules.Count; i++)
        {
            // A rule drawn on fixed instances matches by target object name and destination slot.
            if (!lastEnabledBlitRules[i].attachToPosition)
            {
                for (int j = 0; j < lastEnabledBlitRules[i].blitInstances.Count; j++)
                {
                    if (GOName.Equals(lastEnabledBlitRules[i].blitInstances[j].goName))
                    {
                        if (modifiedMaterials == null || modifiedMaterials.Contains(lastEnabledBlitRules[i].blitInstances[j].destMaterialIdx))
                        {
                            if (!possiblyClashingBlitRules.Contains(lastEnabledBlitRules[i]))
                            {
                                possiblyClashingBlitRules.Add(lastEnabledBlitRules[i]);
                            }
                        }
                    }
                }
            }
            else if (positionAnchorRuleByRuleTag.ContainsKey(lastEnabledBlitRules[i].positionAnchorRuleTag))
            {
                // A tag rule matches through whichever enabled anchor rules of its tag point at
                // this object.
                var list = positionAnchorRuleByRuleTag[lastEnabledBlitRules[i].positionAnchorRuleTag];
                for (int j = 0; j < list.Count; j++)
                {
                    // Anchors are tested against the current enabled list, not the session-start
                    // snapshot.
                    if (!currentlyEnabledPositionAnchorRules.Contains(list[j])) { continue; }

                    if (GOName.Equals(list[j].blitInstance.goName))
                    {
                        if (modifiedMaterials == null || modifiedMaterials.Contains(list[j].blitInstance.destMaterialIdx))
                        {
                            if (!possiblyClashingBlitRules.Contains(lastEnabledBlitRules[i]))
                            {
                                possiblyClashingBlitRules.Add(lastEnabledBlitRules[i]);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares the current rules with the snapshot taken at session start. Removed rules are wiped
    /// from their textures. Added rules, plus any rule sharing a texture with a change, are queued
    /// for redraw. Discarding clears the whole texture, so every other rule on it must be drawn
    /// again.
    /// </summary>
    private void UpdateBlitsPreparation(List<int> changedWriteInstances = null, bool updateImmediately = false)
    {
        List<CharacterCustomizationModelSO.BlitRule> blitsToBeRemoved = new List<CharacterCustomizationModelSO.BlitRule>();
        List<CharacterCustomizationModelSO.BlitRule> totalPossibleClashes = new List<CharacterCustomizationModelSO.BlitRule>();

        // Clearing the shared queue also drops any rules that a delayed pass had not drawn yet.
        blitsToBeAdded.Clear();

        // Removed rules: enabled at session start but not now.
        for (int i = 0; i < lastEnabledBlitRules.Count; i++)
        {
            if (!currentlyEnabledBlitRules.Contains(lastEnabledBlitRules[i]))
            {
                blitsToBeRemoved.Add(lastEnabledBlitRules[i]);
            }
        }

        // Added rules: enabled now but not at session start.
        for (int i = 0; i < currentlyEnabledBlitRules.Count; i++)
        {
            if (!lastEnabledBlitRules.Contains(currentlyEnabledBlitRules[i]))
            {
                blitsToBeAdded.Add(currentlyEnabledBlitRules[i]);
            }
        }

        // Clash candidates disabled during the session are dropped here, since removed rules get
        // wiped instead of redrawn.
        for (int i = 0; i < possiblyClashingBlitRules.Count; i++)
        {
            if (currentlyEnabledBlitRules.Contains(possiblyClashingBlitRules[i]))
            {
                totalPossibleClashes.Add(possiblyClashingBlitRules[i]);
            }
        }

        possiblyClashingBlitRules.Clear();
        
        for (int i = 0; i < lastEnabledPositionAnchorRules.Count; i++)
        {
            if (!currentlyEnabledPositionAnchorRules.Contains(lastEnabledPositionAnchorRules[i]))
            {
                for (int j = 0; j < currentlyEnabledBlitRules.Count; j++)
                {
                    // When an anchor goes away, the rules attached to its tag have to be drawn
                    // elsewhere.
                    if (currentlyEnabledBlitRules[j].attachToPosition && lastEnabledPositionAnchorRules[i].ruleTag.Equals(currentlyEnabledBlitRules[j].positionAnchorRuleTag) && !totalPossibleClashes.Contains(currentlyEnabledBlitRules[j]))
                    {
                        totalPossibleClashes.Add(currentlyEnabledBlitRules[j]);
                    }
                }
            }
        }

        // A newly enabled anchor gives tag rules a new place to draw, so every enabled rule of its
        // tag is queued.
        for (int i = 0; i < currentlyEnabledPositionAnchorRules.Count; i++)
        {
            if (!lastEnabledPositionAnchorRules.Contains(currentlyEnabledPositionAnchorRules[i]))
            {
                for (int j = 0; j < currentlyEnabledBlitRules.Count; j++)
                {
                    if (currentlyEnabledBlitRules[j].attachToPosition && currentlyEnabledPositionAnchorRules[i].ruleTag.Equals(currentlyEnabledBlitRules[j].positionAnchorRuleTag) && !totalPossibleClashes.Contains(currentlyEnabledBlitRules[j]))
                    {
                        totalPossibleClashes.Add(currentlyEnabledBlitRules[j]);
                    }
                }
            }
        }

        // Text rules pointing at a changed text index are redrawn even if nothing was equipped.
        if (changedWriteInstances != null)
        {
            for (int i = 0; i < changedWriteInstances.Count; i++)
            {
                int changedWriteId = changedWriteInstances[i];

                for (int j = 0; j < currentlyEnabledBlitRules.Count; j++)
                {
                    if (currentlyEnabledBlitRules[j].writeText && currentlyEnabledBlitRules[j].writeInstanceRef == changedWriteId && !blitsToBeAdded.Contains(currentlyEnabledBlitRules[j]))
                    {
                        blitsToBeAdded.Add(currentlyEnabledBlitRules[j]);
                    }
                }
            }
        }

        // Worked case: rule A on object X, slot 0, property P is removed while rule B on the same
        // X, 0 and P stays. X's texture is wiped and B is queued, so B is drawn again on its own.
        for (int i = 0; i < blitsToBeRemoved.Count; i++)
        {
            CharacterCustomizationModelSO.BlitRule cRule = blitsToBeRemoved[i];

            if (!cRule.attachToPosition)
            {
                // Rules with no registered targets, or with a null target list, are skipped.
                if (!blitRuleToBlitInstancesGOs.ContainsKey(cRule)) { continue; }
                var instances = blitRuleToBlitInstancesGOs[cRule];
                if (instances == null) { continue; }

                for (int j = 0; j < instances.Count; j++)
                {
                    if (instances[j] != null)
                    {
                        // Wiping a target loses whatever other rules drew there, so those rules
                        // are queued too.
                        UnblitInstance(instances[j], cRule.blitInstances[j].destMaterialIdx, cRule.blitInstances[j].destMaterialTextureName);

                        for (int k = 0; k < currentlyEnabledBlitRules.Count; k++)
                        {
                            if (!currentlyEnabledBlitRules[k].attachToPosition)
                            {
                                for (int v = 0; v < currentlyEnabledBlitRules[k].blitInstances.Count; v++)
                                {
                                    if (currentlyEnabledBlitRules[k].blitInstances[v].goName.Equals(cRule.blitInstances[j].goName) && currentlyEnabledBlitRules[k].blitInstances[v].destMaterialIdx == cRule.blitInstances[j].destMaterialIdx && currentlyEnabledBlitRules[k].blitInstances[v].destMaterialTextureName.Equals(cRule.blitInstances[j].destMaterialTextureName))
                                    {
                                        if (!totalPossibleClashes.Contains(currentlyEnabledBlitRules[k]))
                                        {
                                            totalPossibleClashes.Add(currentlyEnabledBlitRules[k]);
                                        }
                                        // One matching instance is enough to queue a rule, so the
                                        // inner search stops there.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (!positionAnchorRuleByRuleTag.ContainsKey(currentlyEnabledBlitRules[k].positionAnchorRuleTag)) { continue; }
                                var possibleAnchorRules = positionAnchorRuleByRuleTag[currentlyEnabledBlitRules[k].positionAnchorRuleTag];
                                if (possibleAnchorRules == null) { continue; }

                                for (int v = 0; v < possibleAnchorRules.Count; v++)
                                {
                                    if (!currentlyEnabledPositionAnchorRules.Contains(possibleAnchorRules[v])) { continue; }

                                    if (possibleAnchorRules[v].blitInstance.goName.Equals(cRule.blitInstances[j].goName) && possibleAnchorRules[v].blitInstance.destMaterialIdx == cRule.blitInstances[j].destMaterialIdx && possibleAnchorRules[v].blitInstance.destMaterialTextureName.Equals(cRule.blitInstances[j].destMaterialTextureName))
                                    {
                                        if (!totalPossibleClashes.Contains(currentlyEnabledBlitRules[k]))
                                        {
                                            totalPossibleClashes.Add(currentlyEnabledBlitRules[k]);
                                        }
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            else
            {
                // A removed tag rule wipes the targets of every enabled anchor of its tag and
                // queues the rules drawn on those targets.
                if (!positionAnchorRuleByRuleTag.ContainsKey(cRule.positionAnchorRuleTag)) { continue; }
                var possibleAnchorRules = positionAnchorRuleByRuleTag[cRule.positionAnchorRuleTag];
                if (possibleAnchorRules == null) { continue; }

                for (int j = 0; j < possibleAnchorRules.Count; j++)
                {
                    if (!currentlyEnabledPositionAnchorRules.Contains(possibleAnchorRules[j])) { continue; }
                    if (positionAnchorRuleToBlitInstanceGOs.ContainsKey(possibleAnchorRules[j]))
                    {
                        GameObject instance = positionAnchorRuleToBlitInstanceGOs[possibleAnchorRules[j]];

                        if (instance != null)
                        {
                            UnblitInstance(instance, possibleAnchorRules[j].blitInstance.destMaterialIdx, possibleAnchorRules[j].blitInstance.destMaterialTextureName);

                            for (int k = 0; k < currentlyEnabledBlitRules.Count; k++)
                            {
                                if (!currentlyEnabledBlitRules[k].attachToPosition)
                                {
                                    for (int v = 0; v < currentlyEnabledBlitRules[k].blitInstances.Count; v++)
                                    {
                                        if (currentlyEnabledBlitRules[k].blitInstances[v].goName.Equals(possibleAnchorRules[j].blitInstance.goName) && currentlyEnabledBlitRules[k].blitInstances[v].destMaterialIdx == possibleAnchorRules[j].blitInstance.destMaterialIdx && currentlyEnabledBlitRules[k].blitInstances[v].destMaterialTextureName.Equals(possibleAnchorRules[j].blitInstance.destMaterialTextureName))
                                        {
                                            if (!totalPossibleClashes.Contains(currentlyEnabledBlitRules[k]))
                                            {
                                                totalPossibleClashes.Add(currentlyEnabledBlitRules[k]);
                                            }
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!positionAnchorRuleByRuleTag.ContainsKey(currentlyEnabledBlitRules[k].positionAnchorRuleTag)) { continue; }
                                    var possibleAnchorRules2 = positionAnchorRuleByRuleTag[currentlyEnabledBlitRules[k].positionAnchorRuleTag];
                                    if (possibleAnchorRules2 == null) { continue; }

                                    for (int v = 0; v < possibleAnchorRules2.Count; v++)
                                    {
                                        if (!currentlyEnabledPositionAnchorRules.Contains(possibleAnchorRules2[v])) { continue; }

                                        if (possibleAnchorRules2[v].blitInstance.goName.Equals(possibleAnchorRules[j].blitInstance.goName) && possibleAnchorRules2[v].blitInstance.destMaterialIdx == possibleAnchorRules[j].blitInstance.destMaterialIdx && possibleAnchorRules2[v].blitInstance.destMaterialTextureName.Equals(possibleAnchorRules[j].blitInstance.destMaterialTextureName))
                                        {
                                            if (!totalPossibleClashes.Contains(currentlyEnabledBlitRules[k]))
                                            {
                                                totalPossibleClashes.Add(currentlyEnabledBlitRules[k]);
                                            }
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        // Each added rule's targets are checked against every enabled rule, the added rule among
        // them. The target is wiped whenever one of them joins the clash list, and nothing is
        // drawn until the queue runs, so the redraw starts from empty contents.
        for (int i = 0; i < blitsToBeAdded.Count; i++)
        {
            CharacterCustomizationModelSO.BlitRule cRule = blitsToBeAdded[i];

            if (!cRule.attachToPosition)
            {
                if (!blitRuleToBlitInstancesGOs.ContainsKey(cRule)) { continue; }
                var instances = blitRuleToBlitInstancesGOs[cRule];
                if (instances == null) { continue; }

                for (int j = 0; j < instances.Count; j++)
                {
                    if (instances[j] != null)
                    {
                        for (int k = 0; k < currentlyEnabledBlitRules.Count; k++)
                        {
                            if (!currentlyEnabledBlitRules[k].attachToPosition)
                            {
                                for (int v = 0; v < currentlyEnabledBlitRules[k].blitInstances.Count; v++)
                                {
                                    if (currentlyEnabledBlitRules[k].blitInstances[v].goName.Equals(cRule.blitInstances[j].goName) && currentlyEnabledBlitRules[k].blitInstances[v].destMaterialIdx == cRule.blitInstances[j].destMaterialIdx && currentlyEnabledBlitRules[k].blitInstances[v].destMaterialTextureName.Equals(cRule.blitInstances[j].destMaterialTextureName))
                                    {
                                        if (!totalPossibleClashes.Contains(currentlyEnabledBlitRules[k]))
                                        {
                                            totalPossibleClashes.Add(currentlyEnabledBlitRules[k]);

                                            // A target is cleared only the first time a rule
                                            // sharing it is queued, so a new rule does not stack
                                            // on an old drawing.
                                            UnblitInstance(instances[j], cRule.blitInstances[j].destMaterialIdx, cRule.blitInstances[j].destMaterialTextureName);
                                        }
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (!positionAnchorRuleByRuleTag.ContainsKey(currentlyEnabledBlitRules[k].positionAnchorRuleTag)) { continue; }
                                var possibleAnchorRules = positionAnchorRuleByRuleTag[currentlyEnabledBlitRules[k].positionAnchorRuleTag];
                                if (possibleAnchorRules == null) { continue; }

                                for (int v = 0; v < possibleAnchorRules.Count; v++)
                                {
                                    if (!currentlyEnabledPositionAnchorRules.Contains(possibleAnchorRules[v])) { continue; }

                                    if (possibleAnchorRules[v].blitInstance.goName.Equals(cRule.blitInstances[j].goName) && possibleAnchorRules[v].blitInstance.destMaterialIdx == cRule.blitInstances[j].destMaterialIdx && possibleAnchorRules[v].blitInstance.destMaterialTextureName.Equals(cRule.blitInstances[j].destMaterialTextureName))
                                    {
                                        if (!totalPossibleClashes.Contains(currentlyEnabledBlitRules[k]))
                                        {
                                            totalPossibleClashes.Add(currentlyEnabledBlitRules[k]);

                                            UnblitInstance(instances[j], cRule.blitInstances[j].destMaterialIdx, cRule.blitInstances[j].destMaterialTextureName);
                                        }
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            else
            {
                if (!positionAnchorRuleByRuleTag.ContainsKey(cRule.positionAnchorRuleTag)) { continue; }
                var possibleAnchorRules = positionAnchorRuleByRuleTag[cRule.positionAnchorRuleTag];
                if (possibleAnchorRules == null) { continue; }

                for (int j = 0; j < possibleAnchorRules.Count; j++)
                {
                    if (!currentlyEnabledPositionAnchorRules.Contains(possibleAnchorRules[j])) { continue; }

                    if (positionAnchorRuleToBlitInstanceGOs.ContainsKey(possibleAnchorRules[j]))
                    {
                        GameObject instance = positionAnchorRuleToBlitInstanceGOs[possibleAnchorRules[j]];

                        if (instance != null)
                        {
                            for (int k = 0; k < currentlyEnabledBlitRules.Count; k++)
                            {
                                if (!currentlyEnabledBlitRules[k].attachToPosition)
                                {
                                    for (int v = 0; v < currentlyEnabledBlitRules[k].blitInstances.Count; v++)
                                    {
                                        if (currentlyEnabledBlitRules[k].blitInstances[v].goName.Equals(possibleAnchorRules[j].blitInstance.goName) && currentlyEnabledBlitRules[k].blitInstances[v].destMaterialIdx == possibleAnchorRules[j].blitInstance.destMaterialIdx && currentlyEnabledBlitRules[k].blitInstances[v].destMaterialTextureName.Equals(possibleAnchorRules[j].blitInstance.destMaterialTextureName))
                                        {
                                            if (!totalPossibleClashes.Contains(currentlyEnabledBlitRules[k]))
                                            {
                                                totalPossibleClashes.Add(currentlyEnabledBlitRules[k]);

                                                UnblitInstance(instance, possibleAnchorRules[j].blitInstance.destMaterialIdx, possibleAnchorRules[j].blitInstance.destMaterialTextureName);
                                            }
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!positionAnchorRuleByRuleTag.ContainsKey(currentlyEnabledBlitRules[k].positionAnchorRuleTag)) { continue; }
                                    var possibleAnchorRules2 = positionAnchorRuleByRuleTag[currentlyEnabledBlitRules[k].positionAnchorRuleTag];
                                    if (possibleAnchorRules2 == null) { continue; }

                                    for (int v = 0; v < possibleAnchorRules2.Count; v++)
                                    {
                                        if (!currentlyEnabledPositionAnchorRules.Contains(possibleAnchorRules2[v])) { continue; }

                                        if (possibleAnchorRules2[v].blitInstance.goName.Equals(possibleAnchorRules[j].blitInstance.goName) && possibleAnchorRules2[v].blitInstance.destMaterialIdx == possibleAnchorRules[j].blitInstance.destMaterialIdx && possibleAnchorRules2[v].blitInstance.destMaterialTextureName.Equals(possibleAnchorRules[j].blitInstance.destMaterialTextureName))
                                        {
                                            if (!totalPossibleClashes.Contains(currentlyEnabledBlitRules[k]))
                                            {
                                                totalPossibleClashes.Add(currentlyEnabledBlitRules[k]);

                                                UnblitInstance(instance, possibleAnchorRules[j].blitInstance.destMaterialIdx, possibleAnchorRules[j].blitInstance.destMaterialTextureName);
                                            }
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        // Clash rules are merged after the additions and text changes, without duplicates.
        for (int i = 0; i < totalPossibleClashes.Count; i++)
        {
            if (!blitsToBeAdded.Contains(totalPossibleClashes[i]))
            {
                blitsToBeAdded.Add(totalPossibleClashes[i]);
            }
        }

        // OrderBy is stable, so rules with the same priority keep their queue order. A priority
        // below 1 discards the previous contents, so such rules should come first.
        blitsToBeAdded = blitsToBeAdded.OrderBy(a => a.blitPriority).ToList();

        // Resetting the index and timer makes the next delayed Update start drawing at once from
        // the first rule.
        blitsToBeAddedIdx = 0;
        timeToWait = 0;

        if (updateImmediately)
        {
            UpdateBlits(false);
        }
    }

    /// <summary>
    /// In delayed mode, drawing pauses once the stopwatch has passed 10 ms. The stopwatch is reset
    /// only when a pause starts, so the budget adds up across rules. Non-delayed mode draws
    /// everything now and also finalizes an empty queue.
    /// </summary>
    public void UpdateBlits(bool delayed)
    {
        // A finished or empty queue in delayed mode returns without any work. Only the immediate
        // mode runs the material-sharing copy here.
        if (blitsToBeAddedIdx >= blitsToBeAdded.Count)
        {
            if (!delayed)
            {
                CheckRuntimeMaterialSharingObjects();

                blitsToBeAddedIdx = 0;
                blitsToBeAdded.Clear();
                timeToWait = 0;
            }

            return;
        }        

        // The pause shrinks by one frame's time per call.
        timeToWait -= Time.deltaTime;

        // In immediate mode the loop runs until the queue ends. In delayed mode it also stops as
        // soon as a pause has been set.
        while (!delayed || timeToWait <= 0f)
        {
            if (delayed)
            {
                sw.Start();
            }

            int i = blitsToBeAddedIdx;
            CharacterCustomizationModelSO.BlitRule cRule = blitsToBeAdded[i];

            if (!cRule.attachToPosition)
            {
                if (blitRuleToBlitInstancesGOs.ContainsKey(cRule))
                {
                    List<GameObject> instances = blitRuleToBlitInstancesGOs[cRule];
                    if (instances != null)
                    {
                        for (int j = 0; j < instances.Count; j++)
                        {
                            if (instances[j] != null)
                            {
                                Rect? destRect = null;
                                Rect? srcRect = null;
                                // Without customRects both rects stay null for fixed targets, and
                                // the blitter receives null. Tag targets get the full rect
                                // instead, further down.
                                if (cRule.customRects)
                                {
                                    srcRect = cRule.sourceRect;
                                    if (cRule.blitInstances[j].useSpecificDestRect)
                                    {
                                        destRect = cRule.blitInstances[j].instanceSpecificBlitRect;
                                    }
                                    else
                                    {
                                        destRect = cRule.destRect;
                                    }
                                }

                                // blitPriority below 1 sets discardPrevious. For example, priority
                                // 0 replaces the texture contents, while priority 1 draws over
                                // them.
                                BlitInstance(new BlitInstanceData(instances[j], cRule.blitInstances[j].destMaterialIdx, cRule.blitInstances[j].destMaterialTextureName, cRule.renderTextureMinSquare, cRule.renderTextureGeneratorGroupId, destRect, srcRect, cRule.blitMaterial, cRule.blitTexture, cRule.tint, cRule.specular, cRule.customParameters, (cRule.blitPriority < 1), cRule.writeText ? cRule.writeInstanceRef : null, cRule.textPosition, cRule.textDefinition, ref cRule));
                            }
                        }
                    }
                }
            }
            else
            {
                if (positionAnchorRuleByRuleTag.ContainsKey(cRule.positionAnchorRuleTag))
                {
                    var list = positionAnchorRuleByRuleTag[cRule.positionAnchorRuleTag];
                    if (list != null)
                    {
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (currentlyEnabledPositionAnchorRules.Contains(list[j]) && positionAnchorRuleToBlitInstanceGOs.ContainsKey(list[j]))
                            {
                                GameObject instance = positionAnchorRuleToBlitInstanceGOs[list[j]];

                                if (instance != null)
                                {
                                    Rect? destRect = null;
                                    Rect? srcRect = null;
                                    if (cRule.customRects)
                                    {
                                        srcRect = cRule.sourceRect;
                                        if (list[j].blitInstance.useSpecificDestRect)
                                        {
                                            destRect = list[j].blitInstance.instanceSpecificBlitRect;
                                        }
                                        else
                                        {
                                            destRect = cRule.destRect;
                                        }
                                    }
                                    else
                                    {
                                        // The default is the full 0-to-1 rect, which the anchor
                                        // then scales and moves.
                                        srcRect = new Rect(0f, 0f, 1f, 1f);
                                        destRect = new Rect(0f, 0f, 1f, 1f);
                                    }
                                    // Scaling runs before RePositionOnPivot, so the anchor's
                                    // center and the rule's pivot set the final placement.
                                    destRect = destRect.Value.Scale(list[j].blitRectScaleFactor, list[j].blitRectScaleFactor, Vector2.zero);
                                    destRect = destRect.Value.RePositionOnPivot(list[j].blitRectCenter, cRule.positionAnchorPivot);

                                    BlitInstance(new BlitInstanceData(instance, list[j].blitInstance.destMaterialIdx, list[j].blitInstance.destMaterialTextureName, cRule.renderTextureMinSquare, cRule.renderTextureGeneratorGroupId, destRect, srcRect, cRule.blitMaterial, cRule.blitTexture, cRule.tint, cRule.specular, cRule.customParameters, (cRule.blitPriority < 1), cRule.writeText ? cRule.writeInstanceRef : null, cRule.textPosition, cRule.textDefinition, ref cRule));
                                }
                            }
                        }
                    }
                }
            }

            if (delayed)
            {
                sw.Stop();
                if (sw.ElapsedMilliseconds > 10)
                {
                    // For example, 25 ms of drawing pauses for 0.025 + 0.166 = 0.191 s.
                    timeToWait = ((float)sw.ElapsedMilliseconds) / 1000f + 0.166f; //si tarda mas de 10 milisegundos pausar x tiempo de espera en segundos, delayear los blits
                    sw.Reset();
                }
            }

            // The index moves on even when the rule drew nothing, so a rule with no live targets
            // is passed over.
            blitsToBeAddedIdx++;

            // After the last rule, materials are copied to the sharing objects, so they receive
            // the finished textures.
            if (blitsToBeAddedIdx >= blitsToBeAdded.Count)
            {
                CheckRuntimeMaterialSharingObjects();

                blitsToBeAddedIdx = 0;
                blitsToBeAdded.Clear();
                timeToWait = 0f;
                break;
            }
        }
    }

    /// <summary>
    /// Draws one rule onto one target. A render texture is created the first time a slot is drawn
    /// onto.
    /// </summary>
    private void BlitInstance(BlitInstanceData data)
    {
        if (data.go == null) { return; }
        Renderer renderer = data.go.GetComponent<Renderer>();
        if (renderer == null) { return; }

        // A slot index beyond the renderer's materials skips the draw quietly.
        if (renderer.materials == null || renderer.materials.Length <= data.destMaterialIdx) {
            return;
        }

        RenderTexture renderTexture = null;
        var tex = renderer.materials[data.destMaterialIdx].GetTexture(data.destMaterialTextureName);

        if (tex != null)
        {
            // A texture that is not a RenderTexture counts as missing, so a render texture is made
            // below and replaces it in that property.
            renderTexture = tex as RenderTexture;
        }

        bool addMaterialSharer = false;

        if (renderTexture == null)
        {
            // Without a blit texture, a text-only rule uses renderTextureMinSquare for both sides.
            int width = data.blitTexture != null ? data.blitTexture.width : data.renderTextureMinSquare;
            int height = data.blitTexture != null ? data.blitTexture.height : data.renderTextureMinSquare;

            // The minimum size applies only when it is larger than both sides. For example, a
            // 256x128 texture with a minimum of 512 becomes 512. Only the width reaches the
            // generator.
            if (data.renderTextureMinSquare > width && data.renderTextureMinSquare > height)
            {
                width = height = data.renderTextureMinSquare;
            }

            // The group id is clamped into the list's range, so a negative or overlarge id uses
            // the first or last group.
            int generatorGroupIdx = Math.Min(Math.Max(data.renderTextureGeneratorGroupId, 0), renderTextureGeneratorGroups.Count - 1);

            renderTexture = Manager<RenderTextureGenerator>.Get().GenerateRenderTexture(width, renderTextureGeneratorGroups[generatorGroupIdx]);
            
            // A new render texture changes what the material shows, so the renderer's
            // MaterialSharer is told at the end.
            addMaterialSharer = true;

            if (data.blitTexture != null) { renderTexture.wrapMode = data.blitTexture.wrapMode; }
            renderTexture.useMipMap = true;
            renderTexture.autoGenerateMips = true;
            renderTexture.anisoLevel = 2;

            renderer.materials[data.destMaterialIdx].SetTexture(data.destMaterialTextureName, renderTexture);

            if (!instantiatedRenderTextures.ContainsKey(renderer))
            {
                instantiatedRenderTextures.Add(renderer, new Dictionary<int, List<string>>());
            }

            if (!instantiatedRenderTextures[renderer].ContainsKey(data.destMaterialIdx))
            {
                instantiatedRenderTextures[renderer].Add(data.destMaterialIdx, new List<string>());
            }

            // Recorded so that ApplyAppearances can release the texture when the material is
            // replaced.
            instantiatedRenderTextures[renderer][data.destMaterialIdx].Add(data.destMaterialTextureName);

            renderTexture.DiscardContents();
            // A new texture has undefined contents, so the first blit must replace them.
            data.discardPrevious = true;
        }

        if (data.blitTexture != null)
        {
            if (data.blitMaterial != null)
            {
                // Tint and specular are written into the rule's blit material on every draw, so
                // the last rule drawn with a material leaves its colors on it.
                data.blitMaterial.SetColor("_Color", data.tint);
                data.blitMaterial.SetColor("_SpecularColor", data.specular);

                if (data.customParameters != null)
                {
                    for (int i = 0; i < data.customParameters.Count; i++)
                    {
                        switch (data.customParameters[i].type)
                        {
                            case CharacterCustomizationModelSO.BlitRule.ParameterType.Color:
                                data.blitMaterial.SetColor(data.customParameters[i].name, data.customParameters[i].myColor);
                                break;
                            case CharacterCustomizationModelSO.BlitRule.ParameterType.Float:
                                data.blitMaterial.SetFloat(data.customParameters[i].name, data.customParameters[i].myFloat);
                                break;
                            case CharacterCustomizationModelSO.BlitRule.ParameterType.Int:
                                data.blitMaterial.SetInt(data.customParameters[i].name, data.customParameters[i].myInt);
                                break;
                            case CharacterCustomizationModelSO.BlitRule.ParameterType.Texture:
                                data.blitMaterial.SetTexture(data.customParameters[i].name, data.customParameters[i].myTexture);
                                break;
                        }
                    }
                }
            }

            // The image is blitted only when there is a blit texture. A text-only rule still gets
            // its render texture and its text.
            TextureBlitter.Blit(renderTexture, data.blitTexture, data.destRect, data.srcRect, data.blitMaterial, data.discardPrevious);
        }

        // Text is drawn after the image, in upper case, and only for an index inside the stored
        // texts.
        if (textToTextureUtility != null && data.refWriteInstance != null && data.refWriteInstance.HasValue && data.refWriteInstance.Value >= 0 && writeInstances != null && writeInstances.Count > data.refWriteInstance.Value)
        {
            // For example, with two stored texts, index 1 draws the second text, while index 2
            // draws nothing.
            TextToTexture.Request request = new TextToTexture.Request
            {
                renderTexture = renderTexture,
                text = writeInstances[data.refWriteInstance.Value].ToUpper(),
                textPosition = data.textPosition,
                textDefinition = data.textDefinition
            };

            textToTextureUtility.RenderText(request);
        }

        if(addMaterialSharer)
        {
            MaterialSharer materialSharer = renderer.GetComponent<MaterialSharer>();
            if(materialSharer != null)
            {
                materialSharer.OnMaterialChanged();
            }
        }
    }

    /// <summary>
    /// Clears the contents but keeps the render texture, so the next blit can reuse it.
    /// </summary>
    private void UnblitInstance(GameObject go, int destMaterialIdx, string destMaterialTextureName)
    {
        if (go == null) { return; }
        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer == null) { return; }
        if (renderer.materials == null || renderer.materials.Length <= destMaterialIdx) { return; }

        // Only render textures are cleared. A plain texture in that property is left as it is.
        var tex = renderer.materials[destMaterialIdx].GetTexture(destMaterialTextureName);

        if (tex != null)
        {
            RenderTexture rt = tex as RenderTexture;
            if (rt != null)
            {
                rt.DiscardContents();
            }
        }
    }
    #endregion
    /// <summary>
    /// Snapshots what is equipped and enabled, so FinalizeSession and the blit diff can compare
    /// against it.
    /// </summary>
    private void InitializeSession()
    {
        // Weather handling is reset at session start and set up again at the end of
        // FinalizeSession, so both ends of every session touch WeatherManager.
        WeatherManager.Instance.ResetWeather(true);
        SaveEquippedItems();
        SaveEnabledBlitRules();
        SaveEnabledPositionAnchorRules();
    }

    /// <summary>
    /// The order matters. Objects are shown or hidden first, then alternative objects, then kit
    /// fallbacks are recorded before type fallbacks equip. A fallback that equipped means the
    /// object pass runs again.
    /// </summary>
    private void FinalizeSession(bool equipFallbacksIfNeeded = true, bool updateBlits = true, bool updateBlitsImmediately = false, bool changedWriteInstancesBefore = false)
    {
        neverEquippedAnything = false;

        if (shouldHaveEquippedItems != null)
        {
            // The whole pending list is sent on every finalize, including items already requested
            // in an earlier session.
            myManager.RequestLoadPackages(shouldHaveEquippedItems);
        }

        CheckNeededAndExcludedGOs();
        CheckAlternativeGOToUse();
        if (EnableTempFallbacks)
        {
            EvaluateTempFallbacksForOfficialKits();
        }
        // CheckTypesFallbacks equips through EquipInternal with isInternalLoop, so the fallbacks
        // join this session without a nested finalize.
        if (equipFallbacksIfNeeded && CheckTypesFallbacks())
        {
            // Only the needed and excluded pass is repeated. Alternative objects and kit fallbacks
            // are not evaluated again for the fallback items.
            CheckNeededAndExcludedGOs();
        }
        if (updateBlits)
        {
            // When the texts changed, every index from 0 to Count - 1 counts as changed.
            if (changedWriteInstancesBefore)
            {
                List<int> changedIds = new List<int>();
                for (int i = 0; i < writeInstances.Count; i++)
                {
                    changedIds.Add(i);
                }

                UpdateBlitsPreparation(changedIds, updateBlitsImmediately);
            }
            else
            {
                UpdateBlitsPreparation(null, updateBlitsImmediately);
            }
        }

        if (MATERIAL_INST > MATERIAL_INST_MAX)
        {
            MATERIAL_INST = 0;
            Manager<ResourcesUnloaderManager>.Get().RequestUnloadUnusedAssets();
        }

        WeatherManager.Instance.SetupAutoConfigurableCharacters(true);
    }
    #region SessionFinalizaction
    private void CheckNeededAndExcludedGOs()
    {
        // Objects hidden by an item that was removed are shown again, but only when they are the
        // main object of an item still equipped.
        for (int i = 0; i < lastEquippedItems.Count; i++)
        {
            if (!equippedItems.Contains(lastEquippedItems[i]) && equippedItemsExcludedObjects.ContainsKey(lastEquippedItems[i]))
            {
                for (int j = 0; j < equippedItemsExcludedObjects[lastEquippedItems[i]].Count; j++)
                {
                    for (int k = 0; k < equippedItems.Count; k++)
                    {
                        CustomizationItemData cirCoverId = myManager.GetCustomizationItem(equippedItems[k]);
                        if (modelDataToInGameReferences.ContainsKey(cirCoverId.model))
                        {
                            CharacterCustomizationModelInGame bodyCoverId = modelDataToInGameReferences[cirCoverId.model];

                            if (bodyCoverId.GO != null && bodyCoverId.GO == equippedItemsExcludedObjects[lastEquippedItems[i]][j])
                            {
                                bodyCoverId.GO.SetActive(true);
                            }
                        }
                    }
                }
            }
        }

        // The map is rebuilt on every pass, so it holds only what the current outfit hides.
        equippedItemsExcludedObjects.Clear();

        for (int i = 0; i < equippedItems.Count; i++)
        {
            CustomizationItemData itemCustomizationId = myManager.GetCustomizationItem(equippedItems[i]);
            equippedItemsExcludedObjects.Add(equippedItems[i], new List<GameObject>());
            if (itemCustomizationId != null && itemCustomizationId.model != null)
            {
                if (itemCustomizationId.model.excludedObjects != null && itemCustomizationId.model.excludedObjects.Count > 0)
                {
                    // An equipped item's model is always a key here, because an id is added to
                    // equippedItems only after EquipModel finds its model.
                    CharacterCustomizationModelInGame modelInGame = modelDataToInGameReferences[itemCustomizationId.model];
                    CharacterCustomizationModelSO.GOAlternatives last = null;
                    int counter = 0;
                    int z = -1;
                    // Picks the alternative with the most equipped items and types. The first
                    // entry is the default, and ties keep the earlier one.
                    for (int j = 0; j < itemCustomizationId.model.excludedObjects.Count; j++)
                    {
                        // For example, with alternatives 0, 1 and 2, where 1 matches one equipped
                        // item and 2 matches two, z ends at 2. If both matched one, z would stay
                        // at 1. An alternative with null equippedItems is chosen only when it is
                        // the first.
                        if (last == null)
                        {
                            last = itemCustomizationId.model.excludedObjects[j];
                            z = j;
                        }
                        else
                        {
                            if (itemCustomizationId.model.excludedObjects[j].equippedItems != null)
                            {
                                int implicits = 0;
                                for (int k = 0; k < itemCustomizationId.model.excludedObjects[j].equippedItems.Count; k++)
                                {
                                    if (IsEquipped(itemCustomizationId.model.excludedObjects[j].equippedItems[k]))
                                    {
                                        implicits++;
                                    }
                                }

                                for (int k = 0; k < itemCustomizationId.model.excludedObjects[j].equippedTypes.Count; k++)
                                {
                                    if (IsTypeEquipped(itemCustomizationId.model.excludedObjects[j].equippedTypes[k]))
                                    {
                                        implicits++;
                                    }
                                }

                                if (implicits > counter)
                                {
                                    last = itemCustomizationId.model.excludedObjects[j];
                                    counter = implicits;
                                    z = j;
                                }
                            }
                        }
                    }
                    // Only the chosen alternative's objects are hidden. Objects of the other
                    // alternatives keep their state.
                    if (modelInGame.excludedGOs[z] != null)
                    {
                        for (int j = 0; j < modelInGame.excludedGOs[z].Count; j++)
                        {
                            if (modelInGame.excludedGOs[z][j] != null)
                            {
                                equippedItemsExcludedObjects[equippedItems[i]].Add(modelInGame.excludedGOs[z][j]);
                                modelInGame.excludedGOs[z][j].SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        // Needed objects are handled after excluded ones, so an object excluded by one item and
        // needed by another ends up active.
        List<GameObject> neededObjectsTurnedOnDuringLoop = new List<GameObject>();
        for (int i = 0; i < equippedItems.Count; i++)
        {
            CustomizationItemData itemCustomizationId = myManager.GetCustomizationItem(equippedItems[i]);
            if (itemCustomizationId != null && itemCustomizationId.model != null)
            {
                if (itemCustomizationId.model.neededObjects != null && itemCustomizationId.model.neededObjects.Count > 0)
                {
                    CharacterCustomizationModelInGame modelInGame = modelDataToInGameReferences[itemCustomizationId.model];
                    CharacterCustomizationModelSO.GOAlternatives last = null;
                    int counter = 0;
                    int z = -1;
                    for (int j = 0; j < itemCustomizationId.model.neededObjects.Count; j++)
                    {
                        if (last == null)
                        {
                            last = itemCustomizationId.model.neededObjects[j];
                            z = j;
                        }
                        else
                        {
                            if (itemCustomizationId.model.neededObjects[j].equippedItems != null)
                            {
                                int implicits = 0;
                                for (int k = 0; k < itemCustomizationId.model.neededObjects[j].equippedItems.Count; k++)
                                {
                                    if (IsEquipped(itemCustomizationId.model.neededObjects[j].equippedItems[k]))
                                    {
                                        implicits++;
                                    }
                                }

                                for (int k = 0; k < itemCustomizationId.model.neededObjects[j].equippedTypes.Count; k++)
                                {
                                    if (IsTypeEquipped(itemCustomizationId.model.neededObjects[j].equippedTypes[k]))
                                    {
                                        implicits++;
                                    }
                                }

                                if (implicits > counter)
                                {
                                    last = itemCustomizationId.model.neededObjects[j];
                                    counter = implicits;
                                    z = j;
                                }
                            }
                        }
                    }

                    // Every other needed alternative is hidden, unless an earlier item in this
                    // pass turned that object on.
                    for (int j = 0; j < itemCustomizationId.model.neededObjects.Count; j++)
                    {
                        if (itemCustomizationId.model.neededObjects[j] != last)
                        {
                            if (modelInGame.neededGOs[j] != null)
                            {
                                for (int k = 0; k < modelInGame.neededGOs[j].Count; k++)
                                {
                                    if (modelInGame.neededGOs[j][k] != null && !neededObjectsTurnedOnDuringLoop.Contains(modelInGame.neededGOs[j][k]))
                                    {
                                        modelInGame.neededGOs[j][k].SetActive(false);
                                    }
                                }
                            }
                        }
                    }

                    if (modelInGame.neededGOs[z] != null)
                    {
                        for (int j = 0; j < modelInGame.neededGOs[z].Count; j++)
                        {
                            if (modelInGame.neededGOs[z][j] != null)
                            {
                                modelInGame.neededGOs[z][j].SetActive(true);
                                // A newly shown object may carry rules that must be drawn again.
                                CheckBlitClashesWithModifiedMaterials(modelInGame.neededGOs[z][j].name, null);
                                if (!neededObjectsTurnedOnDuringLoop.Contains(modelInGame.neededGOs[z][j]))
                                {
                                    neededObjectsTurnedOnDuringLoop.Add(modelInGame.neededGOs[z][j]);
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    private void CheckAlternativeGOToUse()
    {
        for (int i = 0; i < equippedItems.Count; i++)
        {
            CustomizationItemData itemCustomizationId = myManager.GetCustomizationItem(equippedItems[i]);
            if (itemCustomizationId != null && itemCustomizationId.model != null)
            {
                if (itemCustomizationId.model.alternativeGOs != null && itemCustomizationId.model.alternativeGOs.Count > 0)
                {
                    CharacterCustomizationModelInGame modelInGame = modelDataToInGameReferences[itemCustomizationId.model];
                    
                    // Several alternatives can share one object. Once one enables it, a later
                    // failing condition does not hide it.
                    List<GameObject> alreadyEnabled = new List<GameObject>();

                    for (int j = 0; j < modelInGame.alternativeGO.Count; j++)
                    {
                        if (modelInGame.alternativeGO[j].GO != null && modelInGame.alternativeGO[j].conditions != null)
                        {
                            // Conditions read activeSelf, so they see the result of the needed and
                            // excluded pass that ran just before.
                            if (AlternativeObjectConditionVerified(modelInGame.alternativeGO[j].conditionsAreInOR, modelInGame.alternativeGO[j].conditions))
                            {
                                modelInGame.alternativeGO[j].GO.SetActive(true);
                                // The model's main appearances are applied to the alternative
                                // object too, and clashes are checked under its own name.
                                if (itemCustomizationId.model.AppearancesList != null && itemCustomizationId.model.AppearancesList.Count > 0)
                                {
                                    Renderer modelInGameRenderer = modelInGame.alternativeGO[j].GO.GetComponent<Renderer>();
                                    if (modelInGameRenderer == null)
                                    {
                                        modelInGameRenderer = modelInGame.alternativeGO[j].GO.GetComponentInChildren<Renderer>();
                                    }
                                    List<int> modifiedMaterials = ApplyAppearances(modelInGameRenderer, itemCustomizationId.model.AppearancesList, itemCustomizationId.model);
                                    CheckBlitClashesWithModifiedMaterials(modelInGame.alternativeGO[j].GO.name, modifiedMaterials);
                                }
                                if (!alreadyEnabled.Contains(modelInGame.alternativeGO[j].GO))
                                {
                                    alreadyEnabled.Add(modelInGame.alternativeGO[j].GO);
                                }
                            }
                            else
                            {
                                if (!alreadyEnabled.Contains(modelInGame.alternativeGO[j].GO))
                                {
                                    modelInGame.alternativeGO[j].GO.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// When a kit piece goes on, the non-kit item it replaced is remembered as that type's
    /// fallback, so it comes back when the kit is removed. Equipping a non-kit item of the type
    /// forgets the fallback.
    /// </summary>
    private void EvaluateTempFallbacksForOfficialKits()
    {
        for (int i = 0; i < equippedItems.Count; i++)
        {
            CustomizationItemData itemCustomizationId = myManager.GetCustomizationItem(equippedItems[i]);

            if (itemCustomizationId != null && itemCustomizationId.model != null)
            {
                if (itemCustomizationId.HasOfficialKit())
                {
                    for (int j = 0; j < lastEquippedItems.Count; j++)
                    {
                        CustomizationItemData oldCustomizationId = myManager.GetCustomizationItem(lastEquippedItems[j]);
                        if (oldCustomizationId != null)
                        {
                            // For example, if a plain shirt was worn at session start and a kit
                            // shirt of the same type is worn now, the plain shirt becomes that
                            // type's fallback, and the first match in lastEquippedItems wins. An
                            // old item of a type the kit piece excludes is stored under the kit
                            // piece's type, not its own.
                            if (oldCustomizationId.type == itemCustomizationId.type || (itemCustomizationId.type.excludedTypes != null && itemCustomizationId.type.excludedTypes.Contains(oldCustomizationId.type)))
                            {
                                if (!oldCustomizationId.HasOfficialKit())
                                {
                                    tempFallbacks[itemCustomizationId.type] = oldCustomizationId;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (tempFallbacks.ContainsKey(itemCustomizationId.type))
                    {
                        tempFallbacks.Remove(itemCustomizationId.type);
                    }
                }
            }
        }
    }

    /// <summary>
    /// OR over an empty list is false. AND over an empty list is true, and a missing object counts
    /// as a failed condition.
    /// </summary>
    private bool AlternativeObjectConditionVerified(bool or, List<GameObject> conditions)
    {
        if (or)
        {
            for (int j = 0; j < conditions.Count; j++)
            {
                // activeSelf reads the object's own flag, so a condition object under a hidden
                // parent still counts as active.
                if (conditions[j] != null && conditions[j].activeSelf)
                {
                    return true;
                }
            }

            return false;
        }

        for (int j = 0; j < conditions.Count; j++)
        {
            if (conditions[j] == null || !conditions[j].activeSelf)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Equips the fallback of every type left empty, preferring a temporary fallback. A type that
    /// an equipped item's type excludes stays empty. Returns true if anything was equipped.
    /// </summary>
    private bool CheckTypesFallbacks()
    {
        List<int> types = myManager.GetCustomizationItemTypeIds();
        bool wentDefault = false;
        for (int i = 0; i < types.Count; i++)
        {
            CustomizationItemType cit = myManager.GetCustomizationItemType(types[i]);
            // Types with no items list, or with neither kind of fallback, are skipped.
            if (cit.itemsWithThisType != null && (cit.unequipFallback != null || tempFallbacks.ContainsKey(cit)))
            {
                bool hasOne = false;
                bool tempSolution = false;
                for (int j = 0; j < cit.itemsWithThisType.Count; j++)
                {
                    if (equippedItems.Contains(cit.itemsWithThisType[j].id))
                    {
                        hasOne = true;
                        break;
                    }
                }
                if (!hasOne)
                {
                    for (int j = 0; j < equippedItems.Count; j++)
                    {
                        CustomizationItemData cid = myManager.GetCustomizationItem(equippedItems[j]);
                        // If an equipped item's type lists this type among its excludedTypes, this
                        // type stays empty instead of getting its fallback.
                        if (cid.type.excludedTypes != null && cid.type.excludedTypes.Contains(cit))
                        {
                            tempSolution = true;
                            break;
                        }
                    }
                    if (!tempSolution)
                    {
                        if (tempFallbacks.ContainsKey(cit))
                        {
                            // Called with a null recursionIds and isInternalLoop set, so each
                            // fallback joins the current session and may itself remove items of
                            // exclusive or excluded types. Types are visited in id order, so a
                            // fallback put on earlier can fill a type checked later.
                            EquipInternal(tempFallbacks[cit], null, true);
                        }
                        else
                        {
                            EquipInternal(cit.unequipFallback, null, true);
                        }
                        // Set after the attempt, whatever EquipInternal returned.
                        wentDefault = true;
                    }
                }
            }
        }
        return wentDefault;
    }

    /// <summary>
    /// Gives each active sharing object fresh copies of the main object's materials, slot by slot,
    /// up to the shorter array.
    /// </summary>
    private void CheckRuntimeMaterialSharingObjects()
    {
        for (int i = 0; i < equippedItems.Count; i++)
        {
            CustomizationItemData cid = myManager.GetCustomizationItem(equippedItems[i]);

            if (cid.model == null) { continue; }

            CharacterCustomizationModelInGame modelInGame = modelDataToInGameReferences[cid.model];

            if (modelInGame.GO != null)
            {

                if (modelInGame.runtimeMaterialSharingGOs != null && modelInGame.runtimeMaterialSharingGOs.Count > 0)
                {
                    Renderer originRenderer = modelInGame.GO.GetComponent<Renderer>();
                    // The main object's own renderer is required. Unlike EquipModel, children are
                    // not searched.
                    if (originRenderer == null) { continue; }
                    // Read once per model, so every sharing object copies the same source
                    // instances.
                    Material[] originMaterials = originRenderer.materials;

                    for (int j = 0; j < modelInGame.runtimeMaterialSharingGOs.Count; j++)
                    {
                        if (modelInGame.runtimeMaterialSharingGOs[j] != null && modelInGame.runtimeMaterialSharingGOs[j].activeSelf)
                        {
                            Renderer sharedRenderer = modelInGame.runtimeMaterialSharingGOs[j].GetComponent<Renderer>();
                            if (sharedRenderer == null) { continue; }
                            Material[] sharedMaterials = sharedRenderer.materials;

                            for (int k = 0; k < originMaterials.Length; k++)
                            {
                                if (sharedMaterials.Length <= k) { break; }

                                if (originMaterials[k] != null)
                                {
                                    if (sharedMaterials[k] != null)
                                    {
                                        Destroy(sharedMaterials[k]);
                                    }

                                    // Each copy is a new Material built from the source, so later
                                    // changes to the main object reach the sharing object only
                                    // when this runs again.
                                    sharedMaterials[k] = new Material(originMaterials[k]);
                                }
                            }

                            sharedRenderer.materials = sharedMaterials;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the live list. Changing it changes what this handler tracks.
    /// </summary>
    public List<WeatherAffectedMaterialData> GetWeatherAffectedMaterials()
    {
        return currentlyEquippedWeatherAffectdMaterials;
    }
    #endregion
}
