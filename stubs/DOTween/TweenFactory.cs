// Stand-in for DOTween's value plugins: makes the tweener for each kind of value (float, Vector3 and one of
// its axes, a Vector3 added by steps for blendable tweens, Euler angles the short way round, a colour's
// alpha). Start values are read when the tween starts.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenFactory
    {
        public static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float end)
        {
            return new Tweener(target, duration, () =>
            {
                float from = get();
                return r => set(from + (end - from) * r);
            });
        }

        public static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = get();
                return r => set(Vector3.LerpUnclamped(from, end, r));
            });
        }

        // Only one axis (0 = x, 1 = y, 2 = z) moves; the others keep their current value.
        public static Tweener Axis(object target, float duration, Func<Vector3> get, Action<Vector3> set, int axis, float end)
        {
            return new Tweener(target, duration, () =>
            {
                float from = get()[axis];
                return r =>
                {
                    Vector3 v = get();
                    v[axis] = from + (end - from) * r;
                    set(v);
                };
            });
        }

        // Adds the change since the last step, so several such tweens on one value add up.
        public static Tweener By(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 by)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 done = Vector3.zero;
                return r =>
                {
                    Vector3 now = by * r;
                    set(get() + now - done);
                    done = now;
                };
            });
        }

        // Euler angles, each axis by the shorter way round.
        public static Tweener Rotation(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = get();
                Vector3 change = new Vector3(Mathf.DeltaAngle(from.x, end.x), Mathf.DeltaAngle(from.y, end.y), Mathf.DeltaAngle(from.z, end.z));
                return r => set(from + change * r);
            });
        }

        public static Tweener Alpha(object target, float duration, Func<Color> get, Action<Color> set, float end)
        {
            return new Tweener(target, duration, () =>
            {
                float from = get().a;
                return r =>
                {
                    Color c = get();
                    c.a = from + (end - from) * r;
                    set(c);
                };
            });
        }
    }
}
