// Stand-in for Unity's Resources and TextAsset: a prefab the host registered (Engine.RegisterPrefab), else a
// TextAsset read from Application.dataPath/Resources/<path> (+ .json, .txt, .bytes or no extension).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Prefabs = new Dictionary<string, Object>();
        private static readonly string[] s_Extensions = { ".json", ".txt", ".bytes", "" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        private static Object Load(string path, Type type)
        {
            Object registered;
            if (Prefabs.TryGetValue(path, out registered) && registered)
            {
                if (type.IsInstanceOfType(registered)) return registered;
                GameObject go = registered as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return null;
            }
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in s_Extensions)
            {
                // The file is read from disk on every call and each call returns a new TextAsset;
                // Unity's Resources.Load finds assets imported into the build instead of reading
                // loose files.
                string file = Application.dataPath + "/Resources/" + path + ext;
                if (File.Exists(file))
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                // Skip a UTF-8 byte order mark, as Unity does.
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }
    }
}
