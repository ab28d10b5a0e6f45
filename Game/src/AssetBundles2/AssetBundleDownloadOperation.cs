/*
 * Drives one bundle fetch entirely through IsDone polling. The constructor either finds a matching
 * cached copy or starts a WWW request. Each poll then opens the cached file, or waits for the
 * request, stores its bytes in the cache and opens the stored file. Every path ends in Finish,
 * which fixes assetBundle or error for good. Abort marks the operation and releases the request,
 * and the next poll finishes it as aborted.
 */
using System;
using DALTETEC.Core.AssetBundleDownloader;
using UnityEngine;

namespace AssetBundles2
{
    /// <summary>
    /// Gets one bundle of a manifest: from the disk cache when the cached copy has the manifest's
    /// hash, otherwise from the net, keeping what arrives in the cache. The operation advances as it
    /// is asked whether it is done.
    /// </summary>
    public class AssetBundleDownloadOperation : AssetBundleLoadOperation
    {
        public readonly string manifestName;
        public readonly string assetBundleName;
        public readonly string url;
        public readonly string hash;

        private WWW request;
        private bool done;
        private bool aborted;

        public string error { get; private set; }
        public AssetBundle assetBundle { get; private set; }
        public bool fromCache { get; private set; }

        public AssetBundleDownloadOperation(string manifestName, string assetBundleName, string url, string hash)
        {
            this.manifestName = manifestName;
            this.assetBundleName = assetBundleName;
            this.url = url;
            this.hash = hash;
            // Decided once at construction; a cached copy with this hash means no request is ever
            // started.
            fromCache = AssetBundleCache.IsCached(manifestName, assetBundleName, hash);
            if (!fromCache)
            {
                request = new WWW(url);
            }
        }

        public float progress
        {
            get
            {
                if (done)
                {
                    return 1f;
                }
                // A cached bundle reports 0 here until the first poll finishes it.
                return request != null ? request.progress : 0f;
            }
        }

        public bool isDownloading
        {
            get { return !done && request != null; }
        }

        public override bool IsDone()
        {
            if (done)
            {
                return true;
            }
            // Checked before the cache and the request, so an aborted operation never touches the
            // disposed request.
            if (aborted)
            {
                Finish(null, "Aborted");
                return true;
            }
            // The cached case finishes on the first poll, opening the file synchronously.
            if (fromCache)
            {
                Open(AssetBundleCache.GetPath(manifestName, assetBundleName));
                return true;
            }
            if (!request.isDone)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(request.error))
            {
                Finish(null, request.error + " (" + url + ")");
                return true;
            }
            byte[] bytes = request.bytes;
            request.Dispose();
            try
            {
                // The download is written to the cache with its hash before it is opened, so the
                // bundle always loads from the cache file.
                AssetBundleCache.Store(manifestName, assetBundleName, hash, bytes);
            }
            catch (Exception e)
            {
                Finish(null, "Can't keep " + assetBundleName + " in the cache: " + e.Message);
                return true;
            }
            Open(AssetBundleCache.GetPath(manifestName, assetBundleName));
            return true;
        }

        public void Abort()
        {
            if (done)
            {
                return;
            }
            aborted = true;
            if (request != null)
            {
                request.Dispose();
            }
        }

        private void Open(string path)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(path);
            if (bundle == null)
            {
                // An unreadable file is removed from the cache, so the next operation for this
                // bundle downloads it again.
                AssetBundleCache.Remove(manifestName, assetBundleName);
                Finish(null, "The bundle " + assetBundleName + " could not be opened");
                return;
            }
            Finish(bundle, null);
        }

        private void Finish(AssetBundle bundle, string errorText)
        {
            // After this every IsDone call returns true at once; assetBundle is null whenever
            // error is set.
            done = true;
            assetBundle = bundle;
            error = errorText;
            if (errorText != null)
            {
                Debug.LogError("AssetBundles2: " + errorText);
            }
        }
    }
}
