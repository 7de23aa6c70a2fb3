// Stand-in for I2 Localization's LocalizationManager (I2.Loc). The plug-in is not rebuilt here: terms come
// from the small file Resources/I2Languages.json, {"languages": [...], "terms": {"Term": [text per language]}},
// loaded through Resources.Load on first use and dropped on Engine.Resetting. An unknown term gives null.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static List<string> s_Languages;
        private static Dictionary<string, string[]> s_Terms;
        private static string s_CurrentLanguage;

        static LocalizationManager()
        {
            Engine.Resetting += () =>
            {
                s_Languages = null;
                s_Terms = null;
                s_CurrentLanguage = null;
            };
        }

        // The first language of the file until one is chosen; setting a language the file lacks keeps the current one.
        public static string CurrentLanguage
        {
            get
            {
                Load();
                return s_CurrentLanguage;
            }
            set
            {
                Load();
                if (value != null && s_Languages.Contains(value))
                    s_CurrentLanguage = value;
            }
        }

        public static List<string> GetAllLanguages()
        {
            Load();
            return new List<string>(s_Languages);
        }

        public static string GetTranslation(string Term)
        {
            Load();
            string[] texts;
            if (Term == null || !s_Terms.TryGetValue(Term, out texts))
                return null;
            int index = s_Languages.IndexOf(s_CurrentLanguage);
            return index >= 0 && index < texts.Length ? texts[index] : null;
        }

        private static void Load()
        {
            if (s_Terms != null)
                return;

            s_Languages = new List<string>();
            s_Terms = new Dictionary<string, string[]>();
            TextAsset asset = Resources.Load<TextAsset>("I2Languages");
            if (asset != null)
            {
                using (JsonDocument doc = JsonDocument.Parse(asset.text))
                {
                    foreach (JsonElement language in doc.RootElement.GetProperty("languages").EnumerateArray())
                        s_Languages.Add(language.GetString());
                    foreach (JsonProperty term in doc.RootElement.GetProperty("terms").EnumerateObject())
                    {
                        List<string> texts = new List<string>();
                        foreach (JsonElement text in term.Value.EnumerateArray())
                            texts.Add(text.GetString());
                        s_Terms[term.Name] = texts.ToArray();
                    }
                }
            }
            s_CurrentLanguage = s_Languages.Count > 0 ? s_Languages[0] : string.Empty;
        }
    }
}
