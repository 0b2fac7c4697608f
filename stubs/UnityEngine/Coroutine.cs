// Stand-in for Unity's coroutines: Coroutine, the yield instructions and the scheduler behind StartCoroutine (headless engine, see DESIGN.md).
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
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal object m_wait;
        internal int m_frame;
        internal double m_until;
        internal bool m_done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double m_until;

        public WaitForSecondsRealtime(float time)
        {
            // The deadline comes from the simulated unscaled clock that Engine.Frame advances by a
            // fixed step, so this wait counts frames rather than wall-clock time as in Unity.
            m_until = Time.s_unscaledTime + time;
        }

        public override bool keepWaiting
        {
            get { return Time.s_unscaledTime < m_until - 1e-6; }
        }
    }

    // Runs every coroutine: from StartCoroutine to the first yield at once, then each frame as its yield allows.
    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_owner = owner, m_routine = routine };
            s_running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_running)
            {
                c.m_done |= match(c);
            }
        }

        private static void Step(Coroutine c)
        {
            try
            {
                if (!c.m_routine.MoveNext())
                {
                    c.m_done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.m_done = true;
                return;
            }
            object wait = c.m_routine.Current;
            c.m_frame = Time.frameCount;
            if (wait is WaitForSeconds w)
            {
                c.m_until = Time.s_time + w.m_seconds;
            }
            else if (wait is IEnumerator nested)
            {
                wait = Start(c.m_owner, nested);
            }
            c.m_wait = wait;
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.m_wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case Coroutine child:
                    return !endOfFrame && child.m_done;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                case WaitForSeconds _:
                    return !endOfFrame && Time.frameCount > c.m_frame && Time.s_time >= c.m_until - 1e-6;
                default:
                    return !endOfFrame && Time.frameCount > c.m_frame;
            }
        }

        // One pass: after Update (endOfFrame false) or at the end of the frame (true).
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (!c.m_done && (!c.m_owner || !c.m_owner.gameObject.activeInHierarchy))
                {
                    c.m_done = true;
                }
                if (!c.m_done && Ready(c, endOfFrame))
                {
                    Step(c);
                }
            }
            s_running.RemoveAll(c => c.m_done);
        }

        internal static void Clear()
        {
            s_running.Clear();
        }
    }
}
