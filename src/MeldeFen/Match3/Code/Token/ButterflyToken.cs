/*
 * A balloon. ButterflyMechanicNode lets them in on the bottom row and queues every balloon after
 * each move, the highest first; Activate then lifts the balloon one cell, trading places with the
 * token above it. A balloon with no visible cell above it flies away, which fails the puzzle. A
 * balloon is popped by its neighbours' pops and by bombs, and each one popped counts toward the
 * Butterfly goal.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Token;
using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
    public class ButterflyToken : AbstractToken, IActivatableMechanic
    {
        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            set.Add(this);
        }

        protected override void OnPop()
        {
            Core.PuzzleValues.IncTarget(PuzzleTargetType.Butterfly, TokenColor.All);
        }

        /// <summary>
        /// A balloon that left the board after it was queued, is held by a mechanic, or is under a
        /// token that cannot move stays where it is.
        /// </summary>
        public void Activate()
        {
            if (Core.PuzzleValues.IsCompleteOrFailed || !IsOnBoard || !IsFree)
            {
                return;
            }

            var upperCell = Core.Cells[Point].UpperCell;
            if (upperCell == null || !upperCell.IsVisible)
            {
                FlyAway();
                return;
            }

            var upperToken = upperCell.Token;
            if (upperToken == null)
            {
                var from = Point;
                Core.RemoveTokenFromModel(from);
                Core.AddTokenToModel(upperCell.Point, this);
                Core.Gravity.TEST_MarkedForFallDown[from.X] = true;
                MoveToPoint(this);
                return;
            }
            if (upperToken.IsMoving || upperToken.IsFixed)
            {
                return;
            }

            Core.SwapTokensInModel(this, upperToken);
            MoveToPoint(this);
            MoveToPoint(upperToken);
        }

        private bool IsOnBoard
        {
            get
            {
                AbstractToken token;
                return Core.tokens.TryGetValue(Point, out token) && token == this;
            }
        }

        /// <summary>
        /// The token slides to the cell of its model point; once there, it may make a match.
        /// </summary>
        private void MoveToPoint(AbstractToken token)
        {
            Core.MarkAsMoving(token, "Butterfly");
            token.transform.DOLocalMove(Core.map[token.Point], Core.simulationDurationPerCell).OnKill(() =>
            {
                Core.ClearMovingMark(token, "Butterfly");
                Core.GoingToPopAttempt.Add(token);
            });
        }

        /// <summary>
        /// The balloon leaves the model at once and the puzzle fails; the UI hears of it when the
        /// balloon is out of sight.
        /// </summary>
        private void FlyAway()
        {
            Core.RemoveTokenFromModel(Point);
            Core.PuzzleValues.SetFailed();

            var seq = DOTween.Sequence();
            seq.Append(transform.DOLocalMove(transform.localPosition + new Vector3(0f, Core.Side * 3f, 0f), 1f).SetEase(Ease.InQuad));
            seq.OnComplete(() => Core.UIController.OnButterflyGone());
            seq.OnKill(() => Core.Pool.Despawn(transform));
        }
    }
}
