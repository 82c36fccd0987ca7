// Stand-in for the MiniJSON plug-in source (MiniJSON.Json): JSON text to and from Dictionary/List/primitive objects, parsed with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Objects become Dictionary<string, object>, arrays List<object>, integers long, other numbers double;
        // invalid text gives null.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using var document = JsonDocument.Parse(json);
                return ToObject(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) table[p.Name] = ToObject(p.Value);
                    return table;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in e.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            var builder = new StringBuilder();
            Write(builder, obj);
            return builder.ToString();
        }

        static void Write(StringBuilder b, object value)
        {
            switch (value)
            {
                case null: b.Append("null"); break;
                case string s: WriteString(b, s); break;
                case bool v: b.Append(v ? "true" : "false"); break;
                case char c: WriteString(b, c.ToString()); break;
                // Enums are written as their number in this stub; MiniJSON has no enum case, so
                // its Serialize writes an enum's name as a string.
                case Enum e: b.Append(Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); break;
                case float f: b.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: b.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case decimal m: b.Append(((double)m).ToString("R", CultureInfo.InvariantCulture)); break;
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    b.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture)); break;
                case IDictionary dict:
                    b.Append('{');
                    bool firstKey = true;
                    foreach (DictionaryEntry entry in dict)
                    {
                        if (!firstKey) b.Append(',');
                        WriteString(b, entry.Key.ToString());
                        b.Append(':');
                        Write(b, entry.Value);
                        firstKey = false;
                    }
                    b.Append('}');
                    break;
                case IList list:
                    b.Append('[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) b.Append(',');
                        Write(b, list[i]);
                    }
                    b.Append(']');
                    break;
                default: WriteString(b, value.ToString()); break;
            }
        }

        // Escapes like MiniJSON: quotes, backslash and control characters; anything outside printable ASCII as \uXXXX.
        static void WriteString(StringBuilder b, string s)
        {
            b.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': b.Append("\\\""); break;
                    case '\\': b.Append("\\\\"); break;
                    case '\b': b.Append("\\b"); break;
                    case '\f': b.Append("\\f"); break;
                    case '\n': b.Append("\\n"); break;
                    case '\r': b.Append("\\r"); break;
                    case '\t': b.Append("\\t"); break;
                    default:
                        if (c >= 32 && c <= 126) b.Append(c);
                        else b.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        break;
                }
            }
            b.Append('"');
        }
    }
}
