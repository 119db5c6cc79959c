// Stand-in for Unity's PlayerPrefs: typed values in one JSON file under $UNITY_PREFS_DIR (else ~/.unity-prefs), read and written at each use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string FilePath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("UNITY_PREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-prefs");
                }
                return Path.Combine(dir, "prefs.json");
            }
        }

        static Dictionary<string, string> Load()
        {
            var p = FilePath;
            return File.Exists(p) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(p)) : new Dictionary<string, string>();
        }

        static string Get(string key, char type)
        {
            return Load().TryGetValue(key, out var v) && v.Length > 0 && v[0] == type ? v.Substring(2) : null;
        }

        /// <summary>
        /// Every setter rewrites the whole file at once, whereas Unity keeps changes in memory
        /// until PlayerPrefs.Save or quit; Save, HasKey and DeleteKey do not exist here.
        /// </summary>
        static void Set(string key, char type, string value)
        {
            var d = Load();
            d[key] = type + ":" + value;
            var p = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            File.WriteAllText(p, JsonSerializer.Serialize(d));
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f') is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
    }
}
