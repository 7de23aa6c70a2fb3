/*
 * Pools the smart rocket pack token and the single coloured rocket prefab; both are registered
 * through PoolIt when the mechanic loads.
 */
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Mechanic.Token.ColoredRockets;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class SmartRocketPackMechanicNode : MechanicNode<SmartRocketPackMechanicNode>
    {
        [PoolIt] public AbstractToken Token;

        [PoolIt] public OneColoredRocket OneRocket;
    }
}
