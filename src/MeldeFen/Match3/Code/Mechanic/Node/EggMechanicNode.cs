/*
 * Holds the pooled egg token prefab and the pooled egg exit effect.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class EggMechanicNode : MechanicNode<EggMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;
        [PoolIt]
        public Transform EggExit;
    }
}
