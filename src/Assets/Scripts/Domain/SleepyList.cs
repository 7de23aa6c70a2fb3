using System;
using System.Collections.Generic;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// Cells ({x, y}) of the cats left asleep on one HopOver level.
    /// </summary>
    [Serializable]
    public class SleepyList
    {
        public List<int[]> list = new List<int[]>();
    }
}
