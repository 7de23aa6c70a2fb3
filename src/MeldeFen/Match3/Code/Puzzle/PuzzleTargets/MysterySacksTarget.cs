/*
 * Defines the mystery sack goal. It takes its icon from the mystery sack mechanic node's token,
 * finds sacks among the core's tokens, and reads its count from the core's stored goal values.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets {
    public class MysterySacksTarget : PuzzleTargetInst {

        public override PuzzleTargetType Type {
            get { return PuzzleTargetType.MysterySacks; }
        }

        public override System.Func<object> IconGO {
            get { return () => AbstractMechanicNode<MysterySackMechanicNode>.Instance.Token; }
        }

        /// <summary>
        /// Sacks that are still moving are skipped, so only settled positions are reported.
        /// </summary>
        public override IEnumerable<RectPoint> GetTargetPoints() {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<MysterySackToken>()
                .Where(token => !token.IsMoving)
                .Select(t => t.Point);
        }

        /// <summary>
        /// The count comes from the core's goal data for this type, not from the sacks on the
        /// board.
        /// </summary>
        public override int CountTargets() {
            return GetFromCoreTargets(Type);
        }
    }
}
