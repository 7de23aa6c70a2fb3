/*
 * Defines the tile goal. It works on board cells rather than tokens and reads each cell's
 * "TileCell" value both to find points and to total what remains.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets {
    public class TilesTarget : PuzzleTargetInst {

        public override PuzzleTargetType Type {
            get { return PuzzleTargetType.Tiles; }
        }

        public override System.Func<object> IconGO {
            get { return () => AbstractMechanicNode<TileMechanicNode>.Instance.Tile.gameObject; }
        }

        /// <summary>
        /// A cell is a point when its "TileCell" value is above zero.
        /// </summary>
        public override IEnumerable<RectPoint> GetTargetPoints() {
            return Singleton<M3Core>.Instance.Cells.Values.Where(cell => cell["TileCell"] > 0).Select(cell => cell.Point);
        }

        /// <summary>
        /// Sums the values, so a cell holding 2 adds 2 to the count but yields only one point.
        /// </summary>
        public override int CountTargets() {
            return Core.Cells.Values.Sum(cell => cell["TileCell"]);
        }
    }
}
