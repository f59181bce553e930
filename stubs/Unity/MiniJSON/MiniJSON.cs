// Stand-in for MiniJSON, the small JSON reader and writer the scripts call as the global class
// MiniJSON (jsonDecode, jsonEncode, lastDecodeSuccessful: src/JSONWrapper.cs). Built on System.Text.Json.
// Decoding gives Hashtable (objects), ArrayList (arrays), double (numbers), string, bool and null, as
// MiniJSON does. One difference: an integer of 16 or more digits is kept as a long, because callers
// read numbers back through ToString() and a double that large prints in E notation.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class MiniJSON
{
    [ThreadStatic] private static bool lastDecode;

    /// <summary>Parses any JSON value; null (and lastDecodeSuccessful() false) when the text is not JSON.</summary>
    public static object jsonDecode(string json)
    {
        lastDecode = false;
        if (json == null) return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                object value = ToObject(doc.RootElement);
                lastDecode = true;
                return value;
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static bool lastDecodeSuccessful()
    {
        return lastDecode;
    }

    /// <summary>Writes dictionaries, lists, strings, numbers, bools and null as JSON text.</summary>
    public static string jsonEncode(object json)
    {
        using (var stream = new MemoryStream())
        {
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(writer, json);
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private static object ToObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = ToObject(p.Value);
                return table;
            case JsonValueKind.Array:
                var list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
                return list;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                string raw = e.GetRawText();
                if (raw.TrimStart('-').Length >= 16 && raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out long big))
                    return big;
                return e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    private static void Write(Utf8JsonWriter w, object value)
    {
        switch (value)
        {
            case null: w.WriteNullValue(); break;
            case string s: w.WriteStringValue(s); break;
            case char c: w.WriteStringValue(c.ToString()); break;
            case bool b: w.WriteBooleanValue(b); break;
            case Enum en: w.WriteNumberValue(Convert.ToInt64(en, CultureInfo.InvariantCulture)); break;
            case float f:
                if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteNullValue();
                break;
            case double d:
                if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteNullValue();
                break;
            case decimal m: w.WriteNumberValue(m); break;
            case ulong ul: w.WriteNumberValue(ul); break;
            case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                break;
            case IDictionary dict:
                w.WriteStartObject();
                foreach (DictionaryEntry entry in dict)
                {
                    w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
                break;
            case IEnumerable items:
                w.WriteStartArray();
                foreach (object item in items) Write(w, item);
                w.WriteEndArray();
                break;
            default:
                w.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                break;
        }
    }
}
