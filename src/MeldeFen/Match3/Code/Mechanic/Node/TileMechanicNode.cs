/*
 * Registers the tile transform prefab with the pool when the mechanic loads.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class TileMechanicNode : MechanicNode<TileMechanicNode>
    {
        [PoolIt]
        public Transform Tile;
    }
}
