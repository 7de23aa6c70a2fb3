/*
 * The bomb a match of five leaves. It blows the 3x3 square around it, and its own pop counts
 * toward the BombsMatch5 goal.
 */
using Assets.MeldeFen.Match3;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Token
{
    public class BombMatch5 : AbstractBomb
    {
        private const int Radius = 1;

        /// <summary>
        /// Its own cell first, then the cells of the board at most one step away, diagonals
        /// included.
        /// </summary>
        public override OrderedSet<RectPoint> SelectVictims()
        {
            return SquareAround(this, Radius);
        }

        /// <summary>
        /// The bomb's own cell first, then the cells of the board at most radius steps away.
        /// </summary>
        internal static OrderedSet<RectPoint> SquareAround(AbstractBomb bomb, int radius)
        {
            var victims = new OrderedSet<RectPoint> { bomb.Point };
            for (var dx = -radius; dx <= radius; dx++)
            {
                for (var dy = -radius; dy <= radius; dy++)
                {
                    var point = bomb.Point + new RectPoint(dx, dy);
                    if (bomb.Core.IsOnGrid(point))
                    {
                        victims.Add(point);
                    }
                }
            }
            return victims;
        }

        protected override void OnPop()
        {
            base.OnPop();
            Core.PuzzleValues.IncTarget(PuzzleTargetType.BombsMatch5);
        }
    }
}
