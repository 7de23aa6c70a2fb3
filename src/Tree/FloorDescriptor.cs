using System;
using UnityEngine;

namespace Tree
{
    /// <summary>
    /// What a floor of the tree is made of: the achievement its completion unlocks, and its bad
    /// and good prefabs.
    /// </summary>
    public class FloorDescriptor
    {
        public string achievmentId;
        public Func<Transform> Bad;
        public Func<Transform> Good;
    }
}
