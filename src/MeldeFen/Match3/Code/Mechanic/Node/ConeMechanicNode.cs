/*
 * Holds a pooled token prefab, 70 preloaded wood debris pieces and the crack sound.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class ConeMechanicNode : MechanicNode<ConeMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;

		[PoolIt(Preload = 70)]
        public Transform WoodDebris;

		public AudioClip CrackSound;
    }
}
