/*
 * An enemy with four times the base health that, while enabled, sets a crate value to 1 on a
 * random board candidate after every third completed move.
 */
using MeldeFen.M3Line.Code;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Token;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;

namespace MeldeFen.Match3.Code.M3Line.Code
{
public class BoxerEnemy : EnemyController
{
	private int _moveCounter;

	public override int GetMaxHealth(int level)
	{
		return base.GetMaxHealth(level) * 4;
	}

	private void OnEnable()
	{
		// The handler is attached only while enabled, so a disabled boxer doesn't count moves; the
		// counter itself keeps its value.
		Singleton<M3Core>.Instance.MoveCompletedEvent += OnMoveCompleted;
	}

	private void OnDisable()
	{
		Singleton<M3Core>.Instance.MoveCompletedEvent -= OnMoveCompleted;
	}

	private void OnMoveCompleted(string source)
	{
		_moveCounter++;
		if (_moveCounter%3==0)
		{
			_moveCounter = 0;
			var list = Singleton<M3Core>.Instance.GetTokensForBonusPosition(false, true);
			list.Shuffle();
			// Only the first token after shuffling is tried; if it has no Crate mechanic, that
			// turn has no effect.
			if (list.Count > 0)
			{
				var crate = list[0].GetMechanic("Crate") as CrateIntMechanic;
				if (crate != null)
				{
					crate.IntValue = 1;
				}
			}
		}
	}
}
}
