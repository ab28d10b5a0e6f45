/*
 * Loads special-event asset bundle packs from a per-platform manifest and passes the loaded
 * ScriptableObjects to SpecialEventsManager. When a pack finishes loading, FinalizeLoading scans
 * its assets in priority order. A pack holding an event data asset is reported as event data.
 * Otherwise all its cup assets are reported together, followed by the first extra-data asset.
 * Finding event data or extra data returns before base.FinalizeLoading runs. One static instance
 * is set in Awake, cleared in OnDestroy and looked up lazily by Get.
 */
using System.Collections.Generic;
using AssetBundles2;
using UnityEngine;

public class SpecialEventsDownloadsManager : AssetBundleDownloadsManager
{
    /// <summary>
    /// Returns the instance set in Awake, or searches the loaded objects when none is set; the
    /// result is null if no such component exists.
    /// </summary>
    public static SpecialEventsDownloadsManager Get()
    {
        if (null == instance)
        {
            instance = FindObjectOfType<SpecialEventsDownloadsManager>();
        }
        return instance;
    }

    protected override string GetManifestName()
    {
        // The name is the platform name with the suffix _se, built on the first call and reused
        // afterwards.
        if (_kManifestName == null)
        {
            _kManifestName = Utility.GetPlatformName() + "_se";
        }
        return _kManifestName;
    }

    protected override void FinalizeDownloadError(AssetBundlePackState packState)
    {
        base.FinalizeDownloadError(packState);
    }

    protected override void FinalizeDownloadSuccess(AssetBundlePackState packState)
    {
        base.FinalizeDownloadSuccess(packState);
    }

    protected override void FinalizeLoading(AssetBundlePackState packState)
    {
        if (null != packState && packState.loadingOp != null && packState.loadingOp.allAssets != null)
        {
            SpecialEventDataSO eventDataSO;
            for (var i = 0; i < packState.loadingOp.allAssets.Length; i++)
            {
                eventDataSO = packState.loadingOp.allAssets[i] as SpecialEventDataSO;
                if (null != eventDataSO)
                {
                    Manager<SpecialEventsManager>.Get().OnEventRamDataLoaded(packState.packageName, eventDataSO);
                    // Returning here means a pack with event data never reports cups or extra data
                    // and never reaches base.FinalizeLoading.
                    return;
                }
            }

            List<SpecialEventCupSO> list = new List<SpecialEventCupSO>();
            SpecialEventCupSO specialEventCupSO;
            for (int i = 0; i < packState.loadingOp.allAssets.Length; i++)
            {
                specialEventCupSO = packState.loadingOp.allAssets[i] as SpecialEventCupSO;
                if (specialEventCupSO != null)
                {
                    list.Add(specialEventCupSO);
                }
            }
            if (list.Count > 0)
            {
                Manager<SpecialEventsManager>.Get().OnCupRamDataLoaded(packState.packageName, list);
            }

            SpecialEventExtraDataSO specialEventExtraDataSO;
            for (int i = 0; i < packState.loadingOp.allAssets.Length; i++)
            {
                specialEventExtraDataSO = packState.loadingOp.allAssets[i] as SpecialEventExtraDataSO;
                if (null != specialEventExtraDataSO)
                {
                    Manager<SpecialEventsManager>.Get().OnEventExtraDataLoaded(packState.packageName, specialEventExtraDataSO);
                    // Same early return: a pack with extra data skips base.FinalizeLoading, even
                    // after its cups were reported above.
                    return;
                }
            }
        }
        base.FinalizeLoading(packState);
    }

    private void Awake()
    {
        instance = this;
        // Both defaults are set before base.Awake runs, so the base setup sees them for this
        // manager's packs.
        defaultLoadPackageInRam = false;
        defaultDownloadPackage = false;
        base.Awake();
    }

    protected void OnDestroy()
    {
        instance = null;
    }

    private static SpecialEventsDownloadsManager instance = null;
}
