// Stand-in for DOTween's static DOTween class: makes sequences and value tweens (To, ToAlpha), and kills
// tweens by id or target, or all of them. Init and SetTweensCapacity only prepare the manager.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            TweenManager.Init();
        }

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            TweenManager.Reserve(tweenersCapacity + sequencesCapacity);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenFactory.Float(null, duration, () => getter(), v => setter(v), endValue);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return TweenFactory.Float(null, duration, () => getter(), v => setter((int)System.Math.Round(v)), endValue);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenFactory.Vector(null, duration, () => getter(), v => setter(v), endValue);
        }

        // A tween of a value the caller keeps: from startValue to endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return TweenFactory.Float(null, duration, () => startValue, v => setter(v), endValue);
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return TweenFactory.Alpha(null, duration, () => getter(), c => setter(c), endValue);
        }

        public static int KillAll(bool complete = false)
        {
            return TweenManager.Kill(null, complete);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return targetOrId == null ? 0 : TweenManager.Kill(targetOrId, complete);
        }
    }
}
