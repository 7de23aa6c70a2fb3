// Stand-in for DOTween's Sequence: a timeline of nested tweens and callbacks. Each item starts at its place on
// the timeline (Append: at the end, Join: where the last one was put, a nested tween's delay shifts it); the
// sequence plays them as its time passes them, and nested tweens fire their own callbacks. AppendCallback and
// AppendInterval also set where the next Join goes (the callback's time, the interval's start).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public double start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> items = new List<Item>();
        internal double lastInsertTime;

        internal Sequence() : base(Ease.Linear)
        {
        }

        internal void Insert(double at, Tween t)
        {
            if (t == null || t == this || !active || !t.active || t.parent != null) return;
            at += t.delay;
            t.delay = 0;
            t.elapsedDelay = 0;
            if (t.loops < 0) t.loops = 1;
            t.parent = this;
            TweenManager.Remove(t);
            lastInsertTime = at;
            Add(new Item { start = at, tween = t });
            duration = Math.Max(duration, at + t.FullDuration);
        }

        internal void InsertCallback(double at, TweenCallback callback)
        {
            if (callback == null || !active) return;
            lastInsertTime = at;
            Add(new Item { start = at, callback = callback });
            duration = Math.Max(duration, at);
        }

        // Keeps the items ordered by start; items with the same start stay in the order they were added.
        private void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].start > item.start) i--;
            items.Insert(i, item);
        }

        internal override void Startup()
        {
        }

        internal override void Render(double local, bool sequenceCallbacks)
        {
            bool atEnd = local >= duration;
            double time = local;
            if (!atEnd && ease != Ease.Linear) time = EaseCurves.Evaluate(ease, (float)(local / duration)) * duration;
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                if (!atEnd && item.start > time) break;
                if (item.callback != null)
                {
                    if (item.done) continue;
                    item.done = true;
                    if (sequenceCallbacks) Call(item.callback);
                }
                else
                {
                    Tween t = item.tween;
                    if (t.complete || t.failed) continue;
                    t.Goto(atEnd ? t.FullDuration : Math.Min(time - item.start, t.FullDuration), sequenceCallbacks);
                }
                if (!active) return;
            }
        }

        internal override void LoopRestarted()
        {
            RewindItems();
        }

        internal override void Rewind()
        {
            if (!started) return;
            base.Rewind();
            RewindItems();
        }

        // Later items first, so a value that several items tween ends on the first one's start value.
        private void RewindItems()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].done = false;
                if (items[i].tween != null) items[i].tween.Rewind();
            }
        }

        internal override void KillChildren()
        {
            foreach (Item item in items.ToArray())
                if (item.tween != null) item.tween.DoKill();
        }
    }
}
