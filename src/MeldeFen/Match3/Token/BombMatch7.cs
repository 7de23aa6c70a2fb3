/*
 * The bomb a match of seven or more leaves, the biggest. It blows the 5x5 square around it, and
 * its own pop counts toward the BombsMatch7 goal.
 */
using Assets.MeldeFen.Match3;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Token
{
    public class BombMatch7 : AbstractBomb
    {
        private const int Radius = 2;

        /// <summary>
        /// Its own cell first, then the cells of the board at most two steps away, diagonals
        /// included.
        /// </summary>
        public override OrderedSet<RectPoint> SelectVictims()
        {
            return BombMatch5.SquareAround(this, Radius);
        }

        protected override void OnPop()
        {
            base.OnPop();
            Core.PuzzleValues.IncTarget(PuzzleTargetType.BombsMatch7);
        }
    }
}
