using AssetBundles2;

/// <summary>
/// Downloads the bundles of the official kits, listed in the same manifest as the customization
/// items, and hands the kit items' models to the customization manager, which it keeps as a
/// listener so that loaded models are registered and unloaded ones dropped.
/// </summary>
public class OfficialKitsDownloadsManager : AssetBundleDownloadsManager
{
    private static OfficialKitsDownloadsManager instance = null;

    public static OfficialKitsDownloadsManager Get()
    {
        if (null == instance)
        {
            instance = FindObjectOfType<OfficialKitsDownloadsManager>();
        }
        return instance;
    }

    private void Awake()
    {
        instance = this;
        base.Awake();
    }

    protected void OnDestroy()
    {
        instance = null;
    }

    protected override string GetManifestName()
    {
        if (_kManifestName == null)
        {
            _kManifestName = Utility.GetPlatformName();
        }
        return _kManifestName;
    }

    private CharacterCustomizationManager GetCustomizationManager()
    {
        CharacterCustomizationManager manager = Manager<CharacterCustomizationManager>.Get();
        if (manager != null && !IsSubscribed(manager))
        {
            Subscribe(manager);
        }
        return manager;
    }

    protected override void FinalizePackageCacheHitAtInitialization(AssetBundlePackState packState)
    {
        CharacterCustomizationManager manager = GetCustomizationManager();
        if (manager != null)
        {
            manager.SetCharacterCustomizationModelIsInCache(packState.packageName);
        }
        base.FinalizePackageCacheHitAtInitialization(packState);
    }

    protected override void FinalizeDownloadSuccess(AssetBundlePackState packState)
    {
        CharacterCustomizationManager manager = GetCustomizationManager();
        if (manager != null)
        {
            manager.SetCharacterCustomizationModelIsInCache(packState.packageName);
        }
        base.FinalizeDownloadSuccess(packState);
    }

    protected override void FinalizeLoading(AssetBundlePackState packState)
    {
        CharacterCustomizationManager manager = GetCustomizationManager();
        if (manager != null && packState != null && packState.loadingOp != null && packState.loadingOp.allAssets != null)
        {
            for (int i = 0; i < packState.loadingOp.allAssets.Length; i++)
            {
                CharacterCustomizationModelSO model = packState.loadingOp.allAssets[i] as CharacterCustomizationModelSO;
                if (model != null)
                {
                    manager.AddCharacterCustomizationModel(model);
                    continue;
                }
                CharacterCustomizationModelExtra1SO extra = packState.loadingOp.allAssets[i] as CharacterCustomizationModelExtra1SO;
                if (extra != null)
                {
                    manager.AddCharacterCustomizationExtra1(extra);
                }
            }
        }
        base.FinalizeLoading(packState);
    }
}
