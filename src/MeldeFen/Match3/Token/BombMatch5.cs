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
            var victims = new OrderedSet<RectPoint> { Point };
            for (var dx = -Radius; dx <= Radius; dx++)
            {
                for (var dy = -Radius; dy <= Radius; dy++)
                {
                    var point = Point + new RectPoint(dx, dy);
                    if (Core.IsOnGrid(point))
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
