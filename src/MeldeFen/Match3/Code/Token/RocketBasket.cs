/*
 * Implements a fixed, non-interactive basket that counts down from 3 on pops. When the count runs
 * out, the token is queued in Core.ReadyToActivateTokens. Once activated, it turns up to three
 * random SimpleTokens into BombMatch4 bombs. Each bomb flies from the basket to its cell and sets
 * itself off on landing. Finally the basket forces its own removal by setting _canPop and popping
 * itself.
 */
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
    public class RocketBasket : AbstractToken, IActivatableMechanic
    {
        /// <summary>
        /// Sets both the starting countdown and the largest number of bombs launched on activation.
        /// </summary>
        private const int TimerInitValue = 3;

        /// <summary>
        /// Shows the countdown, refreshed by UpdateTextView.
        /// </summary>
        public tk2dTextMesh TimerText;
        public tk2dSprite[] Lamps;

        private int _timer = TimerInitValue;
        /// <summary>
        /// Becomes true only in Activate. It stops further countdown and lets the next pop remove
        /// the token.
        /// </summary>
        private bool _canPop;

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        public override void Clear()
        {
            base.Clear();

            _timer = TimerInitValue;
            _canPop = false;

            UpdateTextView();
        }

        /// <summary>
        /// Only a free basket joins a neighbour's pop set.
        /// </summary>
        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            if (IsFree)
                set.Add(this);
        }

        /// <summary>
        /// Once activation has begun, pops no longer change the timer.
        /// </summary>
        protected override void OnPop()
        {
            if (_canPop)
                return;

            _timer--;
            UpdateTextView();

            // The token is queued for activation when the timer reaches zero. Activation itself
            // happens outside this method.
            if (_timer <= 0)
            {
                Core.ReadyToActivateTokens.Add(this);
            }
        }

        public void Activate()
        {
            LaunchTokens();

            _canPop = true;
            // The basket puts itself into a locked pop set. Since _canPop is already true, this
            // pop removes it.
            Core.PopTokens(new M3Core.PopContext()
            {
                tokens = Core.Lock(new HashSet<AbstractToken>() {this}, "Lock") // Force remove this token
            });
        }

        private void LaunchTokens()
        {
            // Candidates are free, non-moving SimpleTokens anywhere on the board.
            var candidates = Core.tokens.Values.Where(t => t.IsFree && !t.IsMoving && t is SimpleToken).ToList();

            // The launch count is capped by the number of candidates. For example, if only 2
            // candidates exist, 2 bombs launch instead of 3.
            int actualLaunches = Mathf.Clamp(TimerInitValue, 0, candidates.Count);

            HashSet<AbstractToken> readyTokens = new HashSet<AbstractToken>();

            // The shuffle makes the first actualLaunches entries a random pick.
            candidates.Shuffle();

            for (int i = 0; i < actualLaunches; i++)
            {
                readyTokens.Add(candidates[i]);
            }

            ShowAppearenceFx();
            Core.SoundController.Play(AbstractMechanicNode<DuplicatorMechanicNode>.Instance.DuplicatorSound);

            foreach (var t in readyTokens)
            {
                var token = t;
                var to = Point;
                var from = token.Point;

                token.ShopPopFx();

                // The old token leaves the model, and a bomb is added at the same point. The old
                // transform stays visible until the flight ends.
                Core.RemoveTokenFromModel(from);
                var newToken = Core.AddByPoint(from, Singleton<Assets.MeldeFen.Match3.M3Prefabs>.Instance.GetTokenByName("BombMatch4"));
                var trans = newToken.transform;

                // The bomb starts at the basket's cell with z -5, so it draws in front while
                // flying to its own cell.
                trans.position = Core.map[to].With(z: -5);

                // The moving mark keeps the bomb out of other moves until OnComplete clears it.
                Core.MarkAsMoving(newToken, "RocketBasket");

                var seq = DOTween.Sequence();
                seq.SetDelay(.1f);

                // Flight time grows with distance. A target 4 cells away takes 0.3 + 0.15×4 = 0.9
                // seconds, after the 0.1-second delay.
                seq.Append(trans.DOMove(Core.map[newToken.Point], .3f + 0.15f*to.DistanceFrom(from))
                    .SetEase(Ease.InQuad)
                    .OnComplete(() =>
                    {
                        Core.Pool.Despawn(token.transform);
                        // After the old token has been despawned, it is set to null so the OnKill
                        // handler does not despawn it a second time.
                        token = null;

                        Core.SoundController.Play(AbstractMechanicNode<CellMechanicNode>.Instance.TokenFall);

                        Core.ClearMovingMark(newToken, "NewToken here");
                        // Each bomb goes off as soon as it lands, through the same path a double
                        // click uses.
                        ActivateBombByDoubleClick(newToken.Point);
                    })
                    .OnKill(() =>
                    {
                        if (token != null)
                            Core.Pool.Despawn(token.transform);
                    })
                    );

            }
        }

        /// <summary>
        /// Hint waiting and animation stop first. Then, if a normal bomb is at the point, it pops
        /// its chosen victims without affecting neighbours.
        /// </summary>
        public void ActivateBombByDoubleClick(RectPoint point)
        {
            Core.Control.StopWaitingForHint();
            Core.Control.StopHintAnimation();

            // After the puzzle is complete, any non-moving token counts. Before that, only an
            // interactive token does.
            AbstractToken token = Core.PuzzleValues.IsComplete? Core.GetNotMovingToken(point) : Core.GetInteractiveToken(point);

            if (token != null && token.IsNormalBomb)
            {
                var victims = token.SelectVictims();

                Core.PopTokens(new M3Core.PopContext()
                {
                    host = token,
                    points = victims,
                    tokens = Core.Lock(Core.GetBombReadyTokensByPoints(victims), "Lock"),
                    affectNeighbours = false
                });
            }
        }

        /// <summary>
        /// The text shows the timer. Lamps light from index 0 as the timer falls. With 3 lamps and
        /// a timer of 1, lamps 0 and 1 are on.
        /// </summary>
        private void UpdateTextView()
        {
            TimerText.text = _timer.ToString();

            // all lamps hidden with main lump
            // with each pops lamps are lighting up
            for (int i = 0; i < Lamps.Length; i++)
            {
                Lamps[i].gameObject.SetActive(i < Lamps.Length - _timer);
            }
        }

        /// <summary>
        /// Stays false until Activate, so ordinary pops never remove the basket.
        /// </summary>
        public override bool CanBeRemovedByThisPop
        {
            get { return _canPop; }
        }
    }
}
