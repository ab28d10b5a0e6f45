using AssetBundles2;

/// <summary>
/// Downloads the bundles of the official kits, listed in the same manifest as the customization
/// items, and hands the kit items' models to the customization manager. Once that manager holds
/// its items it is kept as a listener, so loaded models are registered at once and unloaded ones
/// dropped; models loaded before then are registered when it initializes.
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

    protected override void FinalizePackageCacheHitAtInitialization(AssetBundlePackState packState)
    {
        CharacterCustomizationManager manager = Manager<CharacterCustomizationManager>.Get();
        if (manager != null)
        {
            manager.SetCharacterCustomizationModelIsInCache(packState.packageName);
        }
        base.FinalizePackageCacheHitAtInitialization(packState);
    }

    protected override void FinalizeDownloadSuccess(AssetBundlePackState packState)
    {
        CharacterCustomizationManager manager = Manager<CharacterCustomizationManager>.Get();
        if (manager != null)
        {
            manager.SetCharacterCustomizationModelIsInCache(packState.packageName);
        }
        base.FinalizeDownloadSuccess(packState);
    }

    protected override void FinalizeLoading(AssetBundlePackState packState)
    {
        CharacterCustomizationManager manager = Manager<CharacterCustomizationManager>.Get();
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
            if (manager.GetCustomizationItemIds().Count > 0 && !IsSubscribed(manager))
            {
                Subscribe(manager);
            }
        }
        base.FinalizeLoading(packState);
    }
}
