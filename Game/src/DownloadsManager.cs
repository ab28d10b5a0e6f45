/*
 * Runs background downloads of stage asset bundles through AssetBundleManager2, keyed by stage id
 * through the tier data that ConfigurationManager holds. StartDownloads takes that tier data and
 * starts one preload for the lowest-numbered stage that is set to auto-download and is not cached,
 * downloading or failed. That operation is tracked in asyncDownload and dlStageId. Other methods
 * answer cache queries and start on-demand downloads, which callers own and must cancel. Cache
 * checks and downloads return false or null while the platform manifest is not initialized.
 */
using UnityEngine;

using System.Collections.Generic;

using GamePB = global::soccer;
using GameDTO = global::soccer;

using AssetBundles2;

public class DownloadsManager : Manager<DownloadsManager>
{
    private static string _kManifestName = null;

    public static string kManifestName
    {
        get
        {
            if (_kManifestName == null)
            {
                _kManifestName = AssetBundles2.Utility.GetPlatformName();
            }
            return _kManifestName;
        }
    }

    /// <summary>
    /// Assigned only in StartDownloads. The stage-id lookups below index it directly, so they need
    /// StartDownloads to have run, and they throw KeyNotFoundException for an unknown id.
    /// </summary>
    private Dictionary<int, TierData> tiersData;
    Dictionary<int, string> stagesWithError = new Dictionary<int, string>();

	AssetBundleDownloadOperation asyncDownload   = null;
	int                          dlStageId;

    AssetBundleLoadManifestOperation initOp;
    float nextInitTime;

    string GetNextBundleToDownload(out int nextStageId)
    {
        string name = null;
        int pri = -1;
        nextStageId = -1;

        // Only a local area network connection counts as wifi for ExternalAutoDownloadWifi tiers.
        // ExternalAutoDownloadAlways tiers qualify regardless of the connection.
        bool connectedToWifi = (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork);

        foreach (KeyValuePair<int, TierData> pair in tiersData)
        {
            int stageId = pair.Key;
            TierData tier = pair.Value;

            if (tier.package == StagePackage.ExternalAutoDownloadAlways ||
                (connectedToWifi && tier.package == StagePackage.ExternalAutoDownloadWifi))
            {

                string stageName = tier.stageName.ToLowerInvariant();

                bool isDownloading = AssetBundleManager2.IsAssetBundleDownloading(kManifestName, stageName);

                bool isDownloaded = AssetBundleManager2.IsAssetBundleInCache(kManifestName, stageName);

                bool isError = stagesWithError.ContainsKey(stageId);

                if (!isError && !isDownloading && !isDownloaded)
                {
                    // Keeps the smallest eligible stage id. With stages 3 and 5 eligible and 3
                    // already cached, 5 is picked. With none eligible, the name stays null and
                    // nextStageId stays -1.
                    if ((pri == -1) || (stageId < pri))
                    {
                        pri = stageId;
                        nextStageId = stageId;
                        name = stageName;
                    }
                }
            }
        }

        return name;
    }

    public void StartDownloads()
    {
        tiersData = ConfigurationManager.Instance.tiersData;

        if (!AssetBundleManager2.IsInitialized(kManifestName))
        {
            return;
        }

        string strBundle = GetNextBundleToDownload(out dlStageId);

        // When nothing is left to download, dlStageId has been set to -1 and no new preload
        // starts.
        if (!string.IsNullOrEmpty(strBundle))
        {
            asyncDownload = AssetBundleManager2.PreLoadAssetBundle(kManifestName, strBundle);
        }
    }

    public AssetBundleDownloadOperation GetCurrentDownloadOperation(out int stageId)
    {
        stageId = dlStageId;
        return asyncDownload;
    }

    public bool GetDownloadError(int stageId, out string error)
    {
        return stagesWithError.TryGetValue(stageId, out error);
    }

    public bool IsDownloaded(int stageId)
    {
        if (!AssetBundleManager2.IsInitialized(kManifestName))
        {
            return false;
        }

        TierData tier = tiersData[stageId];
        string stageName = tier.stageName.ToLowerInvariant();

        return AssetBundleManager2.IsAssetBundleInCache(kManifestName, stageName);
    }

    public bool IsDownloaded(string strBundle)
    {
        if (!AssetBundleManager2.IsInitialized(kManifestName))
        {
            return false;
        }

        return AssetBundleManager2.IsAssetBundleInCache(kManifestName, strBundle);
    }

    // @unmanaged, returns true if the operation is not managed by this class and 
    // needs to be cancelled on exit
    public AssetBundleDownloadOperation Download(string strBundleName, out bool unmanaged)
    {
        if (!AssetBundleManager2.IsInitialized(kManifestName))
        {
            unmanaged = false;
            return null;
        }

        string strBundle = strBundleName.ToLowerInvariant();

        // Each call starts a preload that this class does not track, so unmanaged is true.
        unmanaged = true;
        return AssetBundleManager2.PreLoadAssetBundle(kManifestName, strBundle);
    }

    // @unmanaged, returns true if the operation is not managed by this class and 
    // needs to be cancelled on exit
    public AssetBundleDownloadOperation Download(int stageId, out bool unmanaged)
    {
        if (!AssetBundleManager2.IsInitialized(kManifestName))
        {
            unmanaged = false;
            return null;
        }

        // The stage already started by StartDownloads returns the shared operation, marked as
        // managed so the caller does not cancel it.
        if (dlStageId == stageId)
        {
            unmanaged = false;
            return asyncDownload;
        }

        TierData tier = tiersData[stageId];

        if (tier.package == StagePackage.NoDownload)
        {
            unmanaged = false;
            return null;
        }

        string stageName = tier.stageName.ToLowerInvariant();

        unmanaged = true;
        return AssetBundleManager2.PreLoadAssetBundle(kManifestName, stageName);
    }

	public AssetBundleDownloadOperation GetAssetBundleDownloadOperation( string stageName )
	{
		string theName = stageName.ToLowerInvariant();

		// PreLoadAssetBundle is only reached for a bundle that is already downloading; idle or
		// cached bundles return null.
		if( AssetBundleManager2.IsAssetBundleDownloading( kManifestName, theName ) )
		{
			return AssetBundleManager2.PreLoadAssetBundle( kManifestName, theName );
		}

		return null;
	}

    private void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// True when the active UI page carries a UITiersPage or UIChallengeTiersPage component; false
    /// when there is no UIManager or no active page.
    /// </summary>
    private bool InCorrectPage()
    {
        if (UIManager.Instance == null)
        {
            return false;
        }

        UIPage page = UIManager.Instance.ActivePage;

        if (page == null)
        {
            return false;
        }

        if (page.GetComponent<UITiersPage>() != null)
        {
            return true;
        }

        if (page.GetComponent<UIChallengeTiersPage>() != null)
        {
            return true;
        }

        return false;
    }
}
