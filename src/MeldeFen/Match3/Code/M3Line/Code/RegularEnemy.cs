/*
 * An enemy with the base health unchanged, which is 1500 in phase 1.
 */
using MeldeFen.M3Line.Code;

namespace MeldeFen.Match3.Code.M3Line.Code
{
public class RegularEnemy : EnemyController
{

    public override int GetMaxHealth(int level)
    {
        return base.GetMaxHealth(level);
    }
}
}
