/*
 * Tracks the butterfly goal. Every ButterflyToken on the board counts as one target, and its cell
 * is a target point. The icon is the butterfly mechanic node's Ballons object, looked up only when
 * the lambda runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class ButterflyTarget : PuzzleTargetInst
	{
		public ButterflyTarget() : base()
		{	
		}
			
		#region implements abstract
		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.Butterfly;
			}
		}

		public override Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<ButterflyMechanicNode>.Instance.Ballons;
			}
		}

		public override IEnumerable<RectPoint> GetTargetPoints ()
		{
			return Singleton<M3Core>.Instance.tokens.Values
				.OfType<ButterflyToken>()
				.Select (t => t.Point);
		}

		public override int CountTargets()
		{
			// This reads Core.tokens, while GetTargetPoints reads
			// Singleton<M3Core>.Instance.tokens.
			int ret = Core.tokens.Values
				.OfType<ButterflyToken> ()
					.Count();
			return ret;
		}
		#endregion


	}
}
