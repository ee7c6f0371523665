// Stand-in for the SimpleJSON library (SimpleJSON): JSON.Parse and a read-only JSONNode, with the parsing
// handed on to System.Text.Json. A missing key reads as a node with an empty Value and
// no Children, whose cast to string is null; text that is not JSON throws.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON {
	public static class JSON {
		static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		public static JSONNode Parse (string text) { return JSONNode.Wrap(JsonNode.Parse(text, null, options)); }
	}

	public class JSONNode {
		readonly JsonNode node;

		JSONNode (JsonNode node) { this.node = node; }

		internal static JSONNode Wrap (JsonNode node) { return node == null ? null : new JSONNode(node); }

		public JSONNode this[string key] {
			get {
				JsonObject obj = node as JsonObject;
				JsonNode value;
				return obj != null && obj.TryGetPropertyValue(key, out value) ? Wrap(value) : new JSONNode(null);
			}
		}

		public IEnumerable<JSONNode> Children {
			get {
				if (node is JsonObject) foreach (KeyValuePair<string, JsonNode> kv in (JsonObject)node) yield return Wrap(kv.Value);
				if (node is JsonArray) foreach (JsonNode item in (JsonArray)node) yield return Wrap(item);
			}
		}

		// A string's own text; numbers, booleans, objects and arrays as their JSON text.
		public string Value { get { return node == null ? "" : node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString(); } }

		public static implicit operator string (JSONNode n) { return ReferenceEquals(n, null) || n.node == null ? null : n.Value; }

		public override string ToString () { return node.ToJsonString(); }
	}
}
