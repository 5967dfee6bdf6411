// Stand-in for MiniJSON's string extensions: JSON text to Hashtable / ArrayList / double / string / bool / null, parsed by System.Text.Json.
using System.Collections;
using System.Text.Json;

public static class MiniJsonExtensions
{
	/// <summary>The JSON object in json, or null when json is not a valid JSON object.</summary>
	public static Hashtable hashtableFromJson(this string json)
	{
		if (json == null) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return ToValue(doc.RootElement) as Hashtable;
		}
		catch (JsonException) { return null; }
	}

	static object ToValue(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable h = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = ToValue(p.Value);
				return h;
			case JsonValueKind.Array:
				ArrayList a = new ArrayList();
				foreach (JsonElement x in e.EnumerateArray()) a.Add(ToValue(x));
				return a;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
