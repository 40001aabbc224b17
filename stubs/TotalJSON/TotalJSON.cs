// Stand-in for the TotalJSON library (namespace Leguar.TotalJSON): JSON text read into an object.
// The parsing and filling are handed on to Newtonsoft.Json.
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Leguar.TotalJSON
{
    public class DeserializeSettings
    {
        /// <summary>When true, every public field of the target must have a value in the JSON.</summary>
        public bool RequireAllFieldsArePopulated { get; set; } = true;
    }

    public class JSON
    {
        readonly JToken token;

        JSON(JToken token)
        {
            this.token = token;
        }

        public static JSON ParseString(string json) =>
            new JSON(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));

        public T Deserialize<T>(DeserializeSettings settings)
        {
            if (settings.RequireAllFieldsArePopulated)
                foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (!(token is JObject obj && obj.ContainsKey(field.Name)))
                        throw new JsonSerializationException($"No value for field '{field.Name}' of {typeof(T).Name}");
            return token.ToObject<T>();
        }
    }
}
