/*
 * Holds the single pooled token prefab this mechanic node exposes.
 */
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class ColorMatchMechanicNode : MechanicNode<ColorMatchMechanicNode>
    {
        [PoolIt]
        public AbstractToken Token;
    }
}
