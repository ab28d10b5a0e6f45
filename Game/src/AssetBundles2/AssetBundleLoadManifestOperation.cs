/*
 * Starts a WWW request at construction and finishes it on the first IsDone poll after the request
 * completes. On success it loads the downloaded bundle from memory, takes the manifest asset and
 * reports it to AssetBundleManager2. On any failure it reports the manifest's name and the reason
 * to AssetBundleManager2.
 */
using UnityEngine;

namespace AssetBundles2
{
    /// <summary>
    /// Downloads the bundle that holds a manifest and hands the manifest to the asset bundle
    /// manager; on failure the error says why and the manager stays uninitialized.
    /// </summary>
    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        public readonly string manifestName;
        public readonly string url;

        private readonly WWW request;
        private bool done;

        public string error { get; private set; }

        public AssetBundleLoadManifestOperation(string manifestName, string url)
        {
            this.manifestName = manifestName;
            this.url = url;
            request = new WWW(url);
        }

        public float progress
        {
            get { return done ? 1f : request.progress; }
        }

        public override bool IsDone()
        {
            if (done)
            {
                return true;
            }
            if (!request.isDone)
            {
                return false;
            }
            // Set before the error check so that a failure is reported to the manager only once.
            done = true;
            if (!string.IsNullOrEmpty(request.error))
            {
                Fail(request.error + " (" + url + ")");
                return true;
            }
            AssetBundle bundle = AssetBundle.LoadFromMemory(request.bytes);
            request.Dispose();
            // The manifest is the asset named "AssetBundleManifest" inside the downloaded bundle.
            AssetBundleManifest manifest = bundle != null ? bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest") : null;
            if (bundle != null)
            {
                // Unload(false) frees the bundle but keeps the manifest object already loaded from
                // it.
                bundle.Unload(false);
            }
            if (manifest == null)
            {
                Fail("No manifest in " + url);
                return true;
            }
            AssetBundleManager2.SetAssetBundleManifest(manifestName, manifest);
            return true;
        }

        private void Fail(string errorText)
        {
            error = errorText;
            AssetBundleManager2.OnManifestLoadFailed(manifestName, errorText);
            Debug.LogError("AssetBundles2: manifest " + manifestName + ": " + errorText);
        }
    }
}
