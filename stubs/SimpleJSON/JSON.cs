// Stand-in for the SimpleJSON parser, parsing with System.Text.Json. JSON.Parse gives the node type
// the game names (JObject); a node is read by key and used as text: a string gives its text, any
// other value its JSON, and a missing key or a JSON null gives the empty string.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JObject Parse(string aJSON)
		{
			using (JsonDocument document = JsonDocument.Parse(aJSON))
			{
				return new JObject(document.RootElement.Clone());
			}
		}
	}

	public class JObject
	{
		readonly JsonElement element;
		internal JObject(JsonElement element) { this.element = element; }

		public JObject this[string aKey]
		{
			get
			{
				JsonElement found;
				if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out found))
					return new JObject(found);
				return new JObject(default(JsonElement));
			}
		}

		public override string ToString()
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Undefined:
				case JsonValueKind.Null: return string.Empty;
				default: return element.GetRawText();
			}
		}

		public static implicit operator string(JObject node) { return (object)node == null ? null : node.ToString(); }
	}
}
