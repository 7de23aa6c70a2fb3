/*
 * Tracks the bug-jar goal. GetTargetPoints marks every cell holding a BugsJarToken, while
 * CountTargets counts bugs rather than jars. The icon is the bugs mechanic node's bug object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class BugsTarget : PuzzleTargetInst
	{
		public BugsTarget () : base ()
		{

		}

		#region implements abstract

		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.Bugs;
			}
		}

		public override System.Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<BugsMechanicNode>.Instance.Bug.gameObject;
			}
		}

		public override IEnumerable<RectPoint> GetTargetPoints ()
		{
			IEnumerable<BugsJarToken> tokens = Singleton<M3Core>.Instance.tokens.Values
				.OfType<BugsJarToken> ();

			IEnumerable<RectPoint> result = tokens.Select (t => t.Point);

			return result;
		}

		public override int CountTargets ()
		{
			// Each jar contributes its MaxCount, so jars with MaxCount 3 and 2 give 5; with no
			// jars on the board the sum is 0.
			IEnumerable<int> bugCounts = Core.tokens.Values
				.OfType<BugsJarToken> ()
					.Select (jar => jar.MaxCount);
							
			int amount = bugCounts.Sum ();

			return amount;
		}
		#endregion
	}
}
