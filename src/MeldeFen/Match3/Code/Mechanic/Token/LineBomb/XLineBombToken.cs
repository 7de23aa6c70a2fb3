/*
 * Blows both diagonals through its cell, each Spread cells wide on either side. Another X bomb it
 * reaches turns into a cross bomb.
 */
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public class XLineBombToken : AbstractLineBombToken
    {
        public override string InvertedTokenName
        {
            get { return "CrossLineBombToken"; }
        }

        protected override bool IsInReach(int dx, int dy)
        {
            return Mathf.Abs(Mathf.Abs(dx) - Mathf.Abs(dy)) <= Spread;
        }
    }
}
