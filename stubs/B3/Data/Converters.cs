// Stand-in for the B3 framework (the maker's data core, which no registry serves): Newtonsoft
// converters for values a store keeps as JSON text, and the dictionary helpers.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace B3.Data.Core.Adapters
{
    /// <summary>
    /// Reads a value written either as JSON text inside a string or as plain JSON; writes plain JSON.
    /// </summary>
    public class JsonStringToTypeConverter<T> : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(T).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token.Type == JTokenType.Null) return default(T);
            if (token.Type == JTokenType.String)
            {
                var text = token.Value<string>();
                return string.IsNullOrWhiteSpace(text) ? default(T) : JsonConvert.DeserializeObject<T>(text);
            }
            return token.ToObject<T>(serializer);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            => JToken.FromObject(value, JsonSerializer.CreateDefault()).WriteTo(writer);
    }

    public class JsonStringToNullableTypeConverter<T> : JsonStringToTypeConverter<T> { }
}

namespace B3.Data.Core.Dictionaries
{
    public static class ObjectToDictionaryConverters
    {
        public static IDictionary<string, object> ToDictionary(object source, bool includeNullValues)
            => source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => (p.Name, Value: p.GetValue(source)))
                .Where(q => includeNullValues || q.Value != null)
                .ToDictionary(q => q.Name, q => q.Value);
    }

    public static class DictionaryExtensions
    {
        /// <summary>The value's text, or null when the key is missing or its value is null.</summary>
        public static string GetSafeStringValue(this IDictionary<string, object> values, string key)
            => values != null && values.TryGetValue(key, out var value) ? value?.ToString() : null;
    }
}
