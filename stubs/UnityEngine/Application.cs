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
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = -1;

        internal static bool QuitRequested;
        internal static string LastOpenedUrl;

        public static void Quit()
        {
            // Only raises the flag; unlike Unity, the program goes on running after Quit.
            QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened, unlike Unity, which hands the URL to the system.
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

    // The player's language is English, the one language the terms file holds.
    public enum SystemLanguage
    {
        English
    }
}
