// Stand-in of the MiniJSON script, handing on to System.Text.Json: objects decode to Hashtable,
// arrays to ArrayList, numbers to double, and strings, booleans and null as themselves; null for
// text that is not JSON.
using System.Collections;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public class MiniJSON
{
	public static object jsonDecode(string Json)
	{
		try
		{
			using (JsonDocument Document = JsonDocument.Parse(Json))
			{
				return Decode(Document.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	private static object Decode(JsonElement Element)
	{
		switch (Element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable Table = new Hashtable();
				foreach (JsonProperty Property in Element.EnumerateObject())
				{
					Table[Property.Name] = Decode(Property.Value);
				}
				return Table;
			case JsonValueKind.Array:
				ArrayList List = new ArrayList();
				foreach (JsonElement Item in Element.EnumerateArray())
				{
					List.Add(Decode(Item));
				}
				return List;
			case JsonValueKind.Number:
				return Element.GetDouble();
			case JsonValueKind.String:
				return Element.GetString();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	public static string jsonEncode(object Json)
	{
		return Encode(Json).ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
	}

	private static JsonNode Encode(object Value)
	{
		if (Value is IDictionary)
		{
			JsonObject Object = new JsonObject();
			foreach (DictionaryEntry Entry in (IDictionary)Value)
			{
				Object[Entry.Key.ToString()] = Encode(Entry.Value);
			}
			return Object;
		}
		if (Value is IList)
		{
			JsonArray Array = new JsonArray();
			foreach (object Item in (IList)Value)
			{
				Array.Add(Encode(Item));
			}
			return Array;
		}
		if (null == Value)
		{
			return null;
		}
		return JsonValue.Create(JsonSerializer.SerializeToElement(Value));
	}
}
