// Stand-in for the engine's asset bundles (AssetBundle, its request and manifest), loaded from a file or from the bytes
// a download fetched. No real bundle is read: a stand-in bundle is UTF-8 text, one entry a line:
//   name <bundle name>                 the bundle's name (else the file's name)
//   asset <type> <asset name>          an asset: a blank object of the type (a ScriptableObject, Sprite, Texture2D ...)
//   field <asset name> <field> <name>… the asset's field (an array: one element a name) set to the bundle's assets named
//   bundle <bundle name> <hash>        a bundle of the manifest the bundle holds as "AssetBundleManifest"
// Bytes of another form make a bundle without assets.
// Also the engine's Gradient, Cubemap, lightmaps, UnityEngine.Analytics and UnityEngine.Rendering's lighting types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
        readonly List<string[]> fields = new List<string[]>();
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        AssetBundleManifest manifest;

        AssetBundle() { }

        /// <summary>Reads a stand-in bundle; null, as the engine gives, when a bundle of that name is already loaded.</summary>
        static AssetBundle Open(byte[] bytes, string fallbackName)
        {
            var bundle = new AssetBundle { name = fallbackName ?? "" };
            string text = null;
            if (bytes != null && !bytes.Contains((byte)0))
                try { text = new UTF8Encoding(false, true).GetString(bytes); } catch (ArgumentException) { }
            foreach (var line in (text ?? "").Split('\n'))
            {
                var parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2 && parts[0] == "name") bundle.name = parts[1];
                else if (parts.Length >= 3 && parts[0] == "asset") bundle.entries.Add(new KeyValuePair<string, string>(parts[2], parts[1]));
                else if (parts.Length >= 4 && parts[0] == "field") bundle.fields.Add(parts);
                else if (parts.Length >= 3 && parts[0] == "bundle")
                {
                    if (bundle.manifest == null) bundle.manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
                    bundle.manifest.Add(parts[1], parts[2]);
                }
            }
            lock (loaded)
            {
                if (bundle.name != "" && loaded.Any(b => b.name == bundle.name))
                {
                    Debug.LogError("The AssetBundle '" + bundle.name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
                loaded.Add(bundle);
            }
            return bundle;
        }

        public static AssetBundle LoadFromMemory(byte[] binary) { return Open(binary, null); }
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Open(File.ReadAllBytes(path), Path.GetFileName(path));
        }

        Object Asset(string assetName, string typeName)
        {
            if (assets.TryGetValue(assetName, out var o)) return o;
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => FindType(a, typeName)).FirstOrDefault(t => t != null);
            if (type == null || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
            else if (typeof(Texture2D).IsAssignableFrom(type)) o = new Texture2D(2, 2);
            else if (typeof(GameObject) == type) o = new GameObject(assetName);
            else if (type.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(type);
            else return null;
            o.name = assetName;
            assets[assetName] = o;
            foreach (var f in fields.Where(f => string.Equals(f[1], assetName, StringComparison.OrdinalIgnoreCase)))
            {
                var field = type.GetField(f[2]);
                var values = f.Skip(3).Select(n => LoadAsset<Object>(n)).ToArray();
                if (!field.FieldType.IsArray) field.SetValue(o, values[0]);
                else
                {
                    var array = Array.CreateInstance(field.FieldType.GetElementType(), values.Length);
                    Array.Copy(values, array, values.Length);
                    field.SetValue(o, array);
                }
            }
            return o;
        }

        static Type FindType(System.Reflection.Assembly assembly, string typeName)
        {
            try
            {
                return assembly.GetType(typeName) ?? assembly.GetType("UnityEngine." + typeName) ?? assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
            }
            catch (System.Reflection.ReflectionTypeLoadException) { return null; }
        }

        IEnumerable<Object> All()
        {
            foreach (var e in entries)
            {
                var o = Asset(e.Key, e.Value);
                if (o != null) yield return o;
            }
            if (manifest != null) yield return manifest;
        }

        public T LoadAsset<T>(string assetName) where T : Object
        {
            if (assetName == "AssetBundleManifest" && manifest != null) return manifest as T;
            var key = Path.GetFileNameWithoutExtension(assetName ?? "");
            var e = entries.FirstOrDefault(x => string.Equals(x.Key, assetName, StringComparison.OrdinalIgnoreCase) || string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
            return e.Key != null ? Asset(e.Key, e.Value) as T : null;
        }

        public AssetBundleRequest LoadAllAssetsAsync() { return new AssetBundleRequest(All().ToArray()); }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var bundle in loaded.ToArray()) bundle.Unload(unloadAllObjects);
        }

        /// <summary>Unloads the bundle (a bundle of the same name can then be loaded); with true its assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (loaded) loaded.Remove(this);
            if (unloadAllLoadedObjects)
                foreach (var o in assets.Values) DestroyImmediate(o);
            destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object[] allAssets) { this.allAssets = allAssets; }
        public Object[] allAssets { get; }
    }

    public struct Hash128
    {
        readonly string text;
        internal Hash128(string text) { this.text = text.ToLowerInvariant(); }
        public override string ToString() { return text ?? "00000000000000000000000000000000"; }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, Hash128> bundles = new Dictionary<string, Hash128>();

        internal void Add(string bundleName, string hash) { bundles[bundleName] = new Hash128(hash); }

        public string[] GetAllAssetBundles() { return bundles.Keys.ToArray(); }
        public Hash128 GetAssetBundleHash(string assetBundleName) { return bundles.TryGetValue(assetBundleName, out var h) ? h : default(Hash128); }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])colors.Clone(); } set { colors = value.OrderBy(k => k.time).ToArray(); } }
        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])alphas.Clone(); } set { alphas = value.OrderBy(k => k.time).ToArray(); } }

        /// <summary>The colour at its first key; setting it moves that key's colour.</summary>
        public Color StartColor { get { return colors.Length > 0 ? colors[0].color : Color.white; } set { if (colors.Length > 0) colors[0].color = value; } }
        /// <summary>The colour at its last key; setting it moves that key's colour.</summary>
        public Color EndColor { get { return colors.Length > 0 ? colors[colors.Length - 1].color : Color.white; } set { if (colors.Length > 0) colors[colors.Length - 1].color = value; } }
        /// <summary>Whether whoever draws with the gradient does so (plain state).</summary>
        public bool enabled { get; set; } = true;

        /// <summary>The colour and alpha blended linearly between the keys around the time (clamped to 0..1).</summary>
        public Color Evaluate(float time)
        {
            var c = Sample(colors.Select(k => new KeyValuePair<float, Color>(k.time, k.color)).ToArray(), time, Color.white, Color.Lerp);
            c.a = Sample(alphas.Select(k => new KeyValuePair<float, float>(k.time, k.alpha)).ToArray(), time, 1f, Mathf.Lerp);
            return c;
        }

        static T Sample<T>(KeyValuePair<float, T>[] keys, float time, T fallback, Func<T, T, float, T> lerp)
        {
            if (keys.Length == 0) return fallback;
            time = Mathf.Clamp01(time);
            if (time <= keys[0].Key) return keys[0].Value;
            for (var i = 1; i < keys.Length; i++)
            {
                if (time > keys[i].Key) continue;
                var span = keys[i].Key - keys[i - 1].Key;
                return span <= 0f ? keys[i].Value : lerp(keys[i - 1].Value, keys[i].Value, (time - keys[i - 1].Key) / span);
            }
            return keys[keys.Length - 1].Value;
        }
    }

    public class Cubemap : Texture { }

    public class LightmapData { }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    /// <summary>The engine's analytics service: events are recorded and logged, nothing is sent.</summary>
    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Debug.Log("Analytics event " + customEventName);
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox, Custom }

    /// <summary>Third-order spherical harmonics: 3 colour channels by 9 coefficients (a copy keeps its own values).</summary>
    public struct SphericalHarmonicsL2
    {
        float[] values;

        public float this[int rgb, int coefficient]
        {
            get { return values == null ? 0f : values[rgb * 9 + coefficient]; }
            set
            {
                values = values == null ? new float[27] : (float[])values.Clone();
                values[rgb * 9 + coefficient] = value;
            }
        }
    }
}
