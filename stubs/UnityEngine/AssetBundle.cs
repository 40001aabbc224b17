// Stand-in for UnityEngine.AssetBundle, Caching and Hash128. A bundle file here is a small JSON manifest naming its
// assets: {"assets":[{"name":"_Levels","type":"LevelsData","json":{...}},{"name":"Wave","type":"AnimationClip",
// "length":2.0},{"name":"DedSoroban","type":"GameObject"},{"name":"notes","type":"TextAsset","text":"..."}]}.
// Data assets (ScriptableObjects) are made with JsonUtility from "json"; the rest are blank placeholders of the
// named type. Part of the engine stand-in (see README); not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Assets are built lazily from the manifest entries: Load finds each entry's type from its
    /// type name through a cached reflection lookup, skips entries whose type cannot be used as T,
    /// and keeps what it made per entry, so repeated loads give back the same object unless the
    /// stored one now compares equal to null. Every bundle read is kept in a static list, and
    /// Unload and UnloadAllAssetBundles remove bundles from it.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        readonly JObject[] entries;
        readonly Dictionary<JObject, Object> made = new Dictionary<JObject, Object>();

        AssetBundle(JObject[] entries) { this.entries = entries; }

        /// <summary>Reads a manifest; null if the bytes are not one.</summary>
        internal static AssetBundle FromBytes(byte[] bytes)
        {
            try
            {
                var bundle = new AssetBundle(JObject.Parse(Encoding.UTF8.GetString(bytes))["assets"].Children<JObject>().ToArray());
                loaded.Add(bundle);
                return bundle;
            }
            catch (Exception e) when (e is Newtonsoft.Json.JsonException || e is NullReferenceException || e is InvalidCastException)
            {
                Debug.LogWarning("Not an asset bundle: " + e.Message);
                return null;
            }
        }

        public string[] GetAllAssetNames() => entries.Select(e => (string)e["name"]).ToArray();

        public T LoadAsset<T>(string name) where T : Object =>
            Load<T>(entries.Where(e => string.Equals((string)e["name"], name, StringComparison.OrdinalIgnoreCase))).FirstOrDefault();

        public T[] LoadAllAssets<T>() where T : Object => Load<T>(entries).ToArray();

        IEnumerable<T> Load<T>(IEnumerable<JObject> found)
        {
            foreach (JObject e in found)
            {
                Type type = TypeOf((string)e["type"]);
                if (type == null || !typeof(T).IsAssignableFrom(type))
                    continue;
                if (!made.TryGetValue(e, out Object asset) || asset == null)
                    made[e] = asset = Make(e, type);
                yield return (T)(object)asset;
            }
        }

        static Object Make(JObject e, Type type)
        {
            string name = (string)e["name"];
            Object asset;
            if (type == typeof(GameObject))
                asset = Engine.Asset(() => new GameObject(name));
            else if (type == typeof(TextAsset))
                asset = new TextAsset((string)e["text"] ?? e["json"]?.ToString());
            else if (type == typeof(AnimationClip))
                asset = new AnimationClip { length = (float?)e["length"] ?? 0f };
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
                asset = (Object)JsonUtility.FromJson(e["json"]?.ToString() ?? "{}", type);
            else
                asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>An engine or game type by its name or full name.</summary>
        static Type TypeOf(string name)
        {
            if (name == null)
                return null;
            if (!types.TryGetValue(name, out Type type))
                types[name] = type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                    .FirstOrDefault(t => typeof(Object).IsAssignableFrom(t) && (t.FullName == name || t.Name == name));
            return type;
        }

        static Type[] Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        /// <summary>Unloads the bundle; with true, the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in made.Values)
                    DestroyImmediate(asset);
            made.Clear();
            loaded.Remove(this);
            destroyed = true;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle bundle in loaded.ToArray())
                bundle.Unload(unloadAllObjects);
        }
    }

    /// <summary>No bundle cache here: clearing always succeeds.</summary>
    public static class Caching
    {
        public static bool ClearCache() => true;
    }

    public struct Hash128
    {
        readonly ulong high, low;

        Hash128(ulong high, ulong low)
        {
            this.high = high;
            this.low = low;
        }

        /// <summary>Up to 32 hex digits; what is missing or not hex counts as zero.</summary>
        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? string.Empty).PadRight(32, '0');
            ulong.TryParse(hex.Substring(0, 16), System.Globalization.NumberStyles.HexNumber, null, out ulong high);
            ulong.TryParse(hex.Substring(16, 16), System.Globalization.NumberStyles.HexNumber, null, out ulong low);
            return new Hash128(high, low);
        }

        public override string ToString() => high.ToString("x16") + low.ToString("x16");
    }
}
