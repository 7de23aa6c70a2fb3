/*
 * The edge of the goo: the honey tokens on the board form it, and their borders are
 * GooMechanicNode's pieces. A honey token that has left the board draws none.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Borders
{
    public class GooBordersHandler : AbstractBordersHandler
    {
        private readonly HoneyToken _token;

        /// <summary>
        /// The pieces are stored in the honey token's own parts dictionary under keys that start
        /// with "goo". They become children of the token at depth -0.1.
        /// </summary>
        public GooBordersHandler(HoneyToken token) : base(token.parts, token.transform, "goo", -0.1f)
        {
            _token = token;
        }

        protected override RectPoint Point
        {
            get { return _token.Point; }
        }

        /// <summary>
        /// Inside the patch only while this very object is the board's token at its point. A
        /// different token now at that point, even another honey token, does not count for this
        /// one.
        /// </summary>
        protected override bool IsInPatch
        {
            get
            {
                AbstractToken token;
                return Singleton<M3Core>.Instance.tokens.TryGetValue(_token.Point, out token) && token == _token;
            }
        }

        /// <summary>
        /// Any HoneyToken at the point counts as goo. An empty point or one outside the board
        /// counts as open, so the edge there gets a border piece.
        /// </summary>
        protected override bool IsPatchAt(RectPoint point)
        {
            AbstractToken token;
            return Singleton<M3Core>.Instance.tokens.TryGetValue(point, out token) && token is HoneyToken;
        }

        protected override Transform[] Borders
        {
            get { return AbstractMechanicNode<GooMechanicNode>.Instance.GooBorders; }
        }

        protected override Transform[] OutCorners
        {
            get { return AbstractMechanicNode<GooMechanicNode>.Instance.GooOutCorners; }
        }

        /// <summary>
        /// Inner corner i comes from GooRightInCorners[i]. It is read only when such a corner is
        /// shown.
        /// </summary>
        protected override Transform[] InCorners
        {
            get { return AbstractMechanicNode<GooMechanicNode>.Instance.GooRightInCorners; }
        }
    }
}
