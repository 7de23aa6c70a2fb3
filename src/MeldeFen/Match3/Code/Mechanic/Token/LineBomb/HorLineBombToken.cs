/*
 * Blows its row, and Spread rows on each side of it. Another horizontal bomb it reaches turns
 * vertical.
 */
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public class HorLineBombToken : AbstractLineBombToken
    {
        public override string InvertedTokenName
        {
            get { return "VertLineBombToken"; }
        }

        protected override bool IsInReach(int dx, int dy)
        {
            return Mathf.Abs(dy) <= Spread;
        }
    }
}
