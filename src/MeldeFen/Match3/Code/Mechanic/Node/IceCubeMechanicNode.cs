/*
 * Registers the ice cube token prefab with the pool when the mechanic loads.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class IceCubeMechanicNode : MechanicNode<IceCubeMechanicNode>
    {
        [PoolIt] public AbstractToken Token;
    }
}
