/*
 * Tracks the colour-match goal by counting every ColorMatchToken on the board through Core.tokens,
 * whatever its state. GetTargetPoints is not overridden, so the base class decides which cells are
 * marked. The icon is the colour-match node's Token object.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class ColorMatchTarget : PuzzleTargetInst
	{
		public ColorMatchTarget () : base ()
		{

		}

		#region implements abstract
		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.ColorMatch;
			}
		}

		public override System.Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<ColorMatchMechanicNode>.Instance.Token;
			}
		}

		public override int CountTargets ()
		{
			IEnumerable<ColorMatchToken> ret = Core.tokens.Values
				.OfType<ColorMatchToken> ();
			return ret.Count ();
		}
		#endregion
	}
}
