// Stand-in for the platform's serialization library: JSON on Newtonsoft.Json, enums as names,
// and "$type" wherever the declared type is object (a message sent as object, a request's
// Content), so that it comes back as its own CLR type.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Braroro.Elvovia.Libs.Serialization
{
    public class JsonSerializer : IJsonSerializer
    {
        private readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() }
        };

        public string Serialize<T>(T value) => JsonConvert.SerializeObject(value, typeof(T), this.settings);

        public T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json, this.settings);
    }
}
