// Stand-in for DOTween's Tween: the base of tweeners and sequences. It holds the settings (delay, loops, ease,
// id, callbacks) and the timeline rules: a tween waits out its delay, starts (OnStart), plays its loops forward,
// completes (OnComplete), and is killed (OnKill) when complete or on demand.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal double delay;
        internal double duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal Sequence parent;

        internal bool active = true;
        internal bool started;
        internal bool complete;
        internal bool failed;
        internal double elapsedDelay;
        internal double position;
        internal int completedLoops;

        internal Tween(Ease defaultEase)
        {
            ease = defaultEase;
            TweenManager.Add(this);
        }

        internal double FullDuration
        {
            get { return loops < 0 ? double.PositiveInfinity : duration * loops; }
        }

        // A target that Unity has destroyed compares equal to null.
        internal bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object o = target as UnityEngine.Object;
                return (object)o != null && o == null;
            }
        }

        // Captures the start values, once, when the tween first plays.
        internal abstract void Startup();

        // Shows the tween at a time inside the current loop (0..duration).
        internal abstract void Render(double local, bool sequenceCallbacks);

        // Called between two loops.
        internal virtual void LoopRestarted()
        {
        }

        // Back to the start of the first loop, for a tween nested in a looping sequence.
        internal virtual void Rewind()
        {
            completedLoops = 0;
            position = 0;
            complete = false;
        }

        internal virtual void KillChildren()
        {
        }

        // One frame of a top-level tween.
        internal void Tick(double dt)
        {
            if (TargetDestroyed)
            {
                DoKill();
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
            }
            Goto(position + dt, true);
            if (active && (complete || failed)) DoKill();
        }

        // Plays forward to a time counted from the start of the first loop (delay excluded).
        internal void Goto(double to, bool sequenceCallbacks)
        {
            if (complete || failed) return;
            if (!started)
            {
                started = true;
                Startup();
                if (failed) return;
                Call(onStart);
            }
            while (active && !failed)
            {
                if (duration <= 0)
                {
                    // A zero-length tween plays one loop (a finite tween: all its loops) per call.
                    Render(0, sequenceCallbacks);
                    if (loops > 0) completedLoops = loops - 1;
                    EndLoop();
                    break;
                }
                double local = to - completedLoops * duration;
                if (local < duration)
                {
                    Render(local, sequenceCallbacks);
                    break;
                }
                Render(duration, sequenceCallbacks);
                if (!EndLoop()) break;
            }
            position = to;
        }

        // The current loop has reached its end: completes after the last loop, else starts the next one.
        private bool EndLoop()
        {
            if (!active || failed) return false;
            completedLoops++;
            if (loops >= 0 && completedLoops >= loops)
            {
                complete = true;
                Call(onComplete);
                return false;
            }
            LoopRestarted();
            return true;
        }

        internal void DoComplete(bool sequenceCallbacks)
        {
            if (!active || loops < 0 || parent != null) return;
            elapsedDelay = delay;
            Goto(FullDuration, sequenceCallbacks);
            if (active) DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            TweenManager.Remove(this);
            Call(onKill);
            KillChildren();
        }

        // As DOTween's safe mode: an exception in a callback is logged and the tweens go on.
        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
