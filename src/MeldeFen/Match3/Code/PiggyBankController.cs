/*
 * Piggy bank panel that fills with collected pieces and turns each full set of ten into a hint.
 * Show loads the saved count, hides the top-left panel and slides the bank in. Increment flies
 * coins to the bank and adds one per arriving coin. FinalizePiggy converts full sets into hints,
 * saves both counts and reports the win once the hint emission finishes. Increment aims at the
 * position captured by Show; before Show runs, that target is the zero vector.
 */
using System;
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using Assets.Scripts;
using Assets.Scripts.View;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;
using MonoView = View.MonoView;
using StateHolder = State.StateHolder;

namespace MeldeFen.Match3.Code
{
    public class PiggyBankController : MonoBehaviour
    {
        public tk2dTextMesh Text;
        public Transform HintIcon;
        public AudioClip Drop;
        public tk2dUIProgressBar ProgressBar;

        private int _value;
        /// <summary>
        /// Pieces needed for one hint, and the full mark of the progress bar.
        /// </summary>
        private const int cost = 10;

        private int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                if (ProgressBar != null)
                {
                    // Shows the fraction of the current set; for example, 7 pieces give 0.7.
                    ProgressBar.Value = _value / (float) cost;
                }
            }
        }

        public void Clear()
        {
            Value = 0;
            Hide();
        }

        private bool IsVisible
        {
            get { return gameObject.activeSelf; }
        }

        private Vector3 _initPos;
        private Vector3 _initScale;
        public void Show()
        {
            // Returning early keeps the position and scale captured first while the bank stays
            // visible.
            if (IsVisible) return;
            _initScale = HintIcon.localScale;
            _initPos = transform.position;
            Value = AbstractLazySingleton<StateHolder>.Instance.Save.piggyBankValue;
            AbstractMonoView<M3BoardViewHandler>.Instance.HideTopPanelLeft();
            var bundles = new List<AnimationBundle>
            {
                new YOffsetAnimationBundle {IsBackward = true, Transform = gameObject.transform, Y = -375},
            };
            Constants.ShowCloseAnimation(bundles, () => { }, 0.7f);
            gameObject.SetActive(true);
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }

        public void FinalizePiggy()
        {
            // Integer division and remainder split the count; for example, 23 pieces give 2 hints
            // and leave 3.
            int hints = Value/cost;
            Value = Value%cost;
            var offsetZ = Vector3.back;
                
            if (hints > 0)
            {
                AbstractMonoView<BoardResourcesViewHandler>.Instance.ShowHints();
                AbstractMonoView<BoardResourcesViewHandler>.Instance.CloseHints(2.0f);
            }
            offsetZ += AbstractMonoView<BoardResourcesViewHandler>.Instance.HintsTarget.position;
            var json = AbstractLazySingleton<StateHolder>.Instance.Save;
            json.piggyBankValue = Value;
            json.hints += hints;
            // Hints fly from just in front of the bank to the hint counter. The counter text is
            // updated and the win reported only when the emission calls back.
            AbstractMonoView<MonoView.ResourceEmitterView>.Instance.EmitResources(transform.position + Vector3.back*3, offsetZ, "Hints", hints, false, false, callback: () =>
            {
                Singleton<M3Core>.Instance.UIController.OnWin();
                AbstractMonoView<BoardResourcesViewHandler>.Instance.HintsText.text = json.hints.ToString();
            });
        }

        public void Increment(Vector3 startPos, int amount, Action finalCallback = null)
        {
            FxUtils.CreateCoins(AbstractMechanicNode<ClassicM3MechanicNode>.Instance.CrystalEnergySphere, startPos, _initPos + Vector3.back, amount, callback: finalCallback, innerCallback: () =>
            {
                ++Value;
                // Killing the running punch fires its OnKill first, which restores the saved
                // scale, so rapid coins do not stack scale changes.
                HintIcon.DOKill();
                HintIcon.DOPunchScale(new Vector3(0.35f, 0.35f), 0.1f, 5).OnKill(()=> HintIcon.localScale = _initScale);
                Singleton<M3Core>.Instance.SoundController.Play(Drop);
            });
        }
    }
}
