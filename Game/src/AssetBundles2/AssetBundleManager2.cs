using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles2
{
    /// <summary>
    /// Keeps, per manifest, the list of bundles it names with their hashes, the bundle operations
    /// under way or finished, and their errors. A manifest's files are fetched from
    /// BaseDownloadingURL/manifestName/: the manifest bundle under the manifest's own name, each
    /// bundle under its name.
    /// </summary>
    public static class AssetBundleManager2
    {
        private class ManifestState
        {
            public AssetBundleManifest manifest;
            public HashSet<string> bundleNames;
            public AssetBundleLoadManifestOperation initOp;
            public string initError;
            public float initErrorTime;
            public readonly Dictionary<string, AssetBundleDownloadOperation> operations = new Dictionary<string, AssetBundleDownloadOperation>();
        }

        private static readonly Dictionary<string, ManifestState> manifests = new Dictionary<string, ManifestState>();
        private static string baseDownloadingURL;

        /// <summary>
        /// Seconds a failed manifest fetch is reported again before a new fetch starts.
        /// </summary>
        public static float ManifestRetryDelay = 5f;

        /// <summary>
        /// Where the manifests' folders are; unless set, the build configuration's asset bundle
        /// path followed by its postfix.
        /// </summary>
        public static string BaseDownloadingURL
        {
            get
            {
                if (!string.IsNullOrEmpty(baseDownloadingURL))
                {
                    return baseDownloadingURL;
                }
                string path = BuildConfigurationHandling.AssetBundlePathData != null ? BuildConfigurationHandling.AssetBundlePathData.GetCurrentValue() : string.Empty;
                string postfix = BuildConfigurationHandling.AssetBundlePostfixData != null ? BuildConfigurationHandling.AssetBundlePostfixData.GetCurrentValue() : string.Empty;
                return string.IsNullOrEmpty(postfix) ? path : path.TrimEnd('/') + "/" + postfix;
            }
            set
            {
                baseDownloadingURL = value;
            }
        }

        public static string GetManifestFolderURL(string manifestName)
        {
            return BaseDownloadingURL.TrimEnd('/') + "/" + manifestName + "/";
        }

        private static ManifestState GetState(string manifestName)
        {
            ManifestState state;
            if (!manifests.TryGetValue(manifestName, out state))
            {
                state = new ManifestState();
                manifests.Add(manifestName, state);
            }
            return state;
        }

        public static bool IsInitialized(string manifestName)
        {
            ManifestState state;
            return manifests.TryGetValue(manifestName, out state) && state.manifest != null;
        }

        /// <summary>
        /// Starts fetching the manifest, or returns the fetch already under way; right after a
        /// failure the failed fetch is returned until ManifestRetryDelay has passed.
        /// </summary>
        public static AssetBundleLoadManifestOperation Initialize(string manifestName)
        {
            ManifestState state = GetState(manifestName);
            if (state.initOp != null && !state.initOp.IsDone())
            {
                return state.initOp;
            }
            if (state.initOp != null && state.initError != null && Time.time - state.initErrorTime < ManifestRetryDelay)
            {
                return state.initOp;
            }
            state.initError = null;
            state.initOp = new AssetBundleLoadManifestOperation(manifestName, GetManifestFolderURL(manifestName) + manifestName);
            return state.initOp;
        }

        /// <summary>
        /// Sets the manifest; null forgets it and its last fetch, failed or under way, so the next initialization
        /// fetches it again.
        /// </summary>
        public static void SetAssetBundleManifest(string manifestName, AssetBundleManifest manifest)
        {
            ManifestState state = GetState(manifestName);
            state.manifest = manifest;
            state.bundleNames = manifest != null ? new HashSet<string>(manifest.GetAllAssetBundles()) : null;
            state.initError = null;
            if (manifest == null)
            {
                state.initOp = null;
            }
        }

        internal static void OnManifestLoadFailed(string manifestName, string error)
        {
            ManifestState state = GetState(manifestName);
            state.initError = error;
            state.initErrorTime = Time.time;
        }

        /// <summary>
        /// True when the last fetch of the manifest failed, with the reason.
        /// </summary>
        public static bool GetManifestError(string manifestName, out string error)
        {
            ManifestState state;
            error = manifests.TryGetValue(manifestName, out state) ? state.initError : null;
            return !string.IsNullOrEmpty(error);
        }

        public static bool BundleBelongsToManifest(string manifestName, string assetBundleName)
        {
            ManifestState state;
            return manifests.TryGetValue(manifestName, out state) && state.bundleNames != null && state.bundleNames.Contains(assetBundleName);
        }

        public static string GetAssetBundleHash(string manifestName, string assetBundleName)
        {
            ManifestState state;
            if (!manifests.TryGetValue(manifestName, out state) || state.manifest == null)
            {
                return string.Empty;
            }
            return state.manifest.GetAssetBundleHash(assetBundleName).ToString();
        }

        public static bool IsAssetBundleInCache(string manifestName, string assetBundleName)
        {
            if (!BundleBelongsToManifest(manifestName, assetBundleName))
            {
                return false;
            }
            return DALTETEC.Core.AssetBundleDownloader.AssetBundleCache.IsCached(manifestName, assetBundleName, GetAssetBundleHash(manifestName, assetBundleName));
        }

        private static AssetBundleDownloadOperation GetOperation(string manifestName, string assetBundleName)
        {
            ManifestState state;
            AssetBundleDownloadOperation operation;
            if (manifests.TryGetValue(manifestName, out state) && state.operations.TryGetValue(assetBundleName, out operation))
            {
                return operation;
            }
            return null;
        }

        public static bool IsAssetBundleDownloading(string manifestName, string assetBundleName)
        {
            AssetBundleDownloadOperation operation = GetOperation(manifestName, assetBundleName);
            return operation != null && !operation.IsDone();
        }

        public static bool IsAssetBundleLoaded(string manifestName, string assetBundleName)
        {
            AssetBundleDownloadOperation operation = GetOperation(manifestName, assetBundleName);
            return operation != null && operation.IsDone() && operation.assetBundle != null;
        }

        public static AssetBundle GetLoadedAssetBundle(string manifestName, string assetBundleName, out string error)
        {
            AssetBundleDownloadOperation operation = GetOperation(manifestName, assetBundleName);
            if (operation == null || !operation.IsDone())
            {
                error = null;
                return null;
            }
            error = operation.error;
            return operation.assetBundle;
        }

        public static bool GetAssetBundleError(string manifestName, string assetBundleName, out string error)
        {
            AssetBundleDownloadOperation operation = GetOperation(manifestName, assetBundleName);
            error = operation != null && operation.IsDone() ? operation.error : null;
            return !string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Returns the bundle's operation: the one under way or loaded, else a new one that loads it
        /// from the cache or downloads it. A failed or unloaded bundle is tried again. Null when
        /// the manifest is not initialized.
        /// </summary>
        public static AssetBundleDownloadOperation PreLoadAssetBundle(string manifestName, string assetBundleName)
        {
            if (!IsInitialized(manifestName))
            {
                return null;
            }
            ManifestState state = GetState(manifestName);
            AssetBundleDownloadOperation operation;
            if (state.operations.TryGetValue(assetBundleName, out operation))
            {
                if (!operation.IsDone() || operation.assetBundle != null)
                {
                    return operation;
                }
                state.operations.Remove(assetBundleName);
            }
            operation = new AssetBundleDownloadOperation(manifestName, assetBundleName, GetManifestFolderURL(manifestName) + assetBundleName, GetAssetBundleHash(manifestName, assetBundleName));
            state.operations.Add(assetBundleName, operation);
            return operation;
        }

        public static void AbortAssetBundleDownload(string manifestName, string assetBundleName)
        {
            AssetBundleDownloadOperation operation = GetOperation(manifestName, assetBundleName);
            if (operation == null)
            {
                return;
            }
            operation.Abort();
            manifests[manifestName].operations.Remove(assetBundleName);
        }
    }
}
