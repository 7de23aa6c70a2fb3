/*
 * Blows its column, and Spread columns on each side of it. Another vertical bomb it reaches turns
 * horizontal.
 */
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public class VertLineBombToken : AbstractLineBombToken
    {
        public override string InvertedTokenName
        {
            get { return "HorLineBombToken"; }
        }

        protected override bool IsInReach(int dx, int dy)
        {
            return Mathf.Abs(dx) <= Spread;
        }
    }
}
