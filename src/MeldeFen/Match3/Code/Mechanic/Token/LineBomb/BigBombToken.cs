/*
 * The line mode's big bomb: it blows the square around it one cell further than an area bomb of
 * its level, Level + 1 cells each way, so 5x5 at level 1. It never turns.
 */
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public class BigBombToken : AbstractLineBombToken
    {
        protected override bool IsInReach(int dx, int dy)
        {
            return Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) <= Level + 1;
        }
    }
}
