// Stand-in for UnityEngine.PlayerPrefs: int, float and string values kept in
// persistentDataPath/PlayerPrefs.json, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Data => data ??= Load();

        static Dictionary<string, object> Load()
        {
            var d = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return d;
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                foreach (var kind in doc.RootElement.EnumerateObject())
                    foreach (var p in kind.Value.EnumerateObject())
                        d[p.Name] = kind.Name switch
                        {
                            "int" => p.Value.GetInt32(),
                            "float" => p.Value.GetSingle(),
                            _ => (object)p.Value.GetString(),
                        };
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + ": " + e.Message);
            }
            return d;
        }

        public static void Save()
        {
            using var stream = File.Create(FilePath);
            using var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            w.WriteStartObject();
            foreach (var kind in new[] { "int", "float", "string" })
            {
                w.WriteStartObject(kind);
                foreach (var kv in Data)
                {
                    if (kv.Value is int i && kind == "int") w.WriteNumber(kv.Key, i);
                    else if (kv.Value is float f && kind == "float") w.WriteNumber(kv.Key, f);
                    else if (kv.Value is string s && kind == "string") w.WriteString(kv.Key, s);
                }
                w.WriteEndObject();
            }
            w.WriteEndObject();
        }

        /// <summary>
        /// Every change (Set, DeleteKey, DeleteAll) rewrites the whole file at once in this stub,
        /// unlike Unity, which keeps changes in memory and writes them on Save or when the
        /// application quits.
        /// </summary>
        static void Set(string key, object value) { Data[key] = value; Save(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }

        /// <summary>Forgets the values in memory; the next read loads the file again.</summary>
        internal static void Reset() => data = null;
    }
}
