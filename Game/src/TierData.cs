using UnityEngine;

public class TierData
{
    public int id;
    public int TierId;
    public StagePackage package;
    public string packageName;
    public string displayName;
    public string stageName;
    public int entryFee;
    public int prize;
    public int taxes;
    public int pointsToWin;
    public GameManager.GameplayTypes gameplayType;
    public GameManager.GameplayRuleTypes gameplayRuleType;
    public Color titleBackgroundColor = Color.white;
    public Rect logoRect;
    public int turnTimeout;
    public int rewardXpWin;
    public int rewardXpLoss;
    public string backgroundImage;
    public string logoImage;
    public int matchDuration;
    public bool isComingSoon;
    public int[] populationThresholds;
    public float[] populationMultipliers;
    public int[] populationRandomPlusPerc;
    public string ambienceSoundName;
    public float ambienceSoundVolume = 0.3f;
    public bool playerLightEnabled;
    public string imagesBundleName;
    public Rate movingTargetsRate;
    public Rate wallsRate;
    public WallPattern wallPattern;
    public Rate luckyBallRate;
    public bool tricks;
    public float movingWallSpeed;
    public float movingWallDisplacement;
    public int stadiumId;
    public int levelLock;
    public Soccer.GameplayManager.MiniGameType miniGameType;
    public MiniGameData miniGameData = new MiniGameData();

    /// <summary>Players the server reports in this tier; GetTierDisplayPopulation scales it.</summary>
    public int population;

    /// <summary>Set by the download of the tier's package once it is on the device.</summary>
    public bool packageReady;

    public Sprite backgroundSprite;
    public Sprite logoSprite;
    public bool isDownloadingImages;
    public bool imagesReady;

    public void ResetDownloadImages()
    {
        isDownloadingImages = false;
        imagesReady = false;
        backgroundSprite = null;
        logoSprite = null;
    }

    public void BeginDownloadImages()
    {
        isDownloadingImages = true;
    }

    /// <summary>Takes the tier's background and logo from its images bundle.</summary>
    public void FinishDownloadImages(AssetBundle bundle)
    {
        isDownloadingImages = false;
        if (bundle != null)
        {
            if (!string.IsNullOrEmpty(backgroundImage))
            {
                backgroundSprite = bundle.LoadAsset<Sprite>(backgroundImage);
            }
            if (!string.IsNullOrEmpty(logoImage))
            {
                logoSprite = bundle.LoadAsset<Sprite>(logoImage);
            }
        }
        imagesReady = true;
    }

    /// <summary>
    /// The prize less the tier's tax, a percentage of the prize.
    /// </summary>
    public int GetTierPrizeWithTaxes()
    {
        return prize - prize * taxes / 100;
    }

    public bool IsTierRedyOnDevice()
    {
        return package == StagePackage.Local || package == StagePackage.NoDownload || string.IsNullOrEmpty(packageName) || packageReady;
    }

    /// <summary>
    /// The population shown on the tier card: the real one times the multiplier of the highest
    /// threshold it reaches, plus up to the random percentage of that threshold.
    /// </summary>
    public int GetTierDisplayPopulation()
    {
        if (populationThresholds == null || populationMultipliers == null || populationThresholds.Length == 0)
        {
            return population;
        }
        int index = 0;
        for (int i = 0; i < populationThresholds.Length; i++)
        {
            if (population >= populationThresholds[i])
            {
                index = i;
            }
        }
        float multiplier = index < populationMultipliers.Length ? populationMultipliers[index] : 1f;
        float displayed = population * multiplier;
        if (populationRandomPlusPerc != null && index < populationRandomPlusPerc.Length)
        {
            displayed += displayed * Random.Range(0, populationRandomPlusPerc[index] + 1) / 100f;
        }
        return Mathf.RoundToInt(displayed);
    }
}
