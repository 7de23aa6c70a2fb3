/*
 * An enemy with three times the base health, which is 4500 in phase 1.
 */
using MeldeFen.M3Line.Code;

namespace MeldeFen.Match3.Code.M3Line.Code
{
public class LargeEnemy : EnemyController
{

	public override int GetMaxHealth(int level)
	{
		return base.GetMaxHealth(level) * 3;
	}
}
}
