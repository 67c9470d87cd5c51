// Stand-in for the mobile gateway that 004 (StaffApp.Core) calls: reading fields of the JSON it is sent.
// Refit sends camelCase names, the seed holds PascalCase ones, so names are matched ignoring case.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace StaffApp.Gateway
{
    public static class JsonFields
    {
        public static JsonNode Field(this JsonNode node, string name)
        {
            return node is JsonObject obj
                ? obj.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value
                : null;
        }

        public static string Text(this JsonNode node, string name)
        {
            var value = node.Field(name);
            return value is JsonValue v && v.TryGetValue<string>(out var s) ? s : value?.ToJsonString();
        }

        public static DateTime? Date(this JsonNode node, string name)
        {
            return DateTime.TryParse(node.Text(name), null, System.Globalization.DateTimeStyles.RoundtripKind, out var d) ? d : (DateTime?)null;
        }

        public static string[] Texts(this JsonNode node, string name)
        {
            return node.Field(name) is JsonArray a ? a.Select(x => x?.GetValue<string>()).ToArray() : new string[0];
        }
    }
}
