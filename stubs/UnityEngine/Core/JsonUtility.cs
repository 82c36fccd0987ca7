// Stand-in for UnityEngine.JsonUtility: Unity's rules (see Serializer): public and [SerializeField]
// fields of the class chain, nested [Serializable] classes, arrays and List<T>, enums as numbers; no
// properties or dictionaries. Missing keys leave a field as the constructor set it.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            // Unity's ToJson refuses only engine objects other than MonoBehaviour and
            // ScriptableObject; this stub instead throws for plain values, enums and collections,
            // and lets any UnityEngine.Object through.
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || Serializer.CollectionElement(t) != null)
                throw new ArgumentException("JsonUtility.ToJson does not support engine types or plain values; pass an object.");
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, t, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            if (obj == null && depth < MaxDepth && !type.IsAbstract && Serializer.HasParameterlessConstructor(type))
                obj = Serializer.Create(type);
            if (obj != null && depth < MaxDepth)
                foreach (var f in Serializer.Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type type, int depth)
        {
            if (type == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (type == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (type.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteNumberValue(0);
                else if (type == typeof(float)) w.WriteNumberValue((float)v);
                else w.WriteNumberValue(d);
                return;
            }
            if (type == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
            if (type.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            var element = Serializer.CollectionElement(type);
            if (element != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, item, element, depth + 1);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v, type, depth);
        }

        /// <summary>
        /// Unity's JsonUtility also has FromJsonOverwrite, which fills an existing object; this
        /// stub only reads into new objects.
        /// </summary>
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Unity's FromJson also throws an ArgumentException for types derived from
            // UnityEngine.Object; this check lets them through.
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || Serializer.CollectionElement(type) != null || type.IsAbstract)
                throw new ArgumentException("JSON must represent an object type.");
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                var obj = Serializer.Create(type);
                ReadObject(doc.RootElement, obj);
                return obj;
            }
        }

        static void ReadObject(JsonElement e, object obj)
        {
            var fields = Serializer.Fields(obj.GetType());
            foreach (var p in e.EnumerateObject())
                foreach (var f in fields)
                    if (f.Name == p.Name)
                    {
                        if (TryRead(p.Value, f.FieldType, out var value)) f.SetValue(obj, value);
                        break;
                    }
        }

        static bool TryRead(JsonElement e, Type t, out object value)
        {
            value = null;
            var kind = e.ValueKind;
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (t == typeof(string))
            {
                value = kind switch { JsonValueKind.String => e.GetString(), JsonValueKind.Null => "", JsonValueKind.Object or JsonValueKind.Array => null, _ => e.GetRawText() };
                return value != null;
            }
            if (t == typeof(bool))
            {
                if (kind == JsonValueKind.True || kind == JsonValueKind.False) value = kind == JsonValueKind.True;
                else if (kind == JsonValueKind.Number) value = e.GetDouble() != 0;
                else if (kind == JsonValueKind.String && bool.TryParse(e.GetString(), out var b)) value = b;
                return value != null;
            }
            if (t.IsEnum)
            {
                if (kind == JsonValueKind.Number) value = Enum.ToObject(t, (long)e.GetDouble());
                else if (kind == JsonValueKind.String && Enum.TryParse(t, e.GetString(), true, out var ev)) value = ev;
                return value != null;
            }
            if (t.IsPrimitive)
            {
                double d;
                if (kind == JsonValueKind.Number) d = e.GetDouble();
                else if (kind == JsonValueKind.String && double.TryParse(e.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var parsed)) d = parsed;
                else if (kind == JsonValueKind.True || kind == JsonValueKind.False) d = kind == JsonValueKind.True ? 1 : 0;
                else return false;
                if (t == typeof(long) && kind == JsonValueKind.Number && e.TryGetInt64(out var l)) value = l;
                else if (t == typeof(ulong) && kind == JsonValueKind.Number && e.TryGetUInt64(out var ul)) value = ul;
                else if (t == typeof(float) || t == typeof(double)) value = Convert.ChangeType(d, t);
                else if (t == typeof(char)) value = (char)(long)d;
                else value = Convert.ChangeType(Math.Truncate(d), t);
                return true;
            }
            var element = Serializer.CollectionElement(t);
            if (element != null)
            {
                if (kind != JsonValueKind.Array) { if (kind == JsonValueKind.Null) value = t.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(t); return value != null; }
                var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(element));
                foreach (var item in e.EnumerateArray())
                    list.Add(TryRead(item, element, out var v) ? v : Default(element));
                if (t.IsArray)
                {
                    var array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    value = array;
                }
                else value = list;
                return true;
            }
            if (kind != JsonValueKind.Object || !Serializer.IsSerializableType(t, false)) return false;
            var obj = Serializer.Create(t);
            ReadObject(e, obj);
            value = obj;
            return true;
        }

        static object Default(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || !Serializer.HasParameterlessConstructor(t)) return null;
            return Serializer.Create(t);
        }
    }
}
