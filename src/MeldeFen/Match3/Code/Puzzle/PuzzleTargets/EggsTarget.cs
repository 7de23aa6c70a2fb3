/*
 * Tracks the egg goal. GetTargetPoints marks each egg that is not free, plus every visible non-egg
 * token below each egg. The result is a HashSet, so a cell reached from several eggs above it
 * appears once. CountTargets defers to GetFromCoreTargets.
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
	public class EggsTarget : PuzzleTargetInst
	{
		public EggsTarget () : base ()
		{

		}

		#region implements PuzzleTarget
		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.Eggs;
			}
		}

		public override Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<EggMechanicNode>.Instance.Token.gameObject;
			}
		}

		public override IEnumerable<RectPoint> GetTargetPoints ()
		{
			List<EggToken> tokens = Singleton<M3Core>.Instance.tokens.Values
				.OfType<EggToken> ().ToList ();

			HashSet<RectPoint> ret = new HashSet<RectPoint> ();

			foreach (EggToken eggToken in tokens) {

				// A free egg's own cell is skipped, but the cells below it are still walked.
				if (!eggToken.IsFree) {
					ret.Add (eggToken.Point);
				}

				CellController cell = Singleton<M3Core>.Instance.Cells [eggToken.Point].BottomCell;
				if (cell == null) {
					continue;
				} else {
					// The walk follows BottomCell until null. For example, below an egg sit a
					// simple token, an empty cell and another egg: only the simple token's cell is
					// added.
					do {
						if (cell.IsVisible) {
							if (cell.Token != null) {
								if (!(cell.Token is EggToken)) {
									ret.Add (cell.Point);
								}
							}
						}
						cell = cell.BottomCell;
					} while (cell != null);
				}
			}

			return ret;
		}

		public override int CountTargets ()
		{
			int amount = GetFromCoreTargets (Type);
			return amount;
		}
		#endregion
	}
}
