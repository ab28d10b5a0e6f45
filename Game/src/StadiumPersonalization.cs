/*
 * Stores stadium configurations by id as the parsed configuration delivers them, and applies one
 * to the stage that StageGraphicManager has loaded. Applying walks every renderer of the stage,
 * inactive ones included, and chooses by renderer name. Three fixed names get textures looked up
 * by id among DynamicImageCacher's cached textures, and any other name that matches a tint group's
 * tag gets that group's three colours.
 */
using System.Collections.Generic;
using UnityEngine;

public class StadiumPersonalization : Manager<StadiumPersonalization>
{
    public class StadiumConfiguration
    {
        public class RGBMaskTintGroup
        {
            public string groupTag;
            /// <summary>
            /// Tints default to white, so a group that sets only some colours leaves the rest
            /// white.
            /// </summary>
            public Color tint1 = Color.white;
            public Color tint2 = Color.white;
            public Color tint3 = Color.white;
        }

        public string configName;
        public int id;
        public string packageName;
        public string flagTextureId;
        public Rect flagUiUv;
        public string bannerTextureId;
        public string fieldTextureId;
        public Color particleTint = Color.white;
        public List<RGBMaskTintGroup> tintGroups;
        public bool enableOptionalElements = true;
        public WeatherManager.WeatherType weatherCondition;
        /// <summary>
        /// Filled by UpdateStadiumPerosnalization with the flag texture it found, or null if none
        /// was cached.
        /// </summary>
        public Texture smallFlagTexture;
    }

    /// <summary>
    /// Stays -1 until a stadium is applied; it is set even when the stadium has no configuration or
    /// no stage is loaded.
    /// </summary>
    public int currentStadiumNumber = -1;

    private readonly Dictionary<int, StadiumConfiguration> configurations = new Dictionary<int, StadiumConfiguration>();

    public void OnConfigDataParsed(List<StadiumConfiguration> stadiumConfigurations)
    {
        if (stadiumConfigurations == null)
        {
            return;
        }
        // A null list keeps the old configurations; a non-null list replaces them all, and with
        // duplicate ids the later entry wins.
        configurations.Clear();
        foreach (StadiumConfiguration configuration in stadiumConfigurations)
        {
            configurations[configuration.id] = configuration;
        }
    }

    public StadiumConfiguration GetStadiumConfiguration(int id)
    {
        StadiumConfiguration configuration;
        // Null for an unknown id.
        configurations.TryGetValue(id, out configuration);
        return configuration;
    }

    /// <summary>
    /// Dresses the loaded stage as the stadium's configuration says: its flag, banner and field
    /// take their textures from the stadium bundles, and the parts named after a tint group take
    /// that group's colours.
    /// </summary>
    public void UpdateStadiumPerosnalization(int stadiumNumber)
    {
        currentStadiumNumber = stadiumNumber;
        StadiumConfiguration configuration = GetStadiumConfiguration(stadiumNumber);
        GameObject stage = StageGraphicManager.Instance != null ? StageGraphicManager.Instance.LoadedStage : null;
        if (configuration == null || stage == null)
        {
            return;
        }
        configuration.smallFlagTexture = FindTexture(configuration.flagTextureId);
        foreach (Renderer part in stage.GetComponentsInChildren<Renderer>(true))
        {
            // Names must match exactly, and a part named Flag, Banner or Field never gets tint
            // colours.
            if (part.name == "Flag")
            {
                SetTexture(part, configuration.smallFlagTexture);
            }
            else if (part.name == "Banner")
            {
                SetTexture(part, FindTexture(configuration.bannerTextureId));
            }
            else if (part.name == "Field")
            {
                SetTexture(part, FindTexture(configuration.fieldTextureId));
            }
            else if (configuration.tintGroups != null)
            {
                // The first group whose tag equals the part's name is used; parts with no matching
                // group are left unchanged.
                StadiumConfiguration.RGBMaskTintGroup group = configuration.tintGroups.Find(g => g.groupTag == part.name);
                if (group != null)
                {
                    // Reading Renderer.material gives this renderer its own material instance, so
                    // the colours don't spread to other renderers that share the material.
                    part.material.SetColor("_Color1", group.tint1);
                    part.material.SetColor("_Color2", group.tint2);
                    part.material.SetColor("_Color3", group.tint3);
                }
            }
        }
    }

    private static void SetTexture(Renderer part, Texture texture)
    {
        // A missing texture leaves the part's current texture in place instead of blanking it.
        if (texture != null)
        {
            part.material.mainTexture = texture;
        }
    }

    private static Texture FindTexture(string textureId)
    {
        // Scans linearly and returns the first cached entry with this id, or null when it isn't
        // cached yet.
        foreach (DynamicImageCacher.TextureIdentifier cached in Manager<DynamicImageCacher>.Get().allTextures)
        {
            if (cached != null && cached.id == textureId)
            {
                return cached.texture;
            }
        }
        return null;
    }
}
