using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.MeldeFen.Common.Utils
{
    /// <summary>
    /// The game's JSON files (Newtonsoft.Json): text to objects and back, files relative to the
    /// persistent data folder, and level data written into Resources by the editor tools.
    /// </summary>
    public static class FileUtils_Evdero
    {
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            // Collections a class fills in its initialiser (the tree's own cat, for one) are
            // replaced by the stored ones instead of being added to.
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.Indented
        };

        public static string GetPersistentDataPath()
        {
            return NewFileUtils.persistentDataPath;
        }

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, SerializerSettings);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, SerializerSettings);
        }

        /// <summary>
        /// Reads a file under the persistent data folder; the default (null) when there is none.
        /// </summary>
        public static T LoadAndDeserialize<T>(string relativePath)
        {
            var path = GetPersistentDataPath() + "/" + relativePath;
            return File.Exists(path) ? Deserialize<T>(File.ReadAllText(path)) : default(T);
        }

        /// <summary>
        /// The default (null) for a missing asset, as Resources.Load gives for an unknown path.
        /// </summary>
        public static T LoadAndDeserializeFromAsset<T>(TextAsset asset)
        {
            return asset == null ? default(T) : Deserialize<T>(asset.text);
        }

        public static void SafeWriteToFile(object obj, string relativePath)
        {
            SafeWrite(GetPersistentDataPath() + "/" + relativePath, Serialize(obj));
        }

        public static void SaveToResources(object obj, string relativePath)
        {
            SafeWrite(Application.dataPath + "/Resources/" + relativePath, Serialize(obj));
        }

        /// <summary>
        /// Writes beside the file first and then swaps the new file in, so an interrupted write
        /// leaves the old file whole. Missing folders are created.
        /// </summary>
        public static void SafeWrite(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var tempPath = path + ".tmp";
            File.WriteAllText(tempPath, text);
            if (File.Exists(path))
            {
                File.Replace(tempPath, path, null);
            }
            else
            {
                File.Move(tempPath, path);
            }
        }
    }
}
