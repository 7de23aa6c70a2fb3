/*
 * The bomb a match of six leaves. It blows its whole row and its whole column, and its own pop
 * counts toward the BombsMatch6 goal.
 */
using Assets.MeldeFen.Match3;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Token
{
    public class BombMatch6 : AbstractBomb
    {
        /// <summary>
        /// Its own cell first, then its row, then its column.
        /// </summary>
        public override OrderedSet<RectPoint> SelectVictims()
        {
            var victims = new OrderedSet<RectPoint> { Point };
            for (var x = 0; x < Core.width; x++)
            {
                victims.Add(new RectPoint(x, Point.Y));
            }
            for (var y = 0; y < Core.height; y++)
            {
                victims.Add(new RectPoint(Point.X, y));
            }
            return victims;
        }

        protected override void OnPop()
        {
            base.OnPop();
            Core.PuzzleValues.IncTarget(PuzzleTargetType.BombsMatch6);
        }
    }
}
