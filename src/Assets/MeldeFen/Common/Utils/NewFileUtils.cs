using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MeldeFen.Common.Utils;
using UnityEngine;

namespace Assets.MeldeFen.Common.Utils
{
    /// <summary>
    /// Where the save lives. On Android, Unity's persistentDataPath can move between the app's
    /// internal and external files folders from one run to the next, so files are written to the
    /// internal folder when there is one, and a file is looked for in every folder it may be in.
    /// Off Android both Android folders are empty and Unity's folder is the only one.
    /// </summary>
    public static class NewFileUtils
    {
        private static string _internalDataPath;
        private static string _externalDataPath;

        public static string persistentDataPath
        {
            get
            {
                var internalPath = InternalDataPath;
                return string.IsNullOrEmpty(internalPath) ? Application.persistentDataPath : internalPath;
            }
        }

        // The Java side is asked once per run.
        private static string InternalDataPath
        {
            get { return _internalDataPath ?? (_internalDataPath = AndroidPersistentDataPathUtils.GetInternalDataPath()); }
        }

        private static string ExternalDataPath
        {
            get { return _externalDataPath ?? (_externalDataPath = AndroidPersistentDataPathUtils.GetExternalDataPath()); }
        }

        /// <summary>
        /// Reads every stored copy of the file and returns the one the score ranks highest. A
        /// folder without the file counts as a null copy, so a copy must outscore score(null) to
        /// be chosen; on a tie the first folder wins. Read errors (IOException) are passed on.
        /// </summary>
        public static T GetBestPersistentFile<T>(string fileName, Func<T, long> score)
        {
            var best = default(T);
            var bestScore = score(best);
            foreach (var folder in GetPersistentFolders())
            {
                var path = folder + "/" + fileName;
                if (!File.Exists(path))
                {
                    continue;
                }

                var copy = FileUtils_Evdero.Deserialize<T>(File.ReadAllText(path));
                var copyScore = score(copy);
                if (copyScore > bestScore)
                {
                    best = copy;
                    bestScore = copyScore;
                }
            }

            return best;
        }

        private static IEnumerable<string> GetPersistentFolders()
        {
            return new[] {persistentDataPath, Application.persistentDataPath, ExternalDataPath}
                .Where(folder => !string.IsNullOrEmpty(folder))
                .Distinct();
        }
    }
}
