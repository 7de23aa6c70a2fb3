/*
 * Registers the mystery sack token prefab with the pool when the mechanic loads.
 */
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Pool;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class MysterySackMechanicNode : MechanicNode<MysterySackMechanicNode>
    {
        [PoolIt] public AbstractToken Token;
    }
}
