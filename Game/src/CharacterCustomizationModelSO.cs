using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A customization item's model asset, named after the item's tag: the object it turns on in the
/// character, the objects it swaps, needs or excludes, the looks it gives the materials, and the
/// images it draws onto them.
/// </summary>
public class CharacterCustomizationModelSO : ScriptableObject
{
    public enum EquipmentUIGroups
    {
        skins,
        hairs,
        beards,
        tattoos,
        shirts,
        trousers,
        socks,
        shoes,
        gloves,
        badges,
        misc
    }

    public enum EquipmentUICategories
    {
        body,
        outfit,
        addon
    }

    public class TextureReference
    {
        public string textureName;
        public Texture texture;
    }

    public class Appearance
    {
        public Material material;
        public Texture mainTexture;
        public List<TextureReference> otherTextures;
        public bool setTint;
        public Color tint = Color.white;
        public Color specular = Color.black;
        public bool weatherAffected;
        public bool customWeatherData;
        public List<WeatherManager.MaterialVariation> customWeatherVariations;
        public string defaultWeatherVariationsCategory;
    }

    public class RelatedModelSpec
    {
        public string RelatedGOName;
        public List<Appearance> AppearancesList;
    }

    public class GameObjectsRelation
    {
        public enum ConditionRelation
        {
            Single,
            And,
            Or
        }

        public ConditionRelation conditionRelation;
        public string conditionName;
        public List<string> conditionNames;
        public string GOName;
    }

    /// <summary>
    /// One set of objects, picked when the most of its items and types are equipped; the first set
    /// is the default.
    /// </summary>
    public class GOAlternatives
    {
        public List<int> equippedItems;
        public List<string> equippedTypes;
        public List<string> GONames;
    }

    public class BlitInstance
    {
        public string goName;
        public int destMaterialIdx;
        public string destMaterialTextureName = "_MainTex";
        public bool useSpecificDestRect;
        public Rect instanceSpecificBlitRect = new Rect(0f, 0f, 1f, 1f);
    }

    public class BlitRule
    {
        public enum ParameterType
        {
            Color,
            Float,
            Int,
            Texture
        }

        public class CustomParameter
        {
            public string name;
            public ParameterType type;
            public Color myColor;
            public float myFloat;
            public int myInt;
            public Texture myTexture;
        }

        public int ruleGroupId;
        public List<BlitInstance> blitInstances;
        public bool attachToPosition;
        public string positionAnchorRuleTag;
        public Vector2 positionAnchorPivot = new Vector2(0.5f, 0.5f);
        public Texture2D blitTexture;
        public Material blitMaterial;
        public Color tint = Color.white;
        public Color specular = Color.black;
        public List<CustomParameter> customParameters;
        public bool customRects;
        public Rect sourceRect = new Rect(0f, 0f, 1f, 1f);
        public Rect destRect = new Rect(0f, 0f, 1f, 1f);
        public int renderTextureMinSquare;
        public int renderTextureGeneratorGroupId;
        /// <summary>
        /// Below 1 the blit replaces what the texture held; from 1 up it draws over it.
        /// </summary>
        public int blitPriority;
        public bool writeText;
        public int? writeInstanceRef;
        public TextToTexture.TextRenderPosition textPosition;
        public TextToTexture.TextRenderDefinition textDefinition;
    }

    /// <summary>
    /// A place on a material where blit rules attached to the rule's tag are drawn, scaled by
    /// blitRectScaleFactor around blitRectCenter.
    /// </summary>
    public class PositionAnchorRule
    {
        public string ruleTag;
        public BlitInstance blitInstance;
        public Vector2 blitRectCenter = new Vector2(0.5f, 0.5f);
        public float blitRectScaleFactor = 1f;
    }

    public string GOName;
    public List<GameObjectsRelation> alternativeGOs;
    public List<RelatedModelSpec> RelatedModelSpecsList;
    public List<GOAlternatives> neededObjects;
    public List<GOAlternatives> excludedObjects;
    public List<Appearance> AppearancesList;
    public List<BlitRule> BlitRulesList;
    public List<PositionAnchorRule> PositionAnchorRulesList;
    public List<string> runtimeMaterialSharingGOs;
    /// <summary>
    /// Ids of the items taken off when this one is equipped by hand.
    /// </summary>
    public List<int> unequipWhenManuallyEquipped;

    public Sprite EquipIcon;
    public Sprite EquipIconTint;
    public Sprite officialKitSprite;
    /// <summary>
    /// When set, the icon is EquipIconTexture drawn through EquipIconMask with EquipIconBlitMaterial
    /// instead of the EquipIcon sprite.
    /// </summary>
    public bool blitIcon;
    public Texture EquipIconTexture;
    public Texture EquipIconMask;
    public Material EquipIconBlitMaterial;

    public RenderTexture GenerateRenderTextureForIcon()
    {
        int width = EquipIconTexture != null ? EquipIconTexture.width : 128;
        int height = EquipIconTexture != null ? EquipIconTexture.height : 128;
        RenderTexture renderTexture = new RenderTexture(width, height, 0);
        renderTexture.Create();
        return renderTexture;
    }

    public void BlitIconOnRenderTexture(RenderTexture renderTexture)
    {
        if (EquipIconBlitMaterial != null && EquipIconMask != null)
        {
            EquipIconBlitMaterial.SetTexture("_Mask", EquipIconMask);
        }
        TextureBlitter.Blit(renderTexture, EquipIconTexture, null, null, EquipIconBlitMaterial, true);
    }
}
