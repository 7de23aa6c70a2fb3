// Stand-in for DOTween's tween manager: the list of running top-level tweens, advanced once a frame by the
// Unity stand-in's frame loop (Engine.TweenUpdate) by Time.deltaTime. It hooks itself into the loop the first
// time a tween is made, tells the host whether a tween is still running, and forgets all tweens on a reset.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.TweenUpdate += Update;
            Engine.IdleChecks.Add(() => s_Tweens.Count == 0);
            Engine.Resetting += Clear;
        }

        // Makes sure the hooks are in place.
        internal static void Init()
        {
        }

        internal static void Reserve(int capacity)
        {
            if (s_Tweens.Capacity < capacity) s_Tweens.Capacity = capacity;
        }

        internal static void Add(Tween t)
        {
            s_Tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            s_Tweens.Remove(t);
        }

        // Running top-level tweens whose target or id is the given object (all of them for null).
        internal static Tween[] Find(object targetOrId)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween t in s_Tweens)
                if (targetOrId == null || ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId)) found.Add(t);
            return found.ToArray();
        }

        internal static int Kill(object targetOrId, bool complete)
        {
            Tween[] found = Find(targetOrId);
            foreach (Tween t in found) t.Kill(complete);
            return found.Length;
        }

        internal static int Complete(object targetOrId, bool withCallbacks)
        {
            int count = 0;
            foreach (Tween t in Find(targetOrId))
            {
                if (!t.active || t.loops < 0) continue;
                t.DoComplete(withCallbacks);
                count++;
            }
            return count;
        }

        // Tweens made during this update (by callbacks) start at the next one.
        private static void Update()
        {
            double dt = Time.deltaTime;
            foreach (Tween t in s_Tweens.ToArray())
                if (t.active && t.parent == null) t.Tick(dt);
        }

        private static void Clear()
        {
            foreach (Tween t in s_Tweens) t.active = false;
            s_Tweens.Clear();
        }
    }
}
