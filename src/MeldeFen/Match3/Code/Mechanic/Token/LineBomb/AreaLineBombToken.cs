/*
 * Blows the square around it, Level cells each way: 3x3 at level 1. It never turns.
 */
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public class AreaLineBombToken : AbstractLineBombToken
    {
        protected override bool IsInReach(int dx, int dy)
        {
            return Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) <= Level;
        }
    }
}
