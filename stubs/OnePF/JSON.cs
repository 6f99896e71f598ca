// Stands in for OnePF's JSON class: a parsed JSON object (read with System.Text.Json) whose values are read by
// key: numbers (whole, as the game's data holds them), bools, strings, objects and arrays of numbers or objects.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace OnePF
{
    public class JSON
    {
        /// <summary>The object's members: JSON (object), List&lt;object&gt; (array), string, double, bool or null.</summary>
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public JSON(string text)
        {
            using (JsonDocument doc = JsonDocument.Parse(text)) Fill(doc.RootElement);
        }

        JSON(JsonElement element)
        {
            Fill(element);
        }

        void Fill(JsonElement element)
        {
            foreach (JsonProperty p in element.EnumerateObject()) fields[p.Name] = Read(p.Value);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return new JSON(e);
                case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        object Get(string key)
        {
            object value;
            return fields.TryGetValue(key, out value) ? value : null;
        }

        // A missing key reads as 0, false, null or an empty array.
        public int ToInt(string key) { return Get(key) is double d ? (int)d : 0; }

        public float ToFloat(string key) { return Get(key) is double d ? (float)d : 0f; }

        public bool ToBoolean(string key) { return Get(key) is bool b && b; }

        public string ToString(string key) { return Get(key) as string; }

        public JSON ToJSON(string key) { return (JSON)Get(key); }

        /// <summary>The array under key, its items read as T (int or JSON).</summary>
        public T[] ToArray<T>(string key)
        {
            List<object> list = Get(key) as List<object> ?? new List<object>();
            return list.Select(v => (T)(v is double d ? (int)d : v)).ToArray();
        }
    }
}
