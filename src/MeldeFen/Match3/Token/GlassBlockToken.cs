/*
 * A fixed, non-interactive block that no pop removes; it overrides only these three flags and
 * otherwise keeps the base AbstractToken behaviour.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Token
{
    using MeldeFen.Match3.Code.Mechanic.Token;
    using MeldeFen.Match3.Code.Token;
    using MeldeFen.Match3.Code.Json;
    using Gamelogic.Grids;
    using DG.Tweening;
    using Gamelogic.Extensions;

    public class GlassBlockToken : AbstractToken
    {
        public override bool IsFixed { get { return true; } }
        public override bool IsInteractive { get { return false; } }
        public override bool CanBeRemovedByThisPop { get { return false; } }
    }
}
