/*
 * Tracks the cone goal. Type and IconGO identify it, with the icon being the cone node's token
 * GameObject. CountTargets passes this goal's kind to GetFromCoreTargets, and GetTargetPoints
 * comes from the TokensOfTypeTarget<ConeToken> base.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class ConesTarget : TokensOfTypeTarget<ConeToken>
	{
		public ConesTarget () : base ()
		{
		}

		#region implements abstract

		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.Cones;
			}
		}

		public override System.Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<ConeMechanicNode>.Instance.Token.gameObject;
			}
		}
			
		public override int CountTargets ()
		{
            return GetFromCoreTargets(Type);
		}

		#endregion
	}
}
