/*
 * JSON for the save data: Hashtable, ArrayList, numbers (decoded as double), strings, bools and
 * null, written and read through System.Text.Json.
 */
using System.Collections;
using System.Text.Json;

public class JSON
{
    public static string JsonEncode(object json)
    {
        return JsonSerializer.Serialize(json);
    }

    public static object JsonDecode(string json)
    {
        // The document is disposed once converted, since the returned tables, lists and strings no
        // longer depend on it.
        using (var doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
    }

    static object ToObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var table = new Hashtable();
                // Duplicate keys keep the last value, because the indexer overwrites.
                foreach (var p in e.EnumerateObject()) table[p.Name] = ToObject(p.Value);
                return table;
            case JsonValueKind.Array:
                var list = new ArrayList();
                foreach (var item in e.EnumerateArray()) list.Add(ToObject(item));
                return list;
            case JsonValueKind.String: return e.GetString();
            // Every number comes back as a double, so 3 decodes as 3.0.
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            // Only null is left to reach here from a parsed document.
            default: return null;
        }
    }
}
