/*
 * Registers the rocket basket token prefab with the pool when the mechanic loads.
 */
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Pool;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class RocketBasketMechanicNode : MechanicNode<RocketBasketMechanicNode>
    {
        [PoolIt] public AbstractToken Token;
    }
}
