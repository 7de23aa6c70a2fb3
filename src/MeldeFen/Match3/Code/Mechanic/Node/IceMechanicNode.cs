/*
 * Pools the ice overlay sprites and the ice debris, and holds the glass-hit clip for this
 * mechanic.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class IceMechanicNode : MechanicNode<IceMechanicNode>
    {
        [PoolIt]
        public Transform[] Ices;

        [PoolIt(Preload = 30)]
        public Transform DebrisIce;

        public AudioClip GlassHit;
    }
}
