// Stands in for OnePF's JSON class: a parsed JSON object (read with System.Text.Json) whose values are read by
// key. Numbers are read leniently: an int may be written as a float, and a number as a string.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace OnePF
{
    public class JSON
    {
        /// <summary>The object's members: JSON (object), List&lt;object&gt; (array), string, double, bool or null.</summary>
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public JSON() { }

        public JSON(string text)
        {
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(text, options)) Fill(doc.RootElement);
        }

        JSON(JsonElement element)
        {
            Fill(element);
        }

        void Fill(JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Object) return;
            foreach (JsonProperty p in element.EnumerateObject()) fields[p.Name] = Read(p.Value);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return new JSON(e);
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
                    return list;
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

        // A missing key reads as 0, false, null, an empty JSON or an empty array.
        public int ToInt(string key) { return Int(Get(key)); }

        public float ToFloat(string key) { return (float)Number(Get(key)); }

        public bool ToBoolean(string key) { return Bool(Get(key)); }

        public string ToString(string key) { return Text(Get(key)); }

        public JSON ToJSON(string key) { return Get(key) as JSON ?? new JSON(); }

        /// <summary>The array under key, its items read as T (int, float, double, bool, string or JSON).</summary>
        public T[] ToArray<T>(string key)
        {
            List<object> list = Get(key) as List<object>;
            if (list == null) return new T[0];
            T[] result = new T[list.Count];
            for (int i = 0; i < list.Count; i++) result[i] = (T)As(list[i], typeof(T));
            return result;
        }

        static object As(object v, Type t)
        {
            if (t == typeof(int)) return Int(v);
            if (t == typeof(float)) return (float)Number(v);
            if (t == typeof(double)) return Number(v);
            if (t == typeof(bool)) return Bool(v);
            if (t == typeof(string)) return Text(v);
            return v;
        }

        static int Int(object v) { return (int)Math.Round(Number(v), MidpointRounding.AwayFromZero); }

        static double Number(object v)
        {
            if (v is double d) return d;
            if (v is bool b) return b ? 1 : 0;
            double parsed;
            if (v is string s && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed)) return parsed;
            return 0;
        }

        static bool Bool(object v)
        {
            if (v is bool b) return b;
            bool parsed;
            if (v is string s && bool.TryParse(s.Trim(), out parsed)) return parsed;
            return Number(v) != 0;
        }

        static string Text(object v)
        {
            if (v is double d) return d.ToString(CultureInfo.InvariantCulture);
            if (v is bool b) return b ? "true" : "false";
            return v == null ? null : v.ToString();
        }
    }
}
