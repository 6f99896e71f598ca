// Stands in for Firebase.RemoteConfig (the legacy static API): with no server to fetch from, it answers the
// defaults that were set.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        private static Dictionary<string, object> defaults = new Dictionary<string, object>();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults = new Dictionary<string, object>(values);
        }

        public static ConfigValue GetValue(string key)
        {
            object value;
            defaults.TryGetValue(key, out value);
            return new ConfigValue(value);
        }
    }

    public struct ConfigValue
    {
        private readonly object value;

        internal ConfigValue(object value)
        {
            this.value = value;
        }

        public double DoubleValue
        {
            get { return value == null ? 0.0 : Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }
    }
}
