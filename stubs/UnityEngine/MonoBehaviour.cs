// Part of the stand-in for the Unity engine: MonoBehaviour with its coroutines and Invoke, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enabledState;
        internal bool started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Engine.FindMethod(GetType(), methodName, value != null);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { Stop(c => c.methodName == methodName); }
        public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
        public void StopAllCoroutines() { Stop(c => true); }

        void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (match(c)) c.Stop();
            }
        }

        /// <summary>Calls the method after the delay in scaled time, while the object is active.</summary>
        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.PendingInvoke { target = this, methodName = methodName, due = Time.time + time }); }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.target == this && i.methodName == methodName); }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// A running coroutine. Yielding null waits a frame, WaitForSeconds waits in scaled time, an IEnumerator runs
    /// nested at once, and a Coroutine is waited for (its waiters resume as soon as it finishes).
    /// </summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal bool done;
        internal bool stopped;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        bool running;
        int waitFrame;
        double waitUntil = double.NegativeInfinity;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(root);
        }

        internal bool Ready
        {
            get
            {
                if (done || stopped) return false;
                if (waitFor != null) return waitFor.done;
                return Time.frameCount > waitFrame && Engine.time >= waitUntil;
            }
        }

        internal void Stop()
        {
            stopped = true;
            owner.routines.Remove(this);
        }

        internal void Step()
        {
            if (running || done || stopped) return;
            running = true;
            waitFor = null;
            waitUntil = double.NegativeInfinity;
            try
            {
                while (true)
                {
                    IEnumerator current = stack.Peek();
                    bool more;
                    try
                    {
                        more = current.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Stop();
                        return;
                    }
                    if (stopped) return;
                    if (!more)
                    {
                        stack.Pop();
                        if (stack.Count == 0)
                        {
                            Finish();
                            return;
                        }
                        continue;
                    }

                    object yielded = current.Current;
                    if (yielded is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    if (yielded is Coroutine other)
                    {
                        if (other.done) continue;
                        waitFor = other;
                        other.waiters.Add(this);
                        return;
                    }
                    // Any other yielded value waits only until the next frame. Unity instead
                    // resumes a WaitForFixedUpdate after the next physics step and a
                    // WaitForEndOfFrame late in the same frame.
                    waitFrame = Time.frameCount;
                    if (yielded is WaitForSeconds wait) waitUntil = Engine.time + wait.seconds;
                    return;
                }
            }
            finally
            {
                running = false;
            }
        }

        void Finish()
        {
            done = true;
            owner.routines.Remove(this);
            foreach (Coroutine waiter in waiters.ToArray())
            {
                if (waiter.waitFor == this) waiter.Step();
            }
            waiters.Clear();
        }
    }
}
