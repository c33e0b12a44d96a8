// Stand-in for UnityEngine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal Routine routine;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    internal enum Phase { Frame, Fixed, EndOfFrame }

    internal sealed class Routine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal int yieldedFrame;
        internal int yieldedTick;
        internal bool done;
    }

    internal static class Coroutines
    {
        internal static readonly List<Routine> all = new List<Routine>();
        private static int tick;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner, root = routine, methodName = methodName };
            r.stack.Push(routine);
            Coroutine handle = new Coroutine { routine = r };
            all.Add(r);
            Step(r);
            return handle;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Routine> which)
        {
            foreach (Routine r in all.ToArray())
                if (r.owner == (object)owner && !r.done && which(r)) Finish(r);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            Stop(owner, r => true);
        }

        internal static void Clear()
        {
            all.Clear();
        }

        private static void Finish(Routine r)
        {
            r.done = true;
            all.Remove(r);
        }

        /// <summary>Resumes every routine whose wait ends in this phase.</summary>
        internal static void Resume(Phase phase)
        {
            tick++;
            foreach (Routine r in all.ToArray())
            {
                if (r.done) continue;
                // Only a destroyed owner ends a routine here, and this loop never checks the
                // owner's activeInHierarchy, whereas Unity stops all of a MonoBehaviour's
                // coroutines when its GameObject is deactivated.
                if (Object.IsNull(r.owner)) { Finish(r); continue; }
                if (r.yieldedTick >= tick || !Ready(r, phase)) continue;
                Step(r);
            }
        }

        private static bool Ready(Routine r, Phase phase)
        {
            object w = r.waiting;
            if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Frame || Time.frameCount <= r.yieldedFrame) return false;
            if (w is WaitForSeconds) return Time.time >= r.resumeAt;
            if (w is Coroutine c) return c.routine == null || c.routine.done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        private static void Step(Routine r)
        {
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Messages.Report(e);
                    Finish(r);
                    return;
                }
                if (r.done) return;
                if (!moved)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) Finish(r);
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.waiting = current;
                r.yieldedFrame = Time.frameCount;
                r.yieldedTick = tick;
                if (current is WaitForSeconds ws) r.resumeAt = Time.time + ws.seconds;
                return;
            }
        }
    }
}
