/*
 * Picks and applies the match weather. GetWeatherTypeFromRandomList draws a weather by weighted
 * chance from name and percent pairs. It turns names into a WeatherType through WeatherFromString,
 * which falls back to Sunny for anything it can't resolve. SetWeatherType records the choice and
 * switches the rain and snow effect objects to match, and OnPlayerPositionChanged moves those same
 * objects onto the striker. The two AutoConfigured flags are only set and cleared here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The stage's weather: which one the next match has (by stage and chance, in career and
// events), and the material changes it makes on characters and balls.
public class WeatherManager : Manager<WeatherManager>
{
    public enum WeatherType
    {
        Sunny,
        Cloudy,
        Rainy,
        Snowy,
        Night
    }

    public enum ParamType
    {
        Float,
        Color,
        Texture,
        AlphaCutOff,
        ShaderWithTexture
    }

    [Serializable]
    public class MaterialParam
    {
        public ParamType paramType;
        public string paramId;
        public float floatValue;
        public Color colorValue = Color.white;
        public Texture textureValue;
        public string shaderName;
    }

    [Serializable]
    public class MaterialVariation
    {
        public WeatherType weatherType;
        public List<MaterialParam> materialParams = new List<MaterialParam>();
    }

    // One weather a stage can have, with its chance in percent.
    [Serializable]
    public class StadiumWP
    {
        public string weatherType;
        public int weatherProbability;
    }

    // Weather names the game doesn't know, mapped to ones it does.
    public static Dictionary<string, string> weatherNameFallbacks;

    /// <summary>
    /// Lists keyed by an int, each in the form GetWeatherTypeFromRandomList takes.
    /// </summary>
    public Dictionary<int, List<StadiumWP>> CareeWPS = new Dictionary<int, List<StadiumWP>>();
    public float CareerUpdateInterval = 8f;
    public int minLevel = 4;
    public GameObject[] rainEffects = new GameObject[0];
    public GameObject[] snowEffects = new GameObject[0];

    readonly List<Transform> followers = new List<Transform>();

    public WeatherType CurrentWeather { get; private set; }
    public bool CharactersAutoConfigured { get; private set; }
    public bool BallsAutoConfigured { get; private set; }

    public static WeatherType WeatherFromString(string name)
    {
        WeatherType type;
        // A null or empty name gives Sunny before name[0] is read, since reading it would throw on
        // an empty string.
        if (string.IsNullOrEmpty(name))
            return WeatherType.Sunny;
        // Matches enum names ignoring case, so "rainy" and "RAINY" both give Rainy.
        if (Enum.TryParse(name, true, out type))
            return type;
        // Reached only when direct parsing fails. The name is normalised to a capital first letter
        // and a lower-case rest, so "rAIN" becomes "Rain", and fallback keys must be written in
        // that form.
        string capitalized = char.ToUpperInvariant(name[0]) + name.Substring(1).ToLowerInvariant();
        string fallback;
        // The mapped name must itself parse as a WeatherType. A missing table, a missing key or a
        // target that doesn't parse all end at Sunny.
        if (weatherNameFallbacks != null && weatherNameFallbacks.TryGetValue(capitalized, out fallback) && Enum.TryParse(fallback, true, out type))
            return type;
        return WeatherType.Sunny;
    }

    // Draws a weather from the stage's list by the chances given.
    public WeatherType GetWeatherTypeFromRandomList(List<StadiumWP> list)
    {
        // A null or empty list gives Sunny.
        if (list == null || list.Count == 0)
            return WeatherType.Sunny;
        int total = 0;
        foreach (StadiumWP wp in list)
            total += Math.Max(0, wp.weatherProbability);
        if (total <= 0)
            return WeatherFromString(list[0].weatherType);
        // The integer Random.Range excludes its upper bound, so roll runs from 0 to total - 1.
        // Example: Sunny 70 and Rainy 30 give a total of 100. A roll of 75 leaves 5 after Sunny
        // and -25 after Rainy, so Rainy is chosen; rolls 0 to 69 choose Sunny.
        int roll = UnityEngine.Random.Range(0, total);
        foreach (StadiumWP wp in list)
        {
            roll -= Math.Max(0, wp.weatherProbability);
            if (roll < 0)
                return WeatherFromString(wp.weatherType);
        }
        return WeatherFromString(list[list.Count - 1].weatherType);
    }

    public void SetWeatherType(WeatherType type)
    {
        CurrentWeather = type;
        // Sunny, Cloudy and Night turn both effect sets off.
        foreach (GameObject go in rainEffects)
        {
            if (go != null)
                go.SetActive(type == WeatherType.Rainy);
        }
        foreach (GameObject go in snowEffects)
        {
            if (go != null)
                go.SetActive(type == WeatherType.Snowy);
        }
    }

    public void ResetWeather(bool resetMaterials)
    {
        // Always returns to Sunny; the configured flags are cleared only when resetMaterials is
        // true.
        SetWeatherType(WeatherType.Sunny);
        if (resetMaterials)
        {
            CharactersAutoConfigured = false;
            BallsAutoConfigured = false;
        }
    }

    public void SetupAutoConfigurableCharacters(bool value)
    {
        CharactersAutoConfigured = value;
    }

    public void SetupAutoConfigurableBalls()
    {
        BallsAutoConfigured = true;
    }

    // The weather effects follow the striker whose turn it is.
    public void OnPlayerPositionChanged(Transform striker, bool isPlayer, bool immediate)
    {
        // A null striker or a false isPlayer leaves the effects where they were.
        if (striker == null || !isPlayer)
            return;
        foreach (GameObject go in rainEffects)
        {
            if (go != null)
                go.transform.position = striker.position;
        }
        foreach (GameObject go in snowEffects)
        {
            if (go != null)
                go.transform.position = striker.position;
        }
    }
}
