// Stand-in for Unity's Coroutine and the WaitForSeconds yield instruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs one routine as a stack of nested IEnumerators. Advance steps the top enumerator until
    /// it yields something that is not an IEnumerator. It keeps that value as the wait and sets the
    /// next frame as the earliest resume. Ready then decides from the wait whether the coroutine
    /// may go on. A thrown exception stops the coroutine and logs the exception.
    /// </summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        internal object Wait;      // what the routine yielded last
        internal int ResumeFrame;  // the earliest frame it may go on
        internal float ResumeTime; // for WaitForSeconds

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
            Stack.Clear();
        }

        // Runs the routine to its next wait; nested IEnumerators run inline as Unity does.
        internal void Advance()
        {
            while (!Done)
            {
                if (Stack.Count == 0)
                {
                    Done = true;
                    return;
                }
                IEnumerator top = Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Stop();
                    Debug.LogException(e);
                    return;
                }
                if (Done) return;
                if (!more)
                {
                    Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    Stack.Push((IEnumerator)y);
                    continue;
                }
                Wait = y;
                ResumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds) ResumeTime = Time.time + ((WaitForSeconds)y).Seconds;
                return;
            }
        }

        // Whether the coroutine phase may resume it now.
        internal bool Ready()
        {
            if (Time.frameCount < ResumeFrame) return false;
            if (Wait is WaitForSeconds) return Time.time >= ResumeTime;
            if (Wait is Coroutine) return ((Coroutine)Wait).Done;
            if (Wait is AsyncOperation) return ((AsyncOperation)Wait).isDone;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }
}
