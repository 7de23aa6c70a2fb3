/*
 * Defines the nut goal: the icon, the board positions of every nut token, and the number of nuts
 * left.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using System.Collections.Generic;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using System.Linq;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets {
    public class NutsTarget : PuzzleTargetInst {
        public override PuzzleTargetType Type {
            get { return PuzzleTargetType.Nuts; }
        }

        /// <summary>
        /// This icon getter returns the token's GameObject rather than the token itself.
        /// </summary>
        public override System.Func<object> IconGO {
            get { return () => AbstractMechanicNode<NutMechanicNode>.Instance.Token.gameObject; }
        }

        /// <summary>
        /// Every nut is reported, moving or not, with no filtering.
        /// </summary>
        public override IEnumerable<RectPoint> GetTargetPoints() {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<NutToken>().Select(t => t.Point);
        }

        public override int CountTargets() {
            return Core.tokens.Values.OfType<NutToken>().Count();
        }
    }
}
