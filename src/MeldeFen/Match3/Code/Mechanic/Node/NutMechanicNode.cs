/*
 * Pools the nut token, the single nut and nut sprite arrays, and the wood debris, and holds two
 * crack clips, one of which is named for a full crack.
 */
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class NutMechanicNode : MechanicNode<NutMechanicNode>
    {
        [PoolIt(Preload = 30)]
        public Transform WoodDebris;

        [PoolIt] public AbstractToken Token;

        [PoolIt(Preload = 15)]
        public Transform[] Nuts;

        [PoolIt]
        public Transform Nut;

        public AudioClip NutCrackFullSound;

        public AudioClip NutCrackSound;
    }
}
