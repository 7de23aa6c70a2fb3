/*
 * The bomb a match of four leaves. It blows its whole row, and its own pop counts toward the
 * BombsMatch4 goal.
 */
using Assets.MeldeFen.Match3;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Token
{
    public class BombMatch4 : AbstractBomb
    {
        /// <summary>
        /// Its own cell first, then every cell of its row.
        /// </summary>
        public override OrderedSet<RectPoint> SelectVictims()
        {
            var victims = new OrderedSet<RectPoint> { Point };
            for (var x = 0; x < Core.width; x++)
            {
                victims.Add(new RectPoint(x, Point.Y));
            }
            return victims;
        }

        protected override void OnPop()
        {
            base.OnPop();
            Core.PuzzleValues.IncTarget(PuzzleTargetType.BombsMatch4);
        }
    }
}
