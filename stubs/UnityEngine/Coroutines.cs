// Stand-in for Unity's engine (UnityEngine.Coroutine and the yield instructions YieldInstruction,
// WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation). A coroutine runs to its first
// yield at once, then Engine.Step resumes it: null next frame, WaitForSeconds by game time, WaitForEndOfFrame
// at the end of the frame, a nested IEnumerator (CustomYieldInstruction is one) runs inside it, a Coroutine
// when that one ends, an AsyncOperation when it is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        // Stand-in subclasses (AsyncOperation...) hold the coroutine while this is true.
        internal virtual bool KeepWaiting => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        internal override bool KeepWaiting => !isDone;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done, atEnd;
        readonly Stack<IEnumerator> stack = new();
        readonly List<Coroutine> waiters = new();
        object wait;
        internal double until;
        int mark;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        // Called by Engine.Step in the update phase (endPhase false) and at the end of the frame.
        internal void Tick(bool endPhase)
        {
            if (done || endPhase != atEnd || wait is Coroutine w && !w.done) return;
            if (!owner) { done = true; return; }
            if (atEnd ? mark >= Engine.endMark : mark >= Engine.frame) return;
            if (until > Engine.time + 1e-6 || wait is YieldInstruction y && y.KeepWaiting) return;
            Run();
        }

        internal void Run()
        {
            wait = null;
            until = 0;
            atEnd = false;
            while (stack.Count > 0 && !done)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Engine.Log(x, owner.GetType().Name + " coroutine"); break; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator n) { stack.Push(n); continue; }
                wait = y;
                if (y is Coroutine c && !c.done) { c.waiters.Add(this); return; }
                if (y is WaitForSeconds w) until = Engine.time + w.seconds;
                atEnd = y is WaitForEndOfFrame;
                mark = atEnd ? Engine.endMark : Engine.frame;
                return;
            }
            done = true;
            foreach (var c in waiters.ToArray())
                if (!c.done && c.wait == this) c.Run();
            waiters.Clear();
        }
    }
}
