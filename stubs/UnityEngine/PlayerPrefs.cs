// Stand-in for Unity's PlayerPrefs: a key/value store of strings (the only kind the game keeps) in a file
// in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static Dictionary<string, string> s_Values;
        private static string s_LoadedFrom;

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                if (s_Values == null || s_LoadedFrom != path)
                {
                    s_LoadedFrom = path;
                    s_Values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        public static void SetString(string key, string value)
        {
            // Every SetString writes the whole store to disk at once, where Unity keeps changes in
            // memory until PlayerPrefs.Save is called or the application quits.
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, FileName), JsonSerializer.Serialize(Values));
        }

        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : "";
        }

        // Engine.Reset: read again from the new persistentDataPath.
        internal static void Forget()
        {
            s_Values = null;
        }
    }
}
