// Stand-in for DOTween's ShortcutExtensions: tweens of a Transform (position, world or local, whole or one
// axis, blendable moves, scale, rotation, punch, path) with the Transform as their target, and DOKill /
// DOComplete, which act on the running tweens whose target is the given component.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenFactory.Vector(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return TweenFactory.Axis(target, duration, () => target.position, v => target.position = v, 0, endValue);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return TweenFactory.Axis(target, duration, () => target.position, v => target.position = v, 1, endValue);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return TweenFactory.Axis(target, duration, () => target.position, v => target.position = v, 2, endValue);
        }

        // snapping: every value is rounded to whole units.
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector(target, duration, () => target.localPosition,
                v => target.localPosition = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v,
                endValue);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return TweenFactory.Axis(target, duration, () => target.localPosition, v => target.localPosition = v, 0, endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return TweenFactory.Axis(target, duration, () => target.localPosition, v => target.localPosition = v, 1, endValue);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return TweenFactory.Axis(target, duration, () => target.localPosition, v => target.localPosition = v, 2, endValue);
        }

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            return TweenFactory.By(target, duration, () => target.position, v => target.position = v, byValue);
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            return TweenFactory.By(target, duration, () => target.localPosition, v => target.localPosition = v, byValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenFactory.Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return TweenFactory.Rotation(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, endValue);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return TweenFactory.Rotation(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue);
        }

        // Turns by byValue (Euler degrees) on top of the current rotation, adding up with other such tweens.
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 done = Vector3.zero;
                return r =>
                {
                    Vector3 now = byValue * r;
                    target.localRotation = target.localRotation * Quaternion.Euler(now - done);
                    done = now;
                };
            });
        }

        // The scale swings towards start + punch and back, vibrato times, fading out to the start scale.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return r => target.localScale = from + punch * (Mathf.Sin(2f * Mathf.PI * vibrato * r) * (1f - r));
            });
        }

        // World-space path from the current position through the waypoints.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution, Color? gizmoColor = null)
        {
            return TweenPath.Create(target, path, duration, resolution);
        }

        // Kills the running tweens whose target is this component; complete: they jump to their end first.
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        // Completes the running tweens whose target is this component (OnComplete, then OnKill).
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return TweenManager.Complete(target, withCallbacks);
        }
    }
}
