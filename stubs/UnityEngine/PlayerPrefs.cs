// Stand-in for Unity's PlayerPrefs: a key/value store kept in a file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        // key -> [type ("s", "i", "f"), value]
        private static Dictionary<string, string[]> s_Values;
        private static string s_LoadedFrom;

        private static Dictionary<string, string[]> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                if (s_Values == null || s_LoadedFrom != path)
                {
                    s_LoadedFrom = path;
                    s_Values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path))
                        : new Dictionary<string, string[]>();
                }
                return s_Values;
            }
        }

        public static void SetString(string key, string value) { Set(key, "s", value); }
        public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture)); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            string[] v;
            return Values.TryGetValue(key, out v) && v[0] == "s" ? v[1] : defaultValue;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string[] v;
            return Values.TryGetValue(key, out v) && v[0] == "i" ? int.Parse(v[1], CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            string[] v;
            return Values.TryGetValue(key, out v) && v[0] == "f" ? float.Parse(v[1], CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, FileName), JsonSerializer.Serialize(Values));
        }

        private static void Set(string key, string type, string value)
        {
            Values[key] = new[] { type, value };
            Save();
        }

        // Engine.Reset: read again from the new persistentDataPath.
        internal static void Forget()
        {
            s_Values = null;
        }
    }
}
