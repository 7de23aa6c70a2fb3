/*
 * Bombs always report IsBomb and CanExplode, and carry an optional lock part plus two DOTween
 * sequences: a short pop-in played on Clear and an endless pulse. Clear resets the lock, kills any
 * running sequence and builds the pop-in, which chains StartTween on completion only for
 * interactive tokens. StartTween pulses only free tokens. When a free bomb pops, it adds to the
 * piggy bank once the puzzle has ended, or under classic control it sends coins worth BombPrice
 * toward the rainbow bonus target.
 */
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Mechanic.Node;
using DG.Tweening;
using Gamelogic.Extensions;
using MeldeFen.Match3.Code.Pool;
using UnityEngine;

namespace MeldeFen.Match3.Token
{
    public abstract class AbstractBomb : AbstractToken
    {
        #region Members

        bool isBombLocked = false;

        private Sequence _fxSeq = null;
        private Sequence _startSeq = null;
        #endregion Members

        #region Properties

        public override bool IsBomb
        {
            get { return true; }
        }

        public override bool CanExplode
        {
            get { return true; }
        }

        public bool IsBombLocked
        {
            get { return isBombLocked; }
            set
            {
                isBombLocked = value;
                // The setter stores the flag and also shows or removes the bombLock part, so set
                // the property rather than the field.
                UpdateTokenPartView(parts, isBombLocked, "bombLock", transform, AbstractMechanicNode<CellMechanicNode>.Instance.BombLock, SimplyRemovePart);
            }
        }

        #endregion Properties

        #region Methods

        public void StartTween()
        {
            // Scale is reset before the free check, so a token that is not free still ends at
            // normal size.
            transform.SetScaleXYZ(1, 1, 1);
            if (!IsFree)
            {
                return;
            }
            _fxSeq = DOTween.Sequence();
            // OnKill nulls the field so later Kill calls in Clear and StopTweens skip a dead
            // sequence.
            _fxSeq.OnKill(() => _fxSeq = null);
            _fxSeq.Append(transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.95f));
            _fxSeq.Join(transform.DOLocalRotate(new Vector3(0f, 0f, 5), 0.95f));
            _fxSeq.Append(transform.DOScale(new Vector3(1, 1, 1f), 0.95f));
            _fxSeq.Join(transform.DOLocalRotate(new Vector3(0f, 0f, 0), 0.95f));
            // Endless loop of 1.9 s cycles: grow to 1.1 with a 5 degree tilt over 0.95 s, then
            // return over 0.95 s; it ends only when killed.
            _fxSeq.SetLoops(-1);
        }
        protected override void OnPop()
        {
            ChargeRainbowBonus();
        }

        #endregion Methods

        private void ChargeRainbowBonus()
        {
            if (IsFree)
            {
                // After the puzzle is complete or failed, one coin per bomb goes straight to the
                // piggy bank instead of flying to the rainbow target.
                if (Core.PuzzleValues.IsCompleteOrFailed) {
                    Core.PiggyBankController.Increment(Core.map[Point], 1);
                } else
                if(Core.Control is ClassicM3Control)
                {
                    var rainbowBonusTarget = ((ClassicM3Control)Core.Control).GetRainbowBonusTarget();
                    FxUtils.CreateCoins(AbstractMechanicNode<ClassicM3MechanicNode>.Instance.CrystalEnergySphere, Core.map[Point], rainbowBonusTarget, BombPrice, false);
                }
            }
        }

        public override void Clear()
        {
            base.Clear();
            // Cleared through the property so the lock part view is removed too.
            IsBombLocked = false;
            if(_fxSeq != null)
            {
                _fxSeq.Kill();
            }
            if( _startSeq != null)
            {
                _startSeq.Kill();
            }
            // Pop-in: from 0.6 up to 1.2 in 0.15 s, then settling at 1 after another 0.1 s, 0.25 s
            // in all.
            _startSeq = DOTween.Sequence();
            _startSeq.OnKill(() => _startSeq = null);
            transform.SetScaleXYZ(0.6f, 0.6f, 1f);
            _startSeq.Append( transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.15f));
            _startSeq.Append (transform.DOScale (new Vector3(1f, 1f, 1f), .1f));
            if(IsInteractive)
            {
                // Non-interactive bombs stop after the pop-in and never pulse.
                _startSeq.OnComplete (StartTween);
            }
        }

        public void StopTweens ()
        {
            
            if( _startSeq != null)
            {
                _startSeq.Kill();
            }
            if(_fxSeq != null)
            {
                _fxSeq.Kill();
            }
        }

    }
}
