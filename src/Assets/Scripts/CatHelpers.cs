/*
 * Caches random cosmetic choices per level name, so a level gets the same firework number, checker
 * variant and eye and pupil variants each time they are asked for. Each getter adds a
 * CachedLevelSettings for an unseen name, then picks and stores a value for an unseen grid point.
 * Later calls return the stored value. The cache is a static dictionary and lasts for the whole
 * process unless it is cleared.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public static class CachedSettings
    {
        public static int GetFireworkNumber(string levelName)
        {
            if (!levels.ContainsKey(levelName))
            {
                levels.Add(levelName, new CachedLevelSettings());
            }
            return levels[levelName].fireworkNumber;
        }

        public static int GetCheckerNumber(string levelName, Gamelogic.Grids.RectPoint point)
        {
            if (!levels.ContainsKey(levelName))
            {
                levels.Add(levelName, new CachedLevelSettings());
            }

            var checkers = levels[levelName].checkers;
            if (!checkers.ContainsKey(point))
            {
                // The integer Random.Range excludes its upper bound, so checkers get 1 to 4.
                checkers.Add(point, UnityEngine.Random.Range(1, 5));
            }

            return checkers[point];
        }

        public static int[] GetEyesValues(string levelName, Gamelogic.Grids.RectPoint point)
        {
            if (!levels.ContainsKey(levelName))
            {
                levels.Add(levelName, new CachedLevelSettings());
            }

            var eyes = levels[levelName].eyes;
            if (!eyes.ContainsKey(point))
            {
                // Eyes are 1 or 2. The pupils vary (1–2) only with eyes 1, otherwise they are
                // 1.
                var eyesVariant = UnityEngine.Random.Range(1, 3);
                var pupilsVariant = eyesVariant == 1 ? UnityEngine.Random.Range(1, 3) : 1;

                eyes.Add(point, new int[] { eyesVariant, pupilsVariant });
            }

            // The stored array itself is returned, so a caller that changes it changes the cached
            // choice.
            return eyes[point];
        }

        public static System.Collections.Generic.Dictionary<string, CachedLevelSettings> levels = new System.Collections.Generic.Dictionary<string, CachedLevelSettings>();
    }

    public class CachedLevelSettings
    {
        /// <summary>
        /// Gives 0 to 3, drawn once when the settings object is created, that is, the first time
        /// any getter sees the level.
        /// </summary>
        public readonly int fireworkNumber = UnityEngine.Random.Range(0, 4);
        public readonly System.Collections.Generic.Dictionary<Gamelogic.Grids.RectPoint, int> checkers = new System.Collections.Generic.Dictionary<Gamelogic.Grids.RectPoint, int>();
        public readonly System.Collections.Generic.Dictionary<Gamelogic.Grids.RectPoint, int[]> eyes = new System.Collections.Generic.Dictionary<Gamelogic.Grids.RectPoint, int[]>();
    }
}
