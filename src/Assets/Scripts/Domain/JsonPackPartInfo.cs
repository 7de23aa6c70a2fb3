using System;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// One part of a HopOver pack: its levels, and how many of them have a second and a third
    /// solution (star).
    /// </summary>
    [Serializable]
    public class JsonPackPartInfo
    {
        public int star1Levels;
        public int star2Levels;
        public int star3Levels;
        public int packNumber;
        public int packPart;
    }
}
