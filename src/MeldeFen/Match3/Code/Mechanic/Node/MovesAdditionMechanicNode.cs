/*
 * Pools the moves-addition token prefab when the mechanic loads and holds its crack sound clip.
 */
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class MovesAdditionMechanicNode : MechanicNode<MovesAdditionMechanicNode>
    {
        [PoolIt] public AbstractToken Token;
        public AudioClip CrackSound;
    }
}
