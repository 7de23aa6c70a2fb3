/*
 * Defines the tray goal. Its icon is the tray mechanic node's bug, its points are every cell
 * covered by a tray token, and its count is the sum of the trays' capacities.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets {
    public class TrayItemsTarget : PuzzleTargetInst {

        public override PuzzleTargetType Type {
            get { return PuzzleTargetType.TrayItems; }
        }

        public override System.Func<object> IconGO {
            get { return () => AbstractMechanicNode<TrayMechanicNode>.Instance.TrayBug.gameObject; }
        }

        /// <summary>
        /// A tray adds all points in its AllPoints, so one tray can yield several points.
        /// </summary>
        public override IEnumerable<RectPoint> GetTargetPoints() {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<TrayToken>().SelectMany(t => t.AllPoints);
        }

        /// <summary>
        /// Two trays with MaxCount 3 and 4 give a count of 7.
        /// </summary>
        public override int CountTargets() {
            return Core.tokens.Values.OfType<TrayToken>().Sum(jar => jar.MaxCount);
        }

    }
}
