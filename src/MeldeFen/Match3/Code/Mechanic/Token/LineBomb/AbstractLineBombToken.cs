/*
 * A line-mode bomb. A line of its colour may pass through it; LineControl marks the cells it
 * reaches while the line is drawn, and M3Core blows them when the line pops. A bomb that reaches
 * another bomb of its own kind turns that one into InvertedTokenName first, so the blast spreads
 * another way. What a bomb reaches is the board cells IsInReach accepts, its own cell first.
 */
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public abstract class AbstractLineBombToken : AbstractLineBonus
    {
        /// <summary>
        /// The maker name of the bomb this one turns into, or null when it does not turn.
        /// </summary>
        public virtual string InvertedTokenName
        {
            get { return null; }
        }

        /// <summary>
        /// Whether bomb turns when this bomb's blast reaches it: only a bomb of the same kind that
        /// has an inverted form does.
        /// </summary>
        public bool CanRotate(AbstractLineBombToken bomb)
        {
            return !string.IsNullOrEmpty(bomb.InvertedTokenName) && bomb.GetType() == GetType();
        }

        public override OrderedSet<RectPoint> SelectVictims()
        {
            var victims = new OrderedSet<RectPoint> { Point };
            for (var x = 0; x < Core.width; x++)
            {
                for (var y = 0; y < Core.height; y++)
                {
                    if (IsInReach(x - Point.X, y - Point.Y))
                    {
                        victims.Add(new RectPoint(x, y));
                    }
                }
            }
            return victims;
        }

        /// <summary>
        /// Whether the cell dx columns and dy rows away from the bomb is blown.
        /// </summary>
        protected abstract bool IsInReach(int dx, int dy);

        /// <summary>
        /// How many lines beside the middle one a line bomb also blows on each side: none at level
        /// 1, one at level 2.
        /// </summary>
        protected int Spread
        {
            get { return Level - 1; }
        }
    }
}
