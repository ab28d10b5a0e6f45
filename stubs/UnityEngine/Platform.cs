// Stand-in for the engine's Android bridge (AndroidJavaClass, AndroidJavaObject) and iOS bridge: plain state.
// There is no Java side: a call is recorded, and a call with a result gives what was set for it, else default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, object> results = new Dictionary<string, object>();
        public static readonly List<string> Calls = new List<string>();
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        /// <summary>Sets what a call to the named Java method gives back.</summary>
        public static void SetResult(string className, string methodName, object result) { results[className + "." + methodName] = result; }

        T Result<T>(string methodName, object[] args)
        {
            Calls.Add(className + "." + methodName + "(" + string.Join(", ", args) + ")");
            return results.TryGetValue(className + "." + methodName, out var r) && r is T t ? t : default(T);
        }

        public void Call(string methodName, params object[] args) { Result<object>(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Result<object>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(methodName, args); }
        public T Get<T>(string fieldName) { return Result<T>(fieldName, new object[0]); }
        public T GetStatic<T>(string fieldName) { return Result<T>(fieldName, new object[0]); }
        /// <summary>
        /// Fields and methods share one entry per name here, so Set also changes what a Call of
        /// that name gives.
        /// </summary>
        public void Set<T>(string fieldName, T value) { SetResult(className, fieldName, value); }
        public void SetStatic<T>(string fieldName, T value) { SetResult(className, fieldName, value); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class ColorUtility
    {
        static string Hex(float v) { return ((byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f)).ToString("X2"); }
        public static string ToHtmlStringRGB(Color color) { return Hex(color.r) + Hex(color.g) + Hex(color.b); }
        public static string ToHtmlStringRGBA(Color color) { return ToHtmlStringRGB(color) + Hex(color.a); }
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            var s = htmlString?.TrimStart('#') ?? "";
            // Only six or eight hex digits parse here, with or without '#'; Unity also takes
            // three- or four-digit forms and color names, and reads hex only after '#'.
            if (s.Length != 6 && s.Length != 8) return false;
            try
            {
                var v = Convert.ToUInt32(s, 16);
                if (s.Length == 6) v = (v << 8) | 0xFF;
                color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
                return true;
            }
            catch (FormatException) { return false; }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
