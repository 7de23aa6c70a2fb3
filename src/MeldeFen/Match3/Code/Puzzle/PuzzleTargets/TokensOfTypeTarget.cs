/*
 * Generic base for goals whose board points are the positions of every token of type T, with no
 * filtering; everything else is left to subclasses.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets {
    public abstract class TokensOfTypeTarget<T> : PuzzleTargetInst where T : AbstractToken {
        public override IEnumerable<RectPoint> GetTargetPoints() {
            return Singleton<M3Core>.Instance.tokens.Values.OfType<T>().Select(t => t.Point);
        }
    }
}
