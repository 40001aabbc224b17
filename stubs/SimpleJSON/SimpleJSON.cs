// Stand-in for the SimpleJSON library (namespace SimpleJSON): JSON text read into a tree of nodes.
// The parsing is handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json) => JSONNode.Parse(json);
    }

    /// <summary>
    /// A JSON value. A lookup that finds nothing gives a missing node: its Value is null, it has
    /// no items, and it equals null.
    /// </summary>
    public abstract class JSONNode
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public virtual JSONNode this[int index] => new JSONMissing();

        public virtual JSONNode this[string key] => new JSONMissing();

        public virtual int Count => 0;

        /// <summary>The text of a string, number or literal; empty for an object or array.</summary>
        public virtual string Value => "";

        internal abstract JToken Token { get; }

        /// <summary>The node as compact JSON text.</summary>
        public override string ToString() => Token.ToString(Formatting.None);

        /// <summary>Empty text gives a missing node.</summary>
        public static JSONNode Parse(string json) => From(JsonConvert.DeserializeObject<JToken>(json, Settings));

        internal static JSONNode From(JToken token)
        {
            switch (token)
            {
                case null: return new JSONMissing();
                case JObject obj: return new JSONClass(obj);
                case JArray array: return new JSONArray(array);
                default: return new JSONData((JValue)token);
            }
        }

        public static implicit operator JSONNode(string value) => new JSONData(new JValue(value));

        public static implicit operator string(JSONNode node) => node?.Value;
    }

    public class JSONClass : JSONNode
    {
        public Dictionary<string, JSONNode> m_Dict;

        internal JSONClass(JObject obj)
        {
            m_Dict = obj.Properties().ToDictionary(p => p.Name, p => From(p.Value));
        }

        public override JSONNode this[string key] => m_Dict.TryGetValue(key, out var node) ? node : new JSONMissing();

        internal override JToken Token => new JObject(m_Dict.Select(p => new JProperty(p.Key, p.Value.Token)));
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items;

        internal JSONArray(JArray array)
        {
            items = array.Select(From).ToList();
        }

        public override JSONNode this[int index] => index >= 0 && index < items.Count ? items[index] : new JSONMissing();

        public override int Count => items.Count;

        internal override JToken Token => new JArray(items.Select(i => i.Token));
    }

    /// <summary>A string, number, true, false or null.</summary>
    class JSONData : JSONNode
    {
        readonly JValue value;

        internal JSONData(JValue value)
        {
            this.value = value;
        }

        public override string Value => value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);

        internal override JToken Token => value;
    }

    /// <summary>What a lookup gives when the item is not there.</summary>
    class JSONMissing : JSONNode
    {
        public override string Value => null;

        internal override JToken Token => JValue.CreateNull();

        public override bool Equals(object obj) => obj == null || ReferenceEquals(this, obj);

        public override int GetHashCode() => 0;
    }
}
