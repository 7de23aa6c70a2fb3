/*
 * Tracks the goal of collecting tokens of one colour. GetTargetPoints gathers the cells of simple
 * tokens and duplicator tokens whose colour equals tokenColor. CountTargets does not scan the
 * board; it defers to GetFromCoreTargets with this goal's kind.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class CollectTokensTarget : PuzzleTargetInst
	{
		public CollectTokensTarget ()
			: base ()
		{
		}

		#region implements abstract
		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.CollectTokens;
			}
		}

		public override System.Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<CellMechanicNode>.Instance.SimpleToken;
			}
		}

		public override IEnumerable<RectPoint> GetTargetPoints ()
		{
			// Simple tokens match on Color, but duplicators match on DuplicatorColor, so a
			// duplicator counts by the colour it duplicates.
			IEnumerable<RectPoint> simpleTokens = Singleton<M3Core>.Instance.tokens.Values
				.OfType<SimpleToken> ()
                    .Where(t => t.Color == tokenColor)
						.Select (t => t.Point);

			IEnumerable<RectPoint> duplicatorTokens = Singleton<M3Core>.Instance.tokens.Values
				.OfType<DuplicatorToken> ()
					.Where (t => t.DuplicatorColor == tokenColor)
						.Select (t => t.Point);

			// Union drops repeated points and yields duplicator cells first; the query is lazy and
			// reads the board only when enumerated.
			IEnumerable<RectPoint> ret = duplicatorTokens.Union(simpleTokens);

			return ret;
		}

		public override int CountTargets()
		{
			return GetFromCoreTargets(Type);
		}
		#endregion
	}
}
