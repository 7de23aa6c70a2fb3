/*
 * Holds pooled fixator visuals, 40 preloaded chain debris pieces and the chain hit sound.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class FixatorMechanicNode : MechanicNode<FixatorMechanicNode>
    {
        [PoolIt]
        public Transform[] Fixators;
        [PoolIt(Preload = 40)]
        public Transform ChainDebris;

        public AudioClip ChainHit;
    }
}
