// Stand-in for UnityEngine.PlayerPrefs: key/values kept in a file in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object gate = new object();
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static Dictionary<string, string> Values()
        {
            string dir = Application.persistentDataPath;
            if (values == null || loadedFrom != dir)
            {
                loadedFrom = dir;
                values = new Dictionary<string, string>();
                string file = Path.Combine(dir, FileName);
                if (File.Exists(file))
                {
                    try
                    {
                        values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>();
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
                    }
                }
            }
            return values;
        }

        internal static void Reload()
        {
            lock (gate)
                values = null;
        }

        private static void Put(string key, string value)
        {
            lock (gate)
            {
                Values()[key] = value;
                // Every change is written to the file at once, whereas Unity keeps changes in
                // memory until Save is called or the application quits.
                Save();
            }
        }

        private static string Get(string key)
        {
            lock (gate)
            {
                string v;
                return Values().TryGetValue(key, out v) ? v : null;
            }
        }

        public static void SetString(string key, string value)
        {
            Put(key, "s:" + value);
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string v = Get(key);
            if (v != null && v.StartsWith("s:"))
                return v.Substring(2);
            return defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Get(key) != null;
        }

        public static void Save()
        {
            lock (gate)
            {
                Dictionary<string, string> v = Values();
                string file = Path.Combine(loadedFrom, FileName);
                string temp = file + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(v));
                File.Move(temp, file, true);
            }
        }
    }
}
