/*
 * Tracks the ice cube goal. Every IceCubeToken is one target, and its cell is one target point.
 * The icon is the ice cube node's token GameObject, which is looked up only when the goal panel
 * invokes the lambda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class IceCubeTarget : PuzzleTargetInst
	{
		public IceCubeTarget () : base ()
		{
		}

		#region implements PuzzleTarget

		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.IceCubes;
			}
		}

		public override Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<IceCubeMechanicNode>.Instance.Token.gameObject;
			}
		}

		public override IEnumerable<RectPoint> GetTargetPoints ()
		{
			IEnumerable<IceCubeToken> tokens = Singleton<M3Core>.Instance.tokens.Values
				.OfType<IceCubeToken> ();

			return tokens.Select (t => t.Point);
		}

		public override int CountTargets()
		{
			// An empty board yields 0. The count reads Core.tokens, while the points read the
			// M3Core singleton.
			IEnumerable<IceCubeToken> tokens = Core.tokens.Values
				.OfType<IceCubeToken> ();

			return tokens.Count();	
		}
		#endregion
	}
}
