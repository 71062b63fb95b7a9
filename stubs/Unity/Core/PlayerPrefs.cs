// Stand-in for UnityEngine.PlayerPrefs: preferences kept in memory (cleared by Player.Reset).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public partial class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { lock (s_Values) s_Values[key] = value; }
        public static void SetString(string key, string value) { lock (s_Values) s_Values[key] = value ?? ""; }

        public static bool HasKey(string key) { lock (s_Values) return s_Values.ContainsKey(key); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Values) return s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
        {
            lock (s_Values) return s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void DeleteAll()
        {
            lock (s_Values) s_Values.Clear();
        }

        /// <summary>
        /// This does nothing because values live only in memory, unlike Unity, where Save writes
        /// the preferences to persistent storage.
        /// </summary>
        public static void Save() { }
    }
}
