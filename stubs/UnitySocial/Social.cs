// Stand-in for Unity's Social API (UnityEngine.Social). Game services are not rebuilt here: the player is
// not authenticated, so a progress report is recorded in Reported and answered false; the achievements UI
// shows nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        // Stand-in only: every ReportProgress call as (achievement id, progress), oldest first.
        public static readonly List<KeyValuePair<string, double>> Reported = new List<KeyValuePair<string, double>>();

        static Social()
        {
            Engine.Resetting += () => Reported.Clear();
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Reported.Add(new KeyValuePair<string, double>(achievementID, progress));
            if (callback != null) callback(false);
        }

        public static void ShowAchievementsUI()
        {
        }
    }
}
