/*
 * Tracks the crate goal. A token counts as a target when its "Crate" value is positive, whatever
 * the token's type. The points and the count use the same test. The icon is the first entry of the
 * crate node's Crates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class CratesTarget : PuzzleTargetInst
	{
		public CratesTarget() : base()
		{
			
		}

		#region implement PuzzleTarget

		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.Crates;
			}
		}

		public override Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<CrateMechanicNode>.Instance.Crates[0].gameObject;
			}
		}

		public override IEnumerable<RectPoint> GetTargetPoints ()
		{
			// A "Crate" value of 0 or less leaves the cell out; any positive value adds that cell
			// once.
			return Singleton<M3Core>.Instance.tokens.Values
				.Where(t => (t["Crate"] > 0))
					.Select (t => t.Point);
		}

		public override int CountTargets ()
		{
			return Core.tokens.Values
                .Count(t => (t["Crate"] > 0));
		}
		#endregion
	}
}
