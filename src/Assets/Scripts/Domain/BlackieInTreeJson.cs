using System;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// A cat in the tree: the floor it lives on and its looks (indexes into the cat's pupils and
    /// the tree's apparels).
    /// </summary>
    [Serializable]
    public class BlackieInTreeJson
    {
        public string RoomKey;
        public int PupilsIndex;
        public int ApparelIndex;
    }
}
