// Stand-in engine internals (not a Unity type): running coroutines, pending Invoke calls, and the work
// posted to the main thread's SynchronizationContext (Unity has one too), run in the frame like a coroutine.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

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

        private sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                lock (s_Posted) s_Posted.Enqueue(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        private static readonly Queue<System.Action> s_Posted = new Queue<System.Action>();
        private static readonly MainThreadContext s_Context = new MainThreadContext();

        internal static bool HasWork
        {
            get
            {
                s_Coroutines.RemoveAll(c => c.Done);
                s_Invokes.RemoveAll(i => i.Cancelled);
                lock (s_Posted) if (s_Posted.Count > 0) return true;
                return s_Coroutines.Count > 0 || s_Invokes.Count > 0;
            }
        }

        // What was posted to the main thread before this pass runs now; what it posts waits for the next frame.
        internal static void RunPosted()
        {
            System.Action[] posted;
            lock (s_Posted)
            {
                posted = s_Posted.ToArray();
                s_Posted.Clear();
            }
            foreach (System.Action run in posted) run();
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

        // Also makes the calling thread the main thread, whose SynchronizationContext posts here.
        internal static void Clear()
        {
            s_Coroutines.Clear();
            s_Invokes.Clear();
            lock (s_Posted) s_Posted.Clear();
            SynchronizationContext.SetSynchronizationContext(s_Context);
        }
    }
}
