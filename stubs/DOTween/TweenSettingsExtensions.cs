// Stand-in for DOTween's TweenSettingsExtensions: the chainable settings (ease, delay, loops, id, callbacks),
// the sequence builders (Append, Join, AppendCallback, AppendInterval) and a path tween's SetLookAt. As in
// DOTween, they do nothing on a null or killed tween and return it.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.ease = ease;
            return t;
        }

        // A nested tween's delay moves its place in the sequence; set it before adding the tween.
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.started) t.delay = delay;
            return t;
        }

        // -1 loops forever (inside a sequence: once).
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active && !t.started) t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.active && !t.started) t.loopType = loopType;
            return SetLoops(t, loops);
        }

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            if (t != null && t.active) t.id = objectId;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        // Runs when the tween is killed: by Kill, or after it completes.
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null) s.Insert(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null) s.Insert(s.lastInsertTime, t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null) s.InsertCallback(s.duration, callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s == null || !s.active) return s;
            s.lastInsertTime = s.duration;
            s.duration += interval;
            return s;
        }

        // The path tween turns (around Z) to face the point lookAhead (a share of the path) ahead of it.
        public static Tweener SetLookAt(this Tweener t, float lookAhead)
        {
            if (t != null && t.active && t.path != null) t.path.lookAhead = lookAhead;
            return t;
        }
    }
}
