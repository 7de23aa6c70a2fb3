/*
 * A fixed, non-interactive token that, after enough neighbouring pops, recolours up to four random
 * free simple tokens to its own colour. A neighbour pop adds it to the pop set while it is free.
 * Each OnPop lowers a timer, shown as text and lamps, and at zero the token is queued in
 * ReadyToActivateTokens. Activate then replaces the chosen tokens, flies the new ones from the
 * duplicator's cell to their slots, and resets the timer to 3. Its colour is saved under
 * "dupColor" and can be cycled with the shift handlers, which also refresh the core's colour
 * weights.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
    public class DuplicatorToken : AbstractToken, IActivatableMechanic
    {
        public tk2dTextMesh TimerText;
        public tk2dSprite TokenSprite;
        public tk2dSprite[] Lamps;

        private const int TimerInitValue = 3;

        /// <summary>
        /// The colour the duplicator converts tokens to; Clear resets it to Orange.
        /// </summary>
        private TokenColor _tokenColor = TokenColor.Orange;
        /// <summary>
        /// Pops still needed before activation; it starts at 3 and is reset after each activation.
        /// </summary>
        private int _timer = TimerInitValue;

        public override bool IsFixed{ get { return true; } }
        public override bool IsInteractive{ get { return false; } }

        public override void Clear()
        {
            base.Clear();
            _timer = TimerInitValue;
            _tokenColor = TokenColor.Orange;
            UpdateTextView();
            UpdateSprite();
        }

        public void ShiftColor(int shift)
        {
            _tokenColor = M3Common.ShiftColorBy(DuplicatorColor, shift);
            UpdateSprite();
        }

        private void UpdateSprite()
        {
            TokenSprite.SetSprite(SimpleToken.GetSpriteId(TokenSprite, DuplicatorColor));
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            if (IsFree)
            {
                set.Add(this);
            }
        }

        protected override void OnPop()
        {
            // Counts down on every pop that reaches this token; the token itself stays, because
            // CanBeRemovedByThisPop is always false.
            _timer--;
            UpdateTextView();
            if (_timer <= 0)
            {
                Core.ReadyToActivateTokens.Add(this);
            }
        }

        public void Activate()
        {
            LaunchTokens();
            _timer = TimerInitValue;
            UpdateTextView();
        }

        public override void OnShiftPlus()
        {
            ShiftColor(1);
            Core.UpdateColorWeights(false);
        }

        public override void OnShiftMinus()
        {
            ShiftColor(-1);
            Core.UpdateColorWeights(false);
        }

        private void LaunchTokens()
        {
            // Candidates are free, non-moving simple tokens not already in the duplicator's
            // colour, so no pick is spent on a token that would not change.
            var free = Core.tokens.Values.Where(t => t.IsFree && !t.IsMoving && t is SimpleToken &&
                                                    (t.Color != DuplicatorColor)).ToList();
            // Takes at most four: with 7 candidates 4 are picked, and with 2 candidates both are.
            var toPick = Mathf.Clamp(4, 0, free.Count);
            free.Shuffle();
            var picked = new HashSet<AbstractToken>();
            for (int i = 0; i < toPick; i++)
            {
                picked.Add(free[i]);
            }

            ShowAppearenceFx();
            Core.SoundController.Play(AbstractMechanicNode<DuplicatorMechanicNode>.Instance.DuplicatorSound);
            foreach (var token in picked)
            {
                var origin = Point;
                var targetPoint = token.Point;
                token.ShopPopFx();
                // The old token leaves the model here, but its object is despawned only when the
                // flight tween ends.
                Core.RemoveTokenFromModel(targetPoint);
                var newToken =
                    Core.AddByPoint(targetPoint, Singleton<M3Prefabs>.Instance.GetTokenByName("SimpleToken"),
                        DuplicatorColor) as SimpleToken;
                newToken.SimplySetColor(DuplicatorColor);
                var newTokenTransform = newToken.transform;
                // The new token starts at the duplicator's own cell, raised to z -5 so it draws
                // above the board while flying.
                var startPosition = Core.map[origin];
                startPosition.z = -5;
                newTokenTransform.position = startPosition;
                // Stays marked as moving until the tween's OnKill clears the mark.
                Core.MarkAsMoving(newToken, string.Empty);
                var flyToTargetTween = DOTween.Sequence();
                flyToTargetTween.SetDelay(0.1f);
                flyToTargetTween.Append(
                    newTokenTransform.DOMove(Core.map[newToken.Point], 0.3f + 0.15f*origin.DistanceFrom(targetPoint))
                        .SetEase(Ease.InQuad)
                        .OnComplete(()=> Core.SoundController.Play(AbstractMechanicNode<CellMechanicNode>.Instance.TokenFall))
                        .OnKill(() =>
                        {
                            Core.Pool.Despawn(token.transform);
                            Core.ClearMovingMark(newToken, "NewToken here");
                            Core.GoingToPopAttempt.Add(newToken);
                            Core.Gravity.TEST_MarkedForFallDown[newToken.Point.X] = true;
                        }));
            }
        }

        private void UpdateTextView()
        {
            TimerText.text = _timer.ToString();
            // Lamps light up as the timer falls: with 3 lamps and timer 3 none are on, and with
            // timer 1 the first two are.
            for (var i = 0; i < Lamps.Length; i++)
            {
                Lamps[i].gameObject.SetActive(i < Lamps.Length - _timer);
            }
        }

        public override bool CanBeRemovedByThisPop
        {
            get { return false; }
        }

        public TokenColor DuplicatorColor
        {
            get { return _tokenColor; }
        }

        protected override void LoadArgsImpl(JsonArgs args)
        {
            if (args == null || args.ints.ContainsKey("dupColor") == false)
            {
                return;
            }
            _tokenColor = (TokenColor)args.ints["dupColor"];
            UpdateSprite();
        }

        public override JsonArgs GetArgs()
        {
            var jsonArgs = base.GetArgs();
            jsonArgs.ints.Add("dupColor", (int)_tokenColor);
            return jsonArgs;
        }
    }
}
