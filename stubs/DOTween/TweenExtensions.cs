// Stand-in for DOTween's TweenExtensions: control and queries on a tween (Kill, Complete, IsActive,
// IsComplete, IsPlaying, Duration). As in DOTween, a null or killed tween is ignored, and a tween nested in a
// sequence is driven by its sequence only.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        // Kill(true) first completes the tween (end value, OnComplete), then kills it (OnKill).
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete) t.DoComplete(false);
            t.DoKill();
        }

        public static void Complete(this Tween t)
        {
            Complete(t, false);
        }

        // Jumps to the end: OnComplete, then OnKill. withCallbacks: the sequence's own callbacks
        // (AppendCallback) passed on the way fire too. A tween that loops forever cannot be completed.
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t == null) return;
            t.DoComplete(withCallbacks);
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t.complete;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && !t.complete;
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            return (float)(includeLoops ? t.FullDuration : t.duration);
        }
    }
}
