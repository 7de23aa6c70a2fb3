/*
 * Pools the cover and treasure sprite arrays, with a Preload of 100 for covers, and refers to a
 * small idol object that is not pooled.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class TreasureMechanicNode : MechanicNode<TreasureMechanicNode>
    {
        [PoolIt(Preload = 100)]
        public Transform[] Covers;

        [PoolIt]
        public Transform[] Treasures;

        public GameObject SmallIdol;
    }
}
