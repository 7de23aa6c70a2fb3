/*
 * Tracks the match-5 bomb goal: Type and IconGO identify it, and CountTargets hands this goal's
 * kind to GetFromCoreTargets instead of scanning the board. GetTargetPoints is not overridden, so
 * the TokensOfTypeTarget base supplies it.
 */
using System;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class BombsMatch5Target : TokensOfTypeTarget<BombMatch5>
	{
		public BombsMatch5Target() : base()
		{
		}

		#region implements PuzzleTarget

		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.BombsMatch5;
			}
		}

		public override Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch5;
			}
		}


		public override int CountTargets ()
		{
			return GetFromCoreTargets(Type);
		}
		#endregion
	}
}
