/*
 * Defines the treasure goal. Its icon is the treasure node's small idol, point lookup goes to the
 * core's treasure controller, and the count comes from the cells.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets {
    public class TreasuresTarget : PuzzleTargetInst {

        public override PuzzleTargetType Type {
            get { return PuzzleTargetType.Treasures; }
        }

        public override System.Func<object> IconGO {
            get { return () => AbstractMechanicNode<TreasureMechanicNode>.Instance.SmallIdol; }
        }

        public override IEnumerable<RectPoint> GetTargetPoints() {
            return Singleton<M3Core>.Instance.TreasureController.GetTargetPoints();
        }

        /// <summary>
        /// Counts only visible cells with a positive "TreasureCell" value; hidden treasure cells
        /// are not included.
        /// </summary>
        public override int CountTargets() {
            return Core.Cells.Values.Count(c => c["TreasureCell"] > 0 && c.IsVisible);
        }
    }
}
