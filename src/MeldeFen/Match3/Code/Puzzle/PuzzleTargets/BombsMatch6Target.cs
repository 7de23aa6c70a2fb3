/*
 * Tracks the match-6 bomb goal: Type and IconGO identify it, and CountTargets hands this goal's
 * kind to GetFromCoreTargets instead of scanning the board. GetTargetPoints is not overridden, so
 * the TokensOfTypeTarget base supplies it.
 */
using System;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class BombsMatch6Target : TokensOfTypeTarget<BombMatch6>
	{
		public BombsMatch6Target() : base()
		{
		}

		#region implements PuzzleTarget

		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.BombsMatch6;
			}
		}

		public override Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch6;
			}
		}
			

		public override int CountTargets ()
		{
			return GetFromCoreTargets(Type);
		}
		#endregion
	}
}
