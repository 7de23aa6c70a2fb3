// Stand-in for Unity's Application: paths and flags the host sets through Engine.Reset; Quit and OpenURL
// are recorded (Engine.QuitRequested, Engine.LastOpenedUrl); Debug messages raise logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string dataPath { get; internal set; } = "";
        public static string persistentDataPath { get; internal set; } = System.IO.Path.GetTempPath();
        public static bool isEditor { get; internal set; }
        public static RuntimePlatform platform { get { return isEditor ? RuntimePlatform.LinuxEditor : RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;

        internal static bool QuitRequested;
        internal static string LastOpenedUrl;

        public static void Quit()
        {
            QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            LastOpenedUrl = url;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            Console.Error.WriteLine("[" + type + "] " + condition);
            if (type == LogType.Exception) Console.Error.WriteLine(stackTrace);
            LogCallback handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }

        internal static void Reset(string data, string persistent, bool editor)
        {
            dataPath = data;
            persistentDataPath = persistent;
            isEditor = editor;
            targetFrameRate = -1;
            QuitRequested = false;
            LastOpenedUrl = null;
            logMessageReceived = null;
        }
    }

    public enum RuntimePlatform
    {
        Android = 11,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }
}
