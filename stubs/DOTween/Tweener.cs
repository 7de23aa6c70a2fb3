// Stand-in for DOTween's Tweener: a tween of one value. At its start it reads the start value (setup returns
// the function that shows a value ratio, 0 = start, 1 = end); each frame it shows the eased ratio.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        private readonly Func<Action<float>> setup;
        private Action<float> apply;
        internal TweenPath path;

        internal Tweener(object target, float duration, Func<Action<float>> setup) : base(Ease.OutQuad)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
        }

        internal override void Startup()
        {
            if (TargetDestroyed)
            {
                failed = true;
                return;
            }
            try
            {
                apply = setup();
            }
            catch (Exception e)
            {
                failed = true;
                Debug.LogException(e);
            }
        }

        internal override void Render(double local, bool sequenceCallbacks)
        {
            double ratio = duration > 0 ? local / duration : 1;
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) ratio = 1 - ratio;
            Apply(ratio >= 1 ? 1f : ratio <= 0 ? 0f : EaseCurves.Evaluate(ease, (float)ratio));
        }

        internal override void Rewind()
        {
            if (!started) return;
            base.Rewind();
            Apply(0f);
        }

        // As DOTween's safe mode: a destroyed target stops the tween quietly; a failing setter is logged and
        // stops it.
        private void Apply(float ratio)
        {
            if (failed || apply == null) return;
            if (TargetDestroyed)
            {
                failed = true;
                return;
            }
            try
            {
                apply(ratio);
            }
            catch (Exception e)
            {
                failed = true;
                Debug.LogException(e);
            }
        }
    }
}
