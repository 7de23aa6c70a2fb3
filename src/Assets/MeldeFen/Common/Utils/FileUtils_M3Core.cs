using UnityEngine;

namespace Assets.MeldeFen.Common.Utils
{
    /// <summary>
    /// The match-3 code's name for the game's JSON file helpers: FileUtils_Evdero does the work.
    /// </summary>
    public static class FileUtils_M3Core
    {
        public static string Serialize(object obj)
        {
            return FileUtils_Evdero.Serialize(obj);
        }

        public static T Deserialize<T>(string json)
        {
            return FileUtils_Evdero.Deserialize<T>(json);
        }

        public static T LoadAndDeserializeFromAsset<T>(TextAsset asset)
        {
            return FileUtils_Evdero.LoadAndDeserializeFromAsset<T>(asset);
        }

        public static void SafeWriteToFile(object obj, string relativePath)
        {
            FileUtils_Evdero.SafeWriteToFile(obj, relativePath);
        }

        /// <summary>
        /// T is the type the text was made from; the text is written as it is.
        /// </summary>
        public static void SafeWrite<T>(string path, string text)
        {
            FileUtils_Evdero.SafeWrite(path, text);
        }
    }
}
