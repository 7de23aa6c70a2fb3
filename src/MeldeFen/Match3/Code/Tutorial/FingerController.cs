/*
 * Animates the tutorial pointer over the board with looping DOTween sequences. Move plays a swipe
 * between two cells, and OnePoint plays a tap on one cell. Each call kills any earlier sequence
 * first, so only one animation runs. Disabling or destroying the object stops it.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3;
using UnityEngine;

namespace MeldeFen.Match3.Code.Tutorial {
    public class FingerController : MonoBehaviour {
        private Sequence _sequence;

        /// <summary>
        /// Converts both grid points to local positions through the core map before animating.
        /// </summary>
        public void Move(RectPoint startPoint, RectPoint endPoint) {
            var start = Singleton<M3Core>.Instance.map[startPoint];
            var end = Singleton<M3Core>.Instance.map[endPoint];

            if (_sequence != null) _sequence.Kill();
            _sequence = DOTween.Sequence();
            // Resetting to null on kill lets the next call and Kill tell whether a sequence is
            // still running.
            _sequence.OnKill(() => _sequence = null);

            transform.localPosition = start;

            // After a half-second delay, the finger slides to the end cell at constant speed over
            // 1.5 seconds.
            _sequence.Append(transform.DOLocalMove(end, 1.5f).SetEase(Ease.Linear).SetDelay(.5f));

            var sprite = GetComponentInChildren<tk2dBaseSprite>();
            // The finger jumps back to the start only once it is fully faded, so the jump is never
            // seen.
            _sequence.Append(sprite.DOFade(0f, .5f).OnComplete(() => transform.localPosition = start));
            _sequence.Append(sprite.DOFade(1f, .5f).SetDelay(.5f));

            // A loop count of -1 repeats forever, until Kill, OnDisable or OnDestroy stops it.
            _sequence.SetLoops(-1);
        }

        public void OnePoint(RectPoint startPoint) {
            var sprite = GetComponentInChildren<tk2dBaseSprite>();
            // Restores full opacity first, because a swipe killed during its fade can leave the
            // sprite transparent.
            FxUtils.SetAlpha(sprite, 1f);
            var cellPosition = Singleton<M3Core>.Instance.map[startPoint];

            if (_sequence != null) _sequence.Kill();
            _sequence = DOTween.Sequence();
            _sequence.OnKill(() => _sequence = null);

            // The rest position is 35 units below the cell, so the tap moves up onto the cell and
            // back down.
            Vector3 restPosition = cellPosition - new Vector3(0, 35);
            transform.localPosition = restPosition;

            // Two up-and-down taps of 0.25 seconds per leg take 1 second, then a 0.5-second pause
            // follows, so each loop lasts 1.5 seconds.
            _sequence.Append(transform.DOLocalMove(cellPosition, .25f).SetEase(Ease.Linear));

            _sequence.Append(transform.DOLocalMove(restPosition, .25f).SetEase(Ease.Linear));

            _sequence.Append(transform.DOLocalMove(cellPosition, .25f).SetEase(Ease.Linear));

            _sequence.Append(transform.DOLocalMove(restPosition, .25f).SetEase(Ease.Linear));

            _sequence.AppendInterval(0.5f);
            _sequence.SetLoops(-1);
        }

        void OnDisable() {
            Kill();
        }

        void OnDestroy() {
            Kill();
        }

        /// <summary>
        /// Safe to call repeatedly; after the first kill the OnKill handler has cleared the field.
        /// </summary>
        public void Kill() {
            if (_sequence == null) return;
            _sequence.Kill();
        }
    }
}
