// Stand-in for the UTNotifications JSONNode (SimpleJSON): parsing is done by System.Text.Json.
using System.Text.Json.Nodes;

namespace UTNotifications
{
    /// <summary>
    /// A parsed JSON value; Parse throws on malformed text.
    /// </summary>
    public class JSONNode
    {
        private readonly JsonNode _node;
        private JSONNode(JsonNode node) { _node = node; }

        public static JSONNode Parse(string aJSON) => new JSONNode(JsonNode.Parse(aJSON));

        public override string ToString() => _node == null ? "null" : _node.ToJsonString();
    }
}
