/*
 * Implements the ordinary coloured token. It picks its colour at load or at random and draws it
 * from a shared sprite-id table. When popped, it checks for an unfinished CollectTokens target of
 * its colour. If one exists, the token skips the normal despawn and pop tween. It instead raises
 * that target's count and flies to the target's place on screen, returning to the pool when the
 * flight is killed.
 */
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Token
{
    public class SimpleToken : AbstractColorToken, ICollectableMechanic, ICanFit
    {
		/// <summary>
		/// Filled once from the first sprite passed to GetSpriteId and shared by all instances
		/// afterwards.
		/// </summary>
		private static int[] _spriteIds;
		
        public override bool CanAffectNeighbours
        {
            get { return true; }
        }

        protected override void UpdateSpriteColor()
        {
            var spriteId = GetSpriteId(sprite, _color);
            sprite.SetSprite(spriteId);
        }

        public static int GetSpriteId(tk2dBaseSprite sprite, TokenColor color)
        {
            if (_spriteIds == null)
            {
                _spriteIds = Singleton<M3Core>.Instance.Control.GetSpriteIds(sprite);
            }

            // Colour values are offset by one. For example, a colour whose int value is 2 reads
            // _spriteIds[1].
            return _spriteIds[(int)color - 1];
        }

        public override void InitColor(TokenColor? tokenColor)
        {
            // A colour passed in is used only when Core.loadColors is set. Otherwise a random
            // colour is chosen.
            if (Core.loadColors && tokenColor != null)
            {
                Color = tokenColor.Value;
            }
            else
            {
                Color = RandomColor();
            }
        }

        /// <summary>
        /// Finds the first CollectTokens target for this colour whose amount is still above the
        /// collected count. It returns null when every such target is met.
        /// </summary>
        protected override PuzzleTargetInst GetCollectableTarget()
        {
            return Core.targets.FirstOrDefault(t => 
                    (t.Type == PuzzleTargetType.CollectTokens) 
                    && (t.tokenColor == Color)
                    && t.amount > Core.PuzzleValues.GetValue(PuzzleTargetType.CollectTokens, Color));
        }

        /// <summary>
        /// With a matching target, the despawn is left to the flight tween in PlayPopTween.
        /// </summary>
        protected override void DespawnOnPop(Transform tr, PuzzleTargetInst collectableTarget)
        {
            if (collectableTarget == null)
            {
                base.DespawnOnPop(tr, null);
            }
        }

        protected override void PlayPopTween(bool isCreatesBomb, Transform tr, float baseDuration, PuzzleTargetInst collectableTarget)
        {
            if (collectableTarget == null)
            {
                base.PlayPopTween(isCreatesBomb, tr, baseDuration, null);
                return;
            }

            // Removes the token from the model before the flight begins.
            RemoveFromModelOnPop();

            Core.SoundController.Play(AbstractMechanicNode<CellMechanicNode>.Instance.SavedEvdeRoound);

            Core.PuzzleValues.IncTarget(PuzzleTargetType.CollectTokens, this.Color);

            var seq = DOTween.Sequence();
            var cellPosition = Core.map[Point];

            // The token first rises 30 units above its cell, then flies to the target over eight
            // times the per-cell duration.
            seq.Append(tr.DOLocalMove(cellPosition + new Vector3(0, 30, 0), Core.simulationDurationPerCell));

            Vector3 flightTarget = Core.GetFlightTarget(PuzzleTargetType, Color);
            seq.Append(tr.DOMove(flightTarget, Core.simulationDurationPerCell*8).SetEase(Ease.InQuad));
            seq.OnKill(() => Core.Pool.Despawn(tr));
        }

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.CollectTokens; }
        }

        /// <summary>
        /// A target fits when its colour equals this token's colour, and SetUpTarget copies this
        /// colour onto it.
        /// </summary>
        public bool FitWith(PuzzleTargetInst puzzleTarget)
        {
            return puzzleTarget.tokenColor == Color;
        }

        public void SetUpTarget(PuzzleTargetInst target)
        {
            target.tokenColor = Color;
        }
    }
}
