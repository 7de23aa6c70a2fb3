/*
 * A sack that falls in with the other tokens at the spawn frequency the level sets for it. It
 * pops with any neighbour and counts toward the MysterySacks goal.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class MysterySackToken : AbstractToken
    {
        public override void Init(M3Core m3Core)
        {
            base.Init(m3Core);
            InitWithFrequencySetting();
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            set.Add(this);
        }

        protected override void OnPop()
        {
            Core.PuzzleValues.IncTarget(PuzzleTargetType.MysterySacks, TokenColor.All);
        }
    }
}
