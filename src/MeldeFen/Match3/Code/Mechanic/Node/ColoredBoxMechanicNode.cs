/*
 * Holds the pooled 2D Toolkit sprite used for a colored box.
 */
using MeldeFen.Match3.Code.Pool;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class ColoredBoxMechanicNode : MechanicNode<ColoredBoxMechanicNode>
    {
        [PoolIt]
        public tk2dSprite Box;
    }
}
