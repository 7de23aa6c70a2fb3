/*
 * Tracks the honey goal. Plain honey tokens and honey jar tokens count alike. GetTargetPoints and
 * CountTargets both read the HoneyTokens property, so their points and count always come from the
 * same query.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
	public class HoneyTarget : PuzzleTargetInst
	{
		public HoneyTarget () : base ()
		{
		}

		#region implements PuzzleTarget
		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.Honey;
			}
		}

		public override System.Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<GooMechanicNode>.Instance.Goo;
			}
		}

		public override IEnumerable<RectPoint> GetTargetPoints ()
		{
			return HoneyTokens
				.Select (t => t.Point);
		}

		public override int CountTargets ()
		{
			return HoneyTokens.Count;
		}
		#endregion

		/// <summary>
		/// A new list is built on every read, with honey tokens first and then honey jars. The
		/// count is the sum of both kinds, for example 4 honey and 1 jar give 5.
		/// </summary>
		private static List<AbstractToken> HoneyTokens {
			get {
				var tokens = Singleton<M3Core>.Instance.tokens.Values;

				List<AbstractToken> list = new List<AbstractToken> ();

				// HONEY
				list.AddRange(tokens
					.OfType<HoneyToken>()
						.Select(token => token as AbstractToken)
					);

				// HONEY JAR
				list.AddRange (tokens
					.OfType<HoneyJarToken>()
						.Select (token => token as AbstractToken)
				);

				return list;
			}
		}
	}
}
