using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace StaffApp
{
    /// <summary>
    /// Reads a property of a model by the name it has in JSON.
    /// </summary>
    public static class JsonPropertyExtensions
    {
        /// <summary>
        /// Returns the value of the property whose JSON name (its [JsonProperty] name, else its own
        /// name) is <paramref name="jsonName"/>; throws an <see cref="ArgumentException"/> when
        /// the model has none.
        /// </summary>
        public static dynamic GetJsonProperty<T>(this T obj, string jsonName)
        {
            var property = (obj?.GetType() ?? typeof(T)).GetProperties()
                .FirstOrDefault(p => (p.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName ?? p.Name) == jsonName);
            if (property == null)
            {
                throw new ArgumentException($"{typeof(T).Name} has no JSON property {jsonName}", nameof(jsonName));
            }
            return property.GetValue(obj);
        }
    }
}
