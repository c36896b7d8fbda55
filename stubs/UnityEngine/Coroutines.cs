// Stand-in for the Unity engine (coroutines): Coroutine, WaitForSeconds, WaitForEndOfFrame on game time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Time, EndOfFrame, Other }
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done;
        internal Wait wait;
        internal int frame;
        internal double time;
        internal List<Coroutine> waiters;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static bool inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.Alive || !owner.gameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more = false;
            Engine.Guard(() => more = c.routine.MoveNext());
            if (c.done) return;
            if (!more) { Finish(c); return; }
            c.wait = Coroutine.Wait.Frame;
            c.frame = Engine.Frame + 1;
            switch (c.routine.Current)
            {
                case WaitForSeconds w:
                    c.wait = Coroutine.Wait.Time;
                    c.time = Engine.Now + w.seconds;
                    break;
                case WaitForEndOfFrame:
                    c.wait = Coroutine.Wait.EndOfFrame;
                    c.frame = inEndOfFrame ? Engine.Frame + 1 : Engine.Frame;
                    break;
                case Coroutine other when !other.done:
                    WaitFor(c, other);
                    break;
                case IEnumerator nested:
                    var child = Start(c.owner, nested, null);
                    if (child != null && !child.done) WaitFor(c, child);
                    break;
            }
        }

        static void WaitFor(Coroutine c, Coroutine other)
        {
            c.wait = Coroutine.Wait.Other;
            (other.waiters ??= new List<Coroutine>()).Add(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
            if (c.waiters != null) foreach (var w in c.waiters) if (!w.done) Advance(w);
        }

        static bool Runnable(Coroutine c)
        {
            if (c.done) return false;
            if (c.owner.Alive && c.owner.gameObject.Live) return true;
            c.done = true;
            running.Remove(c);
            return false;
        }

        internal static void RunDue()
        {
            foreach (var c in running.ToArray())
                if (Runnable(c) && ((c.wait == Coroutine.Wait.Frame && Engine.Frame >= c.frame) ||
                                    (c.wait == Coroutine.Wait.Time && Engine.Now >= c.time - 1e-5)))
                    Advance(c);
        }

        internal static void RunEndOfFrame()
        {
            inEndOfFrame = true;
            foreach (var c in running.ToArray())
                if (Runnable(c) && c.wait == Coroutine.Wait.EndOfFrame && Engine.Frame >= c.frame) Advance(c);
            inEndOfFrame = false;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in running.ToArray())
                if (ReferenceEquals(c.owner, owner) && match(c)) { c.done = true; running.Remove(c); }
        }

        internal static void Clear()
        {
            foreach (var c in running) c.done = true;
            running.Clear();
        }
    }
}
