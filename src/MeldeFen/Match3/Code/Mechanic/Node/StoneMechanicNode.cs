/*
 * Pools the stone token and the rock debris, which has a Preload of 30, and holds the stone crack
 * clip.
 */
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class StoneMechanicNode : MechanicNode<StoneMechanicNode>
    {
        [PoolIt] public AbstractToken Token;

        [PoolIt(Preload = 30)]
        public Transform RockDebris;

        public AudioClip StoneCrack;
    }
}
