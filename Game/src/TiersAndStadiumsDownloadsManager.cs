/*
 * Loads tier and stadium asset bundle packs from a per-platform manifest. Each texture and sprite
 * in a loaded pack is registered with DynamicImageCacher under its asset name before the base
 * finalization runs. One static instance is set in Awake, cleared in OnDestroy and looked up
 * lazily by Get.
 */
using AssetBundles2;
using UnityEngine;

public class TiersAndStadiumsDownloadsManager : AssetBundleDownloadsManager
{
    public static TiersAndStadiumsDownloadsManager Get()
    {
        if (null == instance)
        {
            instance = FindObjectOfType<TiersAndStadiumsDownloadsManager>();
        }
        return instance;
    }

    protected override string GetManifestName()
    {
        if (_kManifestName == null)
        {
            // The name is the platform name followed by _stadiums, built once and then reused.
            _kManifestName = Utility.GetPlatformName() + "_stadiums";
        }
        return _kManifestName;
    }

    protected override void FinalizeLoading(AssetBundlePackState packState)
    {
        if (null != packState && packState.loadingOp != null && packState.loadingOp.allAssets != null)
        {
            Texture tex;
            Sprite sprite;
            for (int i = 0; i < packState.loadingOp.allAssets.Length; i++)
            {
                tex = packState.loadingOp.allAssets[i] as Texture;
                // Textures are tested first, so each asset lands in at most one list; other asset
                // types are ignored.
                if (tex != null)
                {
                    Manager<DynamicImageCacher>.Get().allTextures.Add(new DynamicImageCacher.TextureIdentifier(tex.name, tex));
                    continue;
                }
                
                sprite = packState.loadingOp.allAssets[i] as Sprite;
                if (sprite != null)
                {
                    Manager<DynamicImageCacher>.Get().allSprites.Add(new DynamicImageCacher.SpriteIdentifier(sprite.name, sprite));
                    continue;
                }
            }
        }
        // Runs for every pack, including ones with no loading result.
        base.FinalizeLoading(packState);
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

    private static TiersAndStadiumsDownloadsManager instance = null;
}
