// Stand-in for the UTNotifications JSONNode (SimpleJSON): parsing is done by System.Text.Json.
using System.Text.Json.Nodes;

namespace UTNotifications
{
    /// <summary>
    /// A parsed JSON value. A missing key or index gives an empty node (Value "", AsInt 0), as SimpleJSON
    /// does; Parse throws on malformed text.
    /// </summary>
    public class JSONNode
    {
        private readonly JsonNode _node;
        private JSONNode(JsonNode node) { _node = node; }

        public static JSONNode Parse(string aJSON) => new JSONNode(JsonNode.Parse(aJSON));

        public JSONNode this[string aKey] =>
            new JSONNode(_node is JsonObject o && o.TryGetPropertyValue(aKey, out var v) ? v : null);

        public JSONNode this[int aIndex] =>
            new JSONNode(_node is JsonArray a && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null);

        public int Count => _node is JsonObject o ? o.Count : _node is JsonArray a ? a.Count : 0;

        public bool IsNull => _node == null;

        /// <summary>A string's text, a number's or bool's JSON text, "" for null/missing, the JSON of objects and arrays.</summary>
        public string Value =>
            _node == null ? "" : _node is JsonValue v && v.TryGetValue(out string s) ? s : _node.ToJsonString();

        public int AsInt => int.TryParse(Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var i) ? i : (int)AsDouble;
        public float AsFloat => (float)AsDouble;
        public double AsDouble => double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : 0;
        public bool AsBool => bool.TryParse(Value, out var b) ? b : !string.IsNullOrEmpty(Value) && Value != "0";

        public override string ToString() => _node == null ? "null" : _node.ToJsonString();
    }
}
