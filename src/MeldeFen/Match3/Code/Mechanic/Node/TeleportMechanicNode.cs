/*
 * Pools the entry and exit mark prefabs used by the teleport mechanic.
 */
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class TeleportMechanicNode : MechanicNode<TeleportMechanicNode>
    {
        [PoolIt] public Transform ExitMark;

        [PoolIt] public Transform EntryMark;
    }
}
