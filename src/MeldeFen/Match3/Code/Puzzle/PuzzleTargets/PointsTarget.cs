/*
 * Defines the score goal. It has no board points; its icon is the points icon held by the line
 * mechanic node, and its count comes from the core's stored goal values.
 */
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Node;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets {
    public class PointsTarget : PuzzleTargetInst {

        public override PuzzleTargetType Type {
            get { return PuzzleTargetType.Points; }
        }

        public override System.Func<object> IconGO {
            get { return () => AbstractMechanicNode<LineMechanicNode>.Instance.PointsTargetIcon; }
        }

        /// <summary>
        /// Returns the inherited argument list itself, so changes made by a caller affect this
        /// goal.
        /// </summary>
        public override List<JsonTargetArgs> GetArgsList() {
            return argsList;
        }

        public override int CountTargets() {
            return GetFromCoreTargets(Type);
        }

    }
}
