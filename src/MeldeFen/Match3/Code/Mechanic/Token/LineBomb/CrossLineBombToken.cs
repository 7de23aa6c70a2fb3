/*
 * Blows its row and its column, each Spread lines wide on either side. Another cross bomb it
 * reaches turns into an X bomb.
 */
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.LineBomb
{
    public class CrossLineBombToken : AbstractLineBombToken
    {
        public override string InvertedTokenName
        {
            get { return "XLineBombToken"; }
        }

        protected override bool IsInReach(int dx, int dy)
        {
            return Mathf.Abs(dx) <= Spread || Mathf.Abs(dy) <= Spread;
        }
    }
}
