/*
 * Tracks the match-4 bomb goal: Type and IconGO identify it, and CountTargets passes this goal's
 * kind to the shared GetFromCoreTargets helper instead of scanning tokens. GetTargetPoints is not
 * overridden, so the TokensOfTypeTarget base supplies it.
 */
using System;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class BombsMatch4Target : TokensOfTypeTarget<BombMatch4>
	{
		public BombsMatch4Target() : base()
		{
		}

		#region implements PuzzleTarget

		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.BombsMatch4;
			}
		}

		public override Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<ClassicM3MechanicNode>.Instance.BombMatch4;
			}
		}

		public override int CountTargets ()
		{
			return GetFromCoreTargets(Type);
		}
		#endregion
	}
}
