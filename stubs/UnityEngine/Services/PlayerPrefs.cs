// Stand-in for UnityEngine.PlayerPrefs (engine key-value store).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps its values in PlayerPrefs.json under Application.persistentDataPath: read when first
    /// needed (and again when that folder changes), written on every Set.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        public static bool HasKey(string key)
        {
            return Values().ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Json.NET reads whole numbers back into object as long, so SetInt stores long and
            // values match before and after a reload.
            return Values().TryGetValue(key, out object value) && value is long number ? (int)number : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values().TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, (long)value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values()
        {
            string path = FilePath;
            if (values == null || loadedFrom != path)
            {
                values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
                    : new Dictionary<string, object>();
                loadedFrom = path;
            }
            return values;
        }

        private static void Set(string key, object value)
        {
            Values()[key] = value;
            // Unlike Unity, which writes preferences to disk on Save or at quit, this stub
            // rewrites the whole file on each set.
            File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(values));
        }
    }
}
