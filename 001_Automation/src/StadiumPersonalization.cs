using System.Collections.Generic;
using UnityEngine;

public class StadiumPersonalization : Manager<StadiumPersonalization>
{
    public class StadiumConfiguration
    {
        public class RGBMaskTintGroup
        {
            public string groupTag;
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
        public Texture smallFlagTexture;
    }

    public int currentStadiumNumber = -1;

    public Renderer flagRenderer;
    public Renderer bannerRenderer;
    public Renderer fieldRenderer;
    // Each named after the tint group that colours it.
    public List<Renderer> tintedRenderers = new List<Renderer>();

    private readonly Dictionary<int, StadiumConfiguration> configurations = new Dictionary<int, StadiumConfiguration>();

    public void OnConfigDataParsed(List<StadiumConfiguration> stadiumConfigurations)
    {
        if (stadiumConfigurations == null)
        {
            return;
        }
        configurations.Clear();
        foreach (StadiumConfiguration configuration in stadiumConfigurations)
        {
            configurations[configuration.id] = configuration;
        }
    }

    public StadiumConfiguration GetStadiumConfiguration(int id)
    {
        StadiumConfiguration configuration;
        configurations.TryGetValue(id, out configuration);
        return configuration;
    }

    /// <summary>
    /// Dresses the loaded stage as the stadium's configuration says: the flag, banner and field
    /// textures from the stadium bundles and the colours of each tint group.
    /// </summary>
    public void UpdateStadiumPerosnalization(int stadiumNumber)
    {
        currentStadiumNumber = stadiumNumber;
        StadiumConfiguration configuration = GetStadiumConfiguration(stadiumNumber);
        if (configuration == null)
        {
            return;
        }
        configuration.smallFlagTexture = SetTexture(flagRenderer, configuration.flagTextureId);
        SetTexture(bannerRenderer, configuration.bannerTextureId);
        SetTexture(fieldRenderer, configuration.fieldTextureId);
        if (configuration.tintGroups == null)
        {
            return;
        }
        foreach (StadiumConfiguration.RGBMaskTintGroup group in configuration.tintGroups)
        {
            foreach (Renderer tinted in tintedRenderers)
            {
                if (tinted != null && tinted.name == group.groupTag)
                {
                    tinted.material.SetColor("_Color1", group.tint1);
                    tinted.material.SetColor("_Color2", group.tint2);
                    tinted.material.SetColor("_Color3", group.tint3);
                }
            }
        }
    }

    private static Texture SetTexture(Renderer target, string textureId)
    {
        Texture texture = null;
        foreach (DynamicImageCacher.TextureIdentifier cached in Manager<DynamicImageCacher>.Get().allTextures)
        {
            if (cached != null && cached.id == textureId)
            {
                texture = cached.texture;
                break;
            }
        }
        if (target != null && texture != null)
        {
            target.material.mainTexture = texture;
        }
        return texture;
    }
}
