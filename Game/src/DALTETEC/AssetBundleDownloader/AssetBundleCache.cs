/*
 * Keeps downloaded bundle bytes on disk beside a small file that holds the hash they were stored
 * under. GetFolder and GetPath build every location, and Store writes the bytes first and the hash
 * file second. IsCached needs both files and an equal hash, so a bundle whose hash file is missing
 * counts as not cached.
 */
using System.IO;
using UnityEngine;

namespace DALTETEC.Core.AssetBundleDownloader
{
    /// <summary>
    /// The downloaded bundles on disk, under persistentDataPath/AssetBundles/manifest/, each with
    /// the hash it was downloaded for beside it; a copy of another hash is not a cache hit.
    /// </summary>
    public static class AssetBundleCache
    {
        public static string GetFolder(string manifestName)
        {
            return Path.Combine(Path.Combine(Application.persistentDataPath, "AssetBundles"), manifestName);
        }

        public static string GetPath(string manifestName, string assetBundleName)
        {
            return Path.Combine(GetFolder(manifestName), assetBundleName);
        }

        private static string GetHashPath(string manifestName, string assetBundleName)
        {
            return GetPath(manifestName, assetBundleName) + ".hash";
        }

        /// <summary>
        /// A null hash compares as the empty string, which is how Store writes a null hash, so
        /// Store with null followed by IsCached with null is a hit.
        /// </summary>
        public static bool IsCached(string manifestName, string assetBundleName, string hash)
        {
            string path = GetPath(manifestName, assetBundleName);
            string hashPath = GetHashPath(manifestName, assetBundleName);
            return File.Exists(path) && File.Exists(hashPath) && File.ReadAllText(hashPath) == (hash ?? string.Empty);
        }

        public static void Store(string manifestName, string assetBundleName, string hash, byte[] bytes)
        {
            string path = GetPath(manifestName, assetBundleName);
            // The folder may not exist on the first download; CreateDirectory does nothing when it
            // already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            File.WriteAllText(GetHashPath(manifestName, assetBundleName), hash ?? string.Empty);
        }

        /// <summary>
        /// Each file is deleted only if present, so removing a bundle that is not cached, or that
        /// has only one of its two files, does not throw.
        /// </summary>
        public static void Remove(string manifestName, string assetBundleName)
        {
            string path = GetPath(manifestName, assetBundleName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            string hashPath = GetHashPath(manifestName, assetBundleName);
            if (File.Exists(hashPath))
            {
                File.Delete(hashPath);
            }
        }
    }
}
