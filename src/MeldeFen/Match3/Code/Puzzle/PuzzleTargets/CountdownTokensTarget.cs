/*
 * Tracks the countdown-token goal. Type and IconGO identify it, with the icon taken from the
 * countdown node's token GameObject when the lambda runs. CountTargets passes this goal's kind to
 * GetFromCoreTargets, and GetTargetPoints comes from the TokensOfTypeTarget<CountdownToken> base.
 */
using System;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Puzzle.PuzzleTargets
{
    public class CountdownTokensTarget : TokensOfTypeTarget<CountdownToken>
	{
		public CountdownTokensTarget () : base ()
		{
		}
       
        #region implemets PuzzleTarget
		public override PuzzleTargetType Type {
			get {
				return PuzzleTargetType.CountdownTokens;
			}
		}

		public override Func<object> IconGO {
			get {
				return () => AbstractMechanicNode<CountdownMechanicNode>.Instance.Token.gameObject;
			}
		}

		public override int CountTargets ()
		{
            return GetFromCoreTargets(Type);
		}
		#endregion
	}
}
