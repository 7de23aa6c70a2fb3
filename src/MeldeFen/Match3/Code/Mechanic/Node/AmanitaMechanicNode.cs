/*
 * While enabled, listens for completed moves. Once every amanita token on the board has its Top
 * object inactive, it removes all of them and marks their columns for falling.
 */
using System.Linq;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
	public class AmanitaMechanicNode : MechanicNode<AmanitaMechanicNode>
	{
        [PoolIt(Preload = 30)]
		public AbstractToken Token;
		[PoolIt]
		public Transform Debris;

		private void OnEnable()
		{
			Singleton<M3Core>.Instance.MoveCompletedEvent += OnMoveCompleted;
		}

		private void OnDisable()
		{
			Singleton<M3Core>.Instance.MoveCompletedEvent -= OnMoveCompleted;
		}

		public static void OnMoveCompleted(string arg)
		{
			var amanitaTokens = Singleton<M3Core>.Instance.tokens.Values.OfType<AmanitaToken>().ToList();
			if (amanitaTokens.Count <= 0)
			{
				return;
			}
			// Returns if any amanita still has Top active.
			if (!amanitaTokens.All(token => !token.Top.activeSelf))
			{
				return;
			}
			foreach (var token in amanitaTokens)
			{
				// Each removal is paired with setting the gravity flag for that token's column X.
				Singleton<M3Core>.Instance.RemoveToken(token.Point, token);
				Singleton<M3Core>.Instance.Gravity.TEST_MarkedForFallDown[token.Point.X] = true;
			}
		}
	}
}
