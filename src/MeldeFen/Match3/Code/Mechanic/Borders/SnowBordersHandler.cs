/*
 * The edge of the snow: the tokens with snow on them form it, and their borders are
 * SnowMechanicNode's pieces, drawn on the token in front of its snow.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Borders
{
    public class SnowBordersHandler : AbstractBordersHandler
    {
        private readonly AbstractToken _token;

        /// <summary>
        /// The pieces are stored in the token's parts dictionary under "snowBorder" keys, at depth
        /// -0.31 under the token.
        /// </summary>
        public SnowBordersHandler(AbstractToken token) : base(token.parts, token.transform, "snowBorder", -0.31f)
        {
            _token = token;
        }

        protected override RectPoint Point
        {
            get { return _token.Point; }
        }

        /// <summary>
        /// Only the token's snow count is checked here, not whether the token is still on the
        /// board. A positive count puts it inside the patch.
        /// </summary>
        protected override bool IsInPatch
        {
            get { return _token[MECH.Snow] > 0; }
        }

        /// <summary>
        /// Neighbours are looked up in the core's tokens. A point with no token, including one off
        /// the board, counts as open and gets a border side.
        /// </summary>
        protected override bool IsPatchAt(RectPoint point)
        {
            AbstractToken token;
            return Singleton<M3Core>.Instance.tokens.TryGetValue(point, out token) && token[MECH.Snow] > 0;
        }

        protected override Transform[] Borders
        {
            get { return AbstractMechanicNode<SnowMechanicNode>.Instance.SnowBorders; }
        }

        protected override Transform[] OutCorners
        {
            get { return AbstractMechanicNode<SnowMechanicNode>.Instance.SnowOutCorners; }
        }

        /// <summary>
        /// Inner corner i comes from SnowRightInCorners[i]. It is read only when such a corner is
        /// shown.
        /// </summary>
        protected override Transform[] InCorners
        {
            get { return AbstractMechanicNode<SnowMechanicNode>.Instance.SnowRightInCorners; }
        }
    }
}
