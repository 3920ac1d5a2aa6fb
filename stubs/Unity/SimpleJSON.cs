// Stand-in for the SimpleJSON parser (JSON.Parse, JSONNode), handing on to System.Text.Json.
// A missing key or index gives an empty node: Value "", AsInt 0, Count 0.
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// JsonDocument.Parse throws JsonException on anything that is not strict JSON, such as
        /// unquoted words, which SimpleJSON's own parser accepts.
        /// </summary>
        public static JSONNode Parse(string aJSON) => new JSONNode(JsonDocument.Parse(aJSON).RootElement);
    }

    public class JSONNode
    {
        readonly JsonElement element;

        internal JSONNode(JsonElement element) { this.element = element; }

        public JSONNode this[string aKey] =>
            element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out JsonElement found) ? new JSONNode(found) : new JSONNode(default);

        public JSONNode this[int aIndex] =>
            element.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.GetArrayLength() ? new JSONNode(element[aIndex]) : new JSONNode(default);

        public string Value => element.ValueKind switch
        {
            JsonValueKind.String => element.GetString(),
            JsonValueKind.Number => element.GetRawText(),
            JsonValueKind.True => "true",
            JsonValueKind.False => "false",
            _ => "",
        };

        public int AsInt => int.TryParse(Value, out int value) ? value : 0;

        public int Count => element.ValueKind switch
        {
            JsonValueKind.Array => element.GetArrayLength(),
            JsonValueKind.Object => element.EnumerateObject().Count(),
            _ => 0,
        };

        public static implicit operator string(JSONNode d) => d.Value;
    }
}
