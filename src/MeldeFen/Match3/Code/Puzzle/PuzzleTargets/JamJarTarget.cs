/*
 * Defines the jam jar goal. Its icon is the jam jar mechanic node's token, its board points are
 * the filled jam jars, and its count covers every jam jar token on the board.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets {
    public class JamJarTarget : PuzzleTargetInst {

        public override PuzzleTargetType Type {
            get { return PuzzleTargetType.JamJar; }
        }

        public override System.Func<object> IconGO {
            get { return () => AbstractMechanicNode<JamJarMechanicNode>.Instance.Token; }
        }

        /// <summary>
        /// Only filled jars are yielded. The LINQ query is deferred, so it reads the core's token
        /// set again each time it is enumerated.
        /// </summary>
        public override IEnumerable<RectPoint> GetTargetPoints() {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<JamJarToken>()
                .Where(token => token.IsFilled)
                .Select(t => t.Point);
        }

        /// <summary>
        /// Counts jam jar tokens whether filled or not.
        /// </summary>
        public override int CountTargets() {
            return Core.tokens.Values.OfType<JamJarToken>().Count();
        }

    }
}
