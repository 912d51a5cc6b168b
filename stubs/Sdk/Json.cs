// Stand-ins for SimpleJSON and MiniJSON: the parsing and writing are handed on to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		readonly JsonElement element_;
		internal JSONNode(JsonElement element) { element_ = element; }

		public JSONNode this[string key]
		{
			get { return new JSONNode(element_.ValueKind == JsonValueKind.Object && element_.TryGetProperty(key, out JsonElement v) ? v : default(JsonElement)); }
		}
		public string Value
		{
			// Objects and arrays give their JSON text here, where SimpleJSON gives an empty
			// string.
			get { return element_.ValueKind == JsonValueKind.String ? element_.GetString() : element_.ValueKind == JsonValueKind.Undefined ? "" : element_.GetRawText(); }
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string text) { return new JSONNode(JsonDocument.Parse(text).RootElement); }
	}
}

namespace GOSHelper.MiniJSON
{
	public class Json
	{
		public static string Serialize(object obj) { return JsonSerializer.Serialize(obj); }
	}
}

namespace MiniJSON
{
	public class Json : GOSHelper.MiniJSON.Json { }
}
