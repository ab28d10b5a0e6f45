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

    public void UpdateStadiumPerosnalization(int stadiumNumber)
    {
        currentStadiumNumber = stadiumNumber;
    }
}
