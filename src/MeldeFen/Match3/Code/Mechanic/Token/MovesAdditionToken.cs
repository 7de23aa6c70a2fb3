/*
 * A token worth extra moves. It cracks with any neighbour's pop; while the puzzle is still being
 * played the pop adds AddedMoves to the move limit and the token flies to the moves counter.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class MovesAdditionToken : AbstractToken
    {
        private const int AddedMoves = 5;

        private bool _isMovesAdded;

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
            Core.SoundController.Play(AbstractMechanicNode<MovesAdditionMechanicNode>.Instance.CrackSound);
            if (Core.PuzzleValues.IsCompleteOrFailed)
            {
                return;
            }
            Core.maxSteps += AddedMoves;
            Core.UpdateStepsView();
            _isMovesAdded = true;
        }

        /// <summary>
        /// A token that added moves leaves the board at once and flies to the moves counter.
        /// </summary>
        protected override void PlayPopTween(bool isCreatesBomb, Transform tr, float baseDuration, PuzzleTargetInst collectableTarget)
        {
            if (!_isMovesAdded)
            {
                base.PlayPopTween(isCreatesBomb, tr, baseDuration, collectableTarget);
                return;
            }

            Core.RemoveTokenFromModel(Point);
            var target = Core.GetStepsTarget() + Vector3.back;
            tr.DOMove(target, baseDuration * 8).SetEase(Ease.InQuad).OnKill(() => Core.Pool.Despawn(tr));
        }

        public override void Clear()
        {
            base.Clear();
            _isMovesAdded = false;
        }
    }
}
