/*
 * Specializes the asset bundle downloads manager for character and ball customization content.
 * Awake sets a static instance and OnDestroy clears it, while Get falls back to a scene search.
 * The override hooks link bundle events to CharacterCustomizationManager and
 * PlayerCustomizationDataManager. Packages found in cache or downloaded are marked as cached,
 * loaded packages have their customization assets registered, and manifest initialization or a
 * timeout triggers ApplyData.
 */
using UnityEngine;
using AssetBundles2;

public class CustomizationDownloadsManager : AssetBundleDownloadsManager
{
	private static CustomizationDownloadsManager instance = null;
	private static bool isDestroyed = false;

	protected bool bundleCacheReady;
	
	private void Awake ()
	{
		instance = this;
		isDestroyed = false;

		// Set before base.Awake so the value is already in place when the base initialization
		// runs.
		defaultLoadPackageInRam = false;

		base.Awake();
	}
	
	protected void OnDestroy()
	{
		instance = null;
		isDestroyed = true;
	}
	
	public static CustomizationDownloadsManager Get ()
	{
		if(null == instance)
		{
			instance = FindObjectOfType<CustomizationDownloadsManager>();
		}
		
		return instance;
	}

	protected override string GetManifestName ()
	{
		// Cached in _kManifestName on the first call; the manifest name is the platform name.
		if (_kManifestName == null)
		{
			_kManifestName = AssetBundles2.Utility.GetPlatformName();
		}
		return _kManifestName;
	}

    /// <summary>
    /// Returns true whether the characters customization assetbundle cache is ready.
    /// The ligic to fetch the assetbundle in the manager is different from the rest of the
    /// AssetBundlesDownloadsManager since we want it to be on cache at any moment so the player
    /// can see the customizations while in other screens.
    /// </summary>
    /// <returns><c>true</c> if the player customizations cache already exists, <c>false</c> otherwise.</returns>
    public bool BundleCacheReady()
    {
        return bundleCacheReady;
    }

    protected override void OnManifestInitialized ()
    {
        // Only the first manifest initialization sets the flag and applies customization data.
        // Later calls go straight to the base handler.
        if (!bundleCacheReady)
        {
            bundleCacheReady = true;
            soccer.PlayerCustomizationDataManager.Get().ApplyData(false);
        }
        base.OnManifestInitialized();
    }

    protected override void OnTimeouted ()
    {
        // Customization data is still applied on timeout, but bundleCacheReady stays false, so
        // BundleCacheReady keeps reporting no cache.
        soccer.PlayerCustomizationDataManager.Get().ApplyData(false);
        base.OnTimeouted();
    }

    protected override void FinalizePackageCacheHitAtInitialization (AssetBundlePackState packState)
    {
		CharacterCustomizationManager.Get().SetCharacterCustomizationModelIsInCache(packState.packageName);

        base.FinalizePackageCacheHitAtInitialization(packState);
    }

    protected override void FinalizeDownloadSuccess (AssetBundlePackState packState)
    {
		CharacterCustomizationManager.Get().SetCharacterCustomizationModelIsInCache(packState.packageName);
		
		base.FinalizeDownloadSuccess(packState);
	}

    protected override void FinalizeLoading (AssetBundlePackState packState)
    {
		// Each loop scans every loaded asset for one ScriptableObject type and registers the
		// matches, skipping assets of other types. The base handler runs even when there is
		// nothing to scan.
		if(packState != null && packState.loadingOp != null && packState.loadingOp.allAssets != null)
		{
			for(int i = 0; i < packState.loadingOp.allAssets.Length; i++)
			{
				 CharacterCustomizationModelSO m = packState.loadingOp.allAssets[i] as CharacterCustomizationModelSO;
	
				if(m != null)
				{
					CharacterCustomizationManager.Get().AddCharacterCustomizationModel(m);
				}
			}

				for(int i = 0; i < packState.loadingOp.allAssets.Length; i++)
				{
				   CharacterCustomizationModelExtra1SO m = packState.loadingOp.allAssets[i] as CharacterCustomizationModelExtra1SO;

				  	if(m != null)
					{
						CharacterCustomizationManager.Get().AddCharacterCustomizationExtra1(m);
					}
				}
				
				//cache ball models
				for(int i = 0; i < packState.loadingOp.allAssets.Length; i++)
				{
				   BallCustomizationModelSO m = packState.loadingOp.allAssets[i] as BallCustomizationModelSO;

				  	if(m != null)
					{
						CharacterCustomizationManager.Get().AddBallCustomizationModel(m);
					}
				}

				for(int i = 0; i < packState.loadingOp.allAssets.Length; i++)
				{
					AttachableMeshesListSO m = packState.loadingOp.allAssets[i] as AttachableMeshesListSO;
					
					if(m != null)
					{
						CharacterCustomizationManager.Get().AddAttachableMeshes(m);
					}
				}
		}
		base.FinalizeLoading (packState);
    }
}
