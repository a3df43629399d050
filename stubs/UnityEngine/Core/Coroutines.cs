// Engine stand-in (UnityEngine): coroutines and the yield instructions (null, WaitForSeconds,
// WaitForFixedUpdate, WaitForEndOfFrame, WaitUntil, nested coroutines and enumerators, AsyncOperation).
// A coroutine stops with its object's deactivation or destruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Coroutines.Wait wait;
        internal object waitObj;
        internal float until;
        internal int frame, fixedMark;
        internal Coroutine waiter;
        internal bool done;
    }

    internal static class Coroutines
    {
        internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Custom, Async, Child }
        static readonly List<Coroutine> s_all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            s_all.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in s_all.ToArray())
                if (co.owner == (object)owner && which(co)) { co.done = true; s_all.Remove(co); }
        }

        internal static void Clear() => s_all.Clear();

        // Runs the routine to its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner._destroyed || !co.owner._go.activeInHierarchy) { Finish(co); return; }
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.owner); more = false; }
                if (co.done) return;
                if (!more) { Finish(co); return; }
                object y = co.routine.Current;
                co.frame = Time.frameCount;
                co.fixedMark = Loop.FixedSteps;
                co.waitObj = y;
                switch (y)
                {
                    case WaitForSeconds w: co.wait = Wait.Seconds; co.until = Time.time + w.m_Seconds; return;
                    case WaitForFixedUpdate _: co.wait = Wait.Fixed; return;
                    case WaitForEndOfFrame _: co.wait = Wait.EndOfFrame; return;
                    case Coroutine c:
                        if (c.done) continue;
                        c.waiter = co; co.wait = Wait.Child; return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        co.wait = Wait.Async; return;
                    case CustomYieldInstruction cy:
                        if (!cy.keepWaiting) continue;
                        co.wait = Wait.Custom; return;
                    case IEnumerator e:
                        var child = new Coroutine { owner = co.owner, routine = e };
                        s_all.Add(child);
                        Step(child);
                        if (child.done) continue;
                        child.waiter = co; co.waitObj = child; co.wait = Wait.Child; return;
                    default: co.wait = Wait.Frame; return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            s_all.Remove(co);
            var w = co.waiter;
            co.waiter = null;
            if (w != null && !w.done && w.waitObj == co) Step(w);
        }

        // Resumes the coroutines whose wait of this kind is over (Frame also covers Seconds, Custom, Async).
        internal static void Resume(Wait phase)
        {
            foreach (var co in s_all.ToArray())
            {
                if (co.done) continue;
                bool go = phase switch
                {
                    Wait.Fixed => co.wait == Wait.Fixed && Loop.FixedSteps > co.fixedMark,
                    Wait.EndOfFrame => co.wait == Wait.EndOfFrame,
                    _ => co.frame < Time.frameCount && co.wait switch
                    {
                        Wait.Frame => true,
                        Wait.Seconds => Time.time >= co.until,
                        Wait.Custom => !((CustomYieldInstruction)co.waitObj).keepWaiting,
                        Wait.Async => ((AsyncOperation)co.waitObj).isDone,
                        _ => false,
                    },
                };
                if (go) Step(co);
            }
        }
    }
}
