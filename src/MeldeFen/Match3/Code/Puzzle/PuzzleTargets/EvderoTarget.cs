/*
 * Tracks the goal of clearing snow tokens that still hold a blackie. GetTargetPoints and
 * CountTargets apply the same SnowToken and HasBlackie filter, so a snow token without a blackie
 * is neither marked nor counted. The icon comes from the snow mechanic node's in-snow item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class EvderoTarget : PuzzleTargetInst
	{
		public EvderoTarget() : base()
		{

		}

		#region implements abstract
		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.Evdero;
			}
		}

		public override System.Func<object> IconGO {
			get {
				// The lambda defers the node lookup until the goal panel invokes it, so reading
				// IconGO itself touches no scene object.
				return () => AbstractMechanicNode<SnowMechanicNode>.Instance.ItemInSnow.gameObject;
			}
		}

		public override IEnumerable<RectPoint> GetTargetPoints ()
		{
			return Singleton<M3Core>.Instance.tokens.Values
				.OfType<SnowToken>()
				.Where (t => t.HasBlackie)
				.Select (t => t.Point);
		}

		public override int CountTargets ()
		{
			IEnumerable<SnowToken> tokens = Core.tokens.Values
				.OfType<SnowToken> ()
					.Where (token => token.HasBlackie);

			return tokens.Count ();
		}
		#endregion
	}
}
