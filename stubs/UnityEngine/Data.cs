// Stand-in for UnityEngine's data services: PlayerPrefs (a JSON file under Application.persistentDataPath),
// JsonUtility (Unity's rules - public and [SerializeField] fields, no properties - handed on to Newtonsoft.Json)
// and Resources (files of the game's Resources folder). Part of the engine stand-in (see README); not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> values;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JToken> Values
        {
            get
            {
                if (values == null)
                    values = System.IO.File.Exists(File)
                        ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(System.IO.File.ReadAllText(File))
                        : new Dictionary<string, JToken>();
                return values;
            }
        }

        /// <summary>Forgets the values read, so that the next access reads the file of the current data path.</summary>
        internal static void Reload() => values = null;

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, JTokenType.Integer, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, JTokenType.Float, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, JTokenType.String, defaultValue);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);

        static T Get<T>(string key, JTokenType type, T defaultValue) =>
            Values.TryGetValue(key, out JToken v) && v.Type == type ? v.ToObject<T>() : defaultValue;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? string.Empty : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json))
                throw new ArgumentException("JSON parse error: The document is empty.");
            JToken token = JToken.Parse(json);
            Strict(token, type);
            return Fill(token.ToObject(type, JsonSerializer.Create(settings)));
        }

        /// <summary>Unity matches field names exactly: a key that differs in case from every field is not read.</summary>
        static void Strict(JToken token, Type type)
        {
            if (type == null || type == typeof(string) || type.IsPrimitive)
                return;
            if (token is JArray array)
            {
                Type item = type.IsArray ? type.GetElementType() : Serialization.IsList(type) ? type.GetGenericArguments()[0] : null;
                foreach (JToken element in array)
                    Strict(element, item);
            }
            else if (token is JObject obj)
            {
                Dictionary<string, FieldInfo> fields = Serialization.Fields(type, false).GroupBy(f => f.Name).ToDictionary(g => g.Key, g => g.First());
                foreach (JProperty property in obj.Properties().ToList())
                {
                    if (fields.TryGetValue(property.Name, out FieldInfo field))
                        Strict(property.Value, field.FieldType);
                    else
                        property.Remove();
                }
            }
        }

        /// <summary>Unity's serializer never leaves a serialized array, list or [Serializable] field null.</summary>
        static object Fill(object obj, int depth = 0)
        {
            if (obj == null || depth > 10 || obj is string || obj.GetType().IsPrimitive)
                return obj;
            foreach (FieldInfo f in Serialization.Fields(obj.GetType(), false))
            {
                Type t = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null && t == typeof(string))
                    continue;
                if (v == null && t.IsArray)
                    v = Array.CreateInstance(t.GetElementType(), 0);
                else if (v == null && (Serialization.IsPlainClass(t) || Serialization.IsList(t)))
                    v = Activator.CreateInstance(t);
                if (v != null && !(v is Object))
                {
                    if (v is IEnumerable list && !(v is string))
                        foreach (object item in list)
                            Fill(item, depth + 1);
                    else if (!t.IsValueType)
                        Fill(v, depth + 1);
                }
                f.SetValue(obj, v);
            }
            return obj;
        }

        sealed class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Serialization.Fields(objectType, false).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    public static class Resources
    {
        /// <summary>The game's Resources folder, copied beside the program.</summary>
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            string file = FindFile(path);
            // Only the first file with that stem, in ordinal order, is tried, so when two files
            // share a name and that one is of another type the result is null; Unity picks the
            // asset of the asked type.
            return file == null ? null : (T)Asset(file, typeof(T));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Folder, Normalize(path));
            // A path naming a file instead of a folder gives an empty array here, while Unity
            // returns the assets inside that file, such as the sprites of a sheet.
            if (!Directory.Exists(dir))
                return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Asset(f, typeof(T))).OfType<T>().ToArray();
        }

        static string Normalize(string path) => path.Replace('\\', '/');

        static string FindFile(string path)
        {
            string full = Path.Combine(Folder, Normalize(path));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
                return null;
            string stem = Path.GetFileName(full);
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem);
        }

        /// <summary>Makes the asset of the asked type from a file: text, sound, picture; null if it is another kind.</summary>
        internal static Object Asset(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            // Only .wav becomes a sound and only .png a picture; every other file, other audio and
            // image formats included, becomes a TextAsset, so loading it as AudioClip or Texture2D
            // gives null, unlike Unity, which imports those formats as their asset types.
            if (ext == ".wav")
                asset = AudioClip.FromWav(name, System.IO.File.ReadAllBytes(file));
            else if (ext == ".png")
                asset = type == typeof(Sprite) ? (Object)Sprite.FromPng(name, System.IO.File.ReadAllBytes(file)) : Texture2D.FromPng(name, System.IO.File.ReadAllBytes(file));
            else
                asset = new TextAsset(System.IO.File.ReadAllBytes(file));
            asset.name = name;
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
