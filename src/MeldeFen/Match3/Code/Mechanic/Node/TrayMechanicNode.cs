/*
 * Pools the tray token and the tray bug transform; both use PoolIt with its default Preload.
 */
using MeldeFen.Match3.Code.Token;
using UnityEngine;
using MeldeFen.Match3.Code.Pool;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class TrayMechanicNode : MechanicNode<TrayMechanicNode>
    {
        [PoolIt] public AbstractToken Token;

        [PoolIt]
        public Transform TrayBug;
    }
}
