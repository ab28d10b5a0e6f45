/*
 * Manages the asset-bundle packages holding career snap images on top of
 * AssetBundleDownloadsManager. Package names come from the configuration's career snap dictionary
 * and are deduplicated into allPackages. Start or RefreshLoadRequest builds that list and hands it
 * to LoadRequest, and the Load, Download and Unload methods set per-package download and
 * load-in-RAM flags. When a package finishes loading, each Sprite in it is registered by name in
 * DynamicImageCacher, so other code can look the images up there.
 */
using UnityEngine;
using System.Collections.Generic;
using AssetBundles2;

public class CareerSnapsDownloadsManager : AssetBundleDownloadsManager {
    /// <summary>
    /// Set in Awake, cleared in OnDestroy, and searched for in the scene by Get while still null.
    /// </summary>
    private static CareerSnapsDownloadsManager instance = null;

	private List<string> allPackages = null;

    public CareerSnapsDownloadsManager() {
    }

    void Awake() {
        instance = this;
        // Turns off downloading and RAM loading as package defaults, before base.Awake runs.
        defaultDownloadPackage = false;
        defaultLoadPackageInRam = false;
        base.Awake();
    }

    void Start() {
        // Skips the refresh when GetCareerSnapsAssetBundlePacks has already built the list.
        if(allPackages == null) {
            RefreshLoadRequest();
        }
    }

    protected void OnDestroy() {
        instance = null;
    }

    public static CareerSnapsDownloadsManager Get() {
        if(null == instance) {
            instance = GameObject.FindObjectOfType<CareerSnapsDownloadsManager>();
        }
        return instance;
    }

    protected override string GetManifestName() {
        if(_kManifestName == null) {
            // Computed once and cached, as the platform name followed by _career_snaps.
            _kManifestName = Utility.GetPlatformName() + "_career_snaps";
        }

        return _kManifestName;
    }

    protected override void FinalizeLoading(AssetBundlePackState packState) {
        if(packState != null && packState.loadingOp != null && packState.loadingOp.allAssets != null) {
            Sprite snapSprite = null;
            for(int i=0; i<packState.loadingOp.allAssets.Length; i++) {
                // Assets that are not Sprites are ignored. A sprite whose name matches an existing
                // cache id replaces that entry's sprite; otherwise a new entry is added, so
                // reloading a package does not duplicate ids.
                if( ( snapSprite = packState.loadingOp.allAssets[i] as Sprite ) != null) {
                    bool alreadyPresent = false;
                    List<DynamicImageCacher.SpriteIdentifier> cachedSprites = Manager<DynamicImageCacher>.Get().allSprites;
                    for(int j=0; j<cachedSprites.Count; j++) {
                        if(cachedSprites[j].id == snapSprite.name) {
                            cachedSprites[j].sprite = snapSprite;
                            alreadyPresent = true;
                            break;
                        }
                    }

                    if(alreadyPresent == false) {
                        Manager<DynamicImageCacher>.Get().allSprites.Add( new DynamicImageCacher.SpriteIdentifier(snapSprite.name, snapSprite) );
                    }
                }
            }
        }
        base.FinalizeLoading(packState);
    }

    protected override void FinalizeDownloadSuccess(AssetBundlePackState packState) {
        base.FinalizeDownloadSuccess(packState);
    }
#region USER METHOD
    /// <summary>
    /// Built lazily once, and later configuration changes reach it only through RefreshLoadRequest,
    /// which rebuilds it. Several configuration keys may name the same package, which is why
    /// duplicates are skipped.
    /// </summary>
    public List<string> GetCareerSnapsAssetBundlePacks() {
        if(allPackages == null) {
            allPackages = new List<string>();
            Dictionary<string, string> infos = ConfigurationManager.Instance.GetAllCareerSnapPackagesDict();
            if(infos != null) {
                foreach(var item in infos) {
                    if(!allPackages.Contains(item.Value)) {
                        allPackages.Add(item.Value);
                    }
                }
            }
        }
        return allPackages;
    }

    public void UnloadAll() {
        List<string> allCareerSnapBundles = GetCareerSnapsAssetBundlePacks();
        if(allCareerSnapBundles != null) {
            // Clears only the load-in-RAM flag and leaves download requests as they are.
            SetRequestsLoadInRam(allCareerSnapBundles, false);
        }
    }

    public void LoadSpecific(string pckName) {
        // The package is marked downloadable before it is requested in RAM.
        SetRequestAsDownloadable(pckName, true);
        SetRequestLoadInRam(pckName, true, false);
    }
    public void LoadSpecific(List<string> pckNames) {
        for(int i=0; i<pckNames.Count; i++) {
            SetRequestAsDownloadable(pckNames[i], true);
            SetRequestLoadInRam(pckNames[i], true, false);
        }
    }


    /// <summary>
    /// Marks packages downloadable without requesting them in RAM.
    /// </summary>
    public void DownloadSpecific(List<string> pckNames) {
        for(int i=0; i<pckNames.Count; i++) {
            SetRequestAsDownloadable(pckNames[i], true);
        }
    }

    public void RefreshLoadRequest() {
        if(ConfigurationManager.Instance == null) {
            return;
        }

        Dictionary<string, string> infos = ConfigurationManager.Instance.GetAllCareerSnapPackagesDict();
        allPackages = new List<string>();
        // A null configuration leaves the list empty, as in GetCareerSnapsAssetBundlePacks.
        if(infos != null) {
            foreach(var item in infos) {
                allPackages.InsertIfNotPresent(item.Value);
            }
        }

        LoadRequest(allPackages);
    }
#endregion
}
