// Stand-in engine internals (not a Unity type): running coroutines and pending Invoke calls.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scheduler
    {
        private sealed class PendingInvoke
        {
            internal MonoBehaviour Owner;
            internal string Method;
            internal float Due;
            internal float Rate; // <= 0: once
            internal bool Cancelled;
        }

        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();

        internal static bool HasWork
        {
            get
            {
                s_Coroutines.RemoveAll(c => c.Done);
                s_Invokes.RemoveAll(i => i.Cancelled);
                return s_Coroutines.Count > 0 || s_Invokes.Count > 0;
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            co.Advance();
            if (!co.Done) s_Coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.Owner == (object)owner) co.Stop();
        }

        // One pass of the frame: coroutines whose wait is over go on, then due invokes run.
        internal static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.Done && co.Ready()) co.Advance();
            s_Coroutines.RemoveAll(c => c.Done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            s_Invokes.Add(new PendingInvoke { Owner = owner, Method = method, Due = Time.time + delay, Rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            foreach (PendingInvoke i in s_Invokes)
                if (i.Owner == (object)owner) i.Cancelled = true;
        }

        internal static void RunInvokes()
        {
            foreach (PendingInvoke i in s_Invokes.ToArray())
            {
                if (i.Cancelled || Time.time < i.Due) continue;
                if (i.Rate > 0f) i.Due += i.Rate;
                else i.Cancelled = true;
                MethodInfo m = Messages.Find(i.Owner.GetType(), i.Method);
                if (m == null || m.GetParameters().Length != 0)
                    Debug.LogError("Invoke: " + i.Owner.GetType().Name + " has no method " + i.Method + " without parameters.");
                else
                    Messages.Call(i.Owner, m, null);
            }
            s_Invokes.RemoveAll(i => i.Cancelled);
        }

        internal static void Clear()
        {
            s_Coroutines.Clear();
            s_Invokes.Clear();
        }
    }
}
