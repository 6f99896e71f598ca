// Stands in for Firebase.Database (FirebaseDatabase, DatabaseReference, DataSnapshot, ValueChangedEventArgs,
// ServerValue): a working replacement of the server, a JSON tree kept in <persistentDataPath>/database.json
// (read on first use for each path, written on each set). Its tasks wait while offline (see Online); a static
// setting makes its reads fail (for tests).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
    public static class ServerValue
    {
        /// <summary>Replaced by the server's time (UTC milliseconds since 1970) when the write is applied.</summary>
        public static readonly object Timestamp = new object();
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; }

        internal ValueChangedEventArgs(DataSnapshot snapshot)
        {
            Snapshot = snapshot;
        }
    }

    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        /// <summary>Host setting (tests): reads fail, as when the server's rules refuse them.</summary>
        public static bool refuseReads;

        private readonly object sync = new object();
        private readonly List<KeyValuePair<string, EventHandler<ValueChangedEventArgs>>> listeners =
            new List<KeyValuePair<string, EventHandler<ValueChangedEventArgs>>>();
        private string loadedFrom;
        private JsonObject root;

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(this, string.Empty); }
        }

        public DatabaseReference GetReference(string path)
        {
            return RootReference.Child(path);
        }

        /// <summary>The tree of the current persistentDataPath; a new path loads its own file and drops the listeners.</summary>
        private JsonObject Tree()
        {
            string file = Path.Combine(Application.persistentDataPath, "database.json");
            if (loadedFrom != file)
            {
                loadedFrom = file;
                root = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) as JsonObject : null;
                root = root ?? new JsonObject();
                listeners.Clear();
            }
            return root;
        }

        internal DataSnapshot Read(string path)
        {
            lock (sync)
            {
                JsonNode node = Tree();
                foreach (string key in Keys(path))
                    node = (node as JsonObject)?[key];
                return new DataSnapshot(node?.DeepClone());
            }
        }

        internal void Write(string path, JsonNode value)
        {
            lock (sync)
            {
                JsonObject parent = Tree();
                string[] keys = Keys(path);
                for (int i = 0; i < keys.Length - 1; i++)
                {
                    if (!(parent[keys[i]] is JsonObject))
                        parent[keys[i]] = new JsonObject();
                    parent = (JsonObject)parent[keys[i]];
                }
                parent[keys[keys.Length - 1]] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
                File.WriteAllText(loadedFrom, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            }
            // Listeners at, above or below the written path see the new value.
            foreach (var l in Listeners().Where(l => Overlaps(l.Key, path)))
                l.Value(new DatabaseReference(this, l.Key), new ValueChangedEventArgs(Read(l.Key)));
        }

        internal void Listen(string path, EventHandler<ValueChangedEventArgs> handler)
        {
            var entry = new KeyValuePair<string, EventHandler<ValueChangedEventArgs>>(path, handler);
            lock (sync)
            {
                Tree();
                listeners.Add(entry);
            }
            // The first call, with the value then current, comes like a task's continuation: not inside `+=`.
            Online.Run(() => true).ContinueWith(t =>
            {
                if (Listeners().Contains(entry))
                    handler(new DatabaseReference(this, path), new ValueChangedEventArgs(Read(path)));
            });
        }

        internal void Unlisten(string path, EventHandler<ValueChangedEventArgs> handler)
        {
            lock (sync)
            {
                int i = listeners.FindIndex(l => l.Key == path && l.Value == handler);
                if (i >= 0)
                    listeners.RemoveAt(i);
            }
        }

        private KeyValuePair<string, EventHandler<ValueChangedEventArgs>>[] Listeners()
        {
            lock (sync)
                return listeners.ToArray();
        }

        private static bool Overlaps(string a, string b)
        {
            return a == b || a.Length == 0 || b.Length == 0 || a.StartsWith(b + "/") || b.StartsWith(a + "/");
        }

        internal static string[] Keys(string path)
        {
            return path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>A value as the server stores it: strings, whole numbers as long, others as double.</summary>
        internal static JsonNode ToNode(object value)
        {
            // The stub stamps the device's clock at the moment of the local write, where Firebase
            // uses the server's time.
            if (value == ServerValue.Timestamp)
                return JsonValue.Create(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            if (value is string s)
                return JsonValue.Create(s);
            double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return IsWhole(d) ? JsonValue.Create((long)d) : JsonValue.Create(d);
        }

        /// <summary>A stored leaf: a string, a whole number as long, another number as double.</summary>
        internal static object ToValue(JsonNode node)
        {
            if (node == null)
                return null;
            if (node.GetValueKind() == JsonValueKind.String)
                return node.GetValue<string>();
            // A stored object or boolean, for example one written through SetRawJsonValueAsync,
            // fails to parse here and throws. Firebase's Value would give a Dictionary<string,
            // object> or a bool.
            double d = double.Parse(node.ToJsonString(), CultureInfo.InvariantCulture);
            return IsWhole(d) ? (object)(long)d : d;
        }

        private static bool IsWhole(double d)
        {
            return d == Math.Floor(d) && Math.Abs(d) < 9e15;
        }
    }

    public class DatabaseReference
    {
        private readonly FirebaseDatabase db;
        private readonly string path;

        internal DatabaseReference(FirebaseDatabase db, string path)
        {
            this.db = db;
            this.path = path;
        }

        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(db, string.Join("/", FirebaseDatabase.Keys(path + "/" + pathString)));
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { db.Listen(path, value); }
            remove { db.Unlisten(path, value); }
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            return Online.Run(() => FirebaseDatabase.refuseReads ? throw new InvalidOperationException("Permission denied.") : db.Read(path));
        }

        public Task SetValueAsync(object value)
        {
            return Online.Run(() =>
            {
                db.Write(path, FirebaseDatabase.ToNode(value));
                return true;
            });
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            return Online.Run(() =>
            {
                db.Write(path, JsonNode.Parse(jsonValue));
                return true;
            });
        }
    }

    public class DataSnapshot
    {
        private readonly JsonNode node;

        internal DataSnapshot(JsonNode node)
        {
            this.node = node;
        }

        public bool Exists
        {
            get { return node != null; }
        }

        public object Value
        {
            get { return FirebaseDatabase.ToValue(node); }
        }

        public DataSnapshot Child(string path)
        {
            JsonNode child = node;
            foreach (string key in FirebaseDatabase.Keys(path))
                child = (child as JsonObject)?[key];
            return new DataSnapshot(child?.DeepClone());
        }
    }
}
