/*
 * Defines the smart rocket pack goal. Its icon is the rocket pack mechanic node's token, it finds
 * packs among the core's tokens, and it reads its count from the core's stored goal values.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token.ColoredRockets;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets {
    public class SmartRocketsTarget : PuzzleTargetInst {

        public override PuzzleTargetType Type {
            get { return PuzzleTargetType.SmartRockets; }
        }

        public override System.Func<object> IconGO {
            get { return () => AbstractMechanicNode<SmartRocketPackMechanicNode>.Instance.Token; }
        }

        /// <summary>
        /// Packs that are moving are left out, so no point is reported for a pack still travelling.
        /// </summary>
        public override IEnumerable<RectPoint> GetTargetPoints() {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<SmartRocketPackToken>()
                .Where(token => !token.IsMoving)
                .Select(t => t.Point);
        }

        /// <summary>
        /// The count is looked up by goal type instead of counting packs.
        /// </summary>
        public override int CountTargets() {
            return GetFromCoreTargets(Type);
        }
    }
}
