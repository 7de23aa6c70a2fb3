using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// Counts of the game's levels, written by InputController.UpdateIndex and shipped as the
    /// "index" resource.
    /// </summary>
    [Serializable]
    public class JsonIndex
    {
        public int totalPuzzles;
        public int totalM3Puzzles;
        /// <summary>
        /// Number of things to fix on each tree floor, by floor key.
        /// </summary>
        public Dictionary<string, int> floorSizes = new Dictionary<string, int>();
        /// <summary>
        /// HopOver pack parts by "pack-part" key.
        /// </summary>
        public Dictionary<string, JsonPackPartInfo> packPartInfos = new Dictionary<string, JsonPackPartInfo>();
        /// <summary>
        /// Solutions of each HopOver level, by level number.
        /// </summary>
        public Dictionary<string, int> solutionsOnLevels = new Dictionary<string, int>();

        /// <summary>
        /// All HopOver stars: one a level, a second for levels with two solutions and a third for
        /// levels with three. A save completes one entry per star.
        /// </summary>
        public int GetStarsNumber()
        {
            return packPartInfos.Values.Sum(info => info.star1Levels + info.star2Levels + info.star3Levels);
        }
    }
}
