// Stand-in for UnityEngine's device services: Application (reachability and the data folder are settings the
// host sets), PlayerPrefs (a JSON file in persistentDataPath), SystemInfo, Debug (lines on Console.Out),
// Input (keys the host presses), JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has ReachableViaCarrierDataNetwork; this stub has only these two values.
    /// </summary>
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        static string dataPath;

        /// <summary>Host API: raised by the internetReachability setter when the value changes.</summary>
        public static event Action reachabilityChanged;

        public static NetworkReachability internetReachability
        {
            get { return reachability; }
            // Unity's internetReachability is read-only; here the host can set it, and the setter
            // raises reachabilityChanged only when the value actually changes.
            set
            {
                if (reachability == value) return;
                reachability = value;
                reachabilityChanged?.Invoke();
            }
        }

        /// <summary>Default &lt;current dir&gt;/data; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null) persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
                return dataPath;
            }
            set
            {
                dataPath = Path.GetFullPath(value);
                Directory.CreateDirectory(dataPath);
            }
        }

        /// <summary>
        /// This is fixed to true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
    }

    /// <summary>Kept in &lt;persistentDataPath&gt;/playerprefs.json, written on every change, reloaded when the path changes.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static string loadedFrom;
        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Store Current
        {
            get
            {
                string file = FilePath;
                if (file != loadedFrom)
                {
                    loadedFrom = file;
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { lock (gate) return Current.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { lock (gate) return Current.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (gate) return Current.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { Change(s => { Remove(s, key); s.ints[key] = value; }); }
        public static void SetFloat(string key, float value) { Change(s => { Remove(s, key); s.floats[key] = value; }); }
        public static void SetString(string key, string value) { Change(s => { Remove(s, key); s.strings[key] = value ?? ""; }); }

        public static void DeleteKey(string key) { Change(s => Remove(s, key)); }

        static void Remove(Store s, string key)
        {
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
        }

        /// <summary>
        /// Each change is written to the file at once, whereas Unity writes PlayerPrefs on Save or
        /// when the application quits.
        /// </summary>
        static void Change(Action<Store> change)
        {
            lock (gate)
            {
                change(Current);
                File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store));
            }
        }
    }

    public static class SystemInfo
    {
        static readonly object gate = new object();

        /// <summary>A random id kept in &lt;persistentDataPath&gt;/device_id, so it is stable for that folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device_id");
                lock (gate)
                {
                    if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                    return File.ReadAllText(file).Trim();
                }
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.Out.WriteLine("[warning] " + Text(message)); }
        public static void LogError(object message) { Console.Out.WriteLine("[error] " + Text(message)); }
        public static void LogException(Exception exception) { Console.Out.WriteLine("[exception] " + exception); }
        static string Text(object message) { return message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Only Escape exists here; Unity's KeyCode has a value for every key, with Escape also being
    /// 27.
    /// </summary>
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Host API: the key counts as pressed during the next frame only.</summary>
        public static void PressKey(KeyCode key) { lock (pressed) pressed.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        internal static void NextFrame()
        {
            lock (pressed)
            {
                down.Clear();
                down.UnionWith(pressed);
                pressed.Clear();
            }
        }
    }

    /// <summary>ToJson writes the public fields (numbers, bools, strings), as Unity does; ints stay ints.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Only public instance fields are written, each one by System.Text.Json; Unity also writes
        /// private fields marked SerializeField.
        /// </summary>
        public static string ToJson(object obj)
        {
            return "{" + string.Join(",", obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                .Select(f => JsonSerializer.Serialize(f.Name) + ":" + JsonSerializer.Serialize(f.GetValue(obj)))) + "}";
        }
    }
}
