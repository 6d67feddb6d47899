// Stand-in for Unity's coroutine runner and yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, WaitUntil, WaitWhile.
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

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => !m_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => m_predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Routine, Custom }
        internal enum Phase { Fixed, AfterUpdate, EndOfFrame }

        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal readonly string m_method;
        internal bool m_done;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        readonly List<Coroutine> m_waiters = new List<Coroutine>();
        Wait m_wait;
        object m_on;
        float m_until;
        int m_frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            m_owner = owner;
            m_routine = routine;
            m_method = method;
            m_stack.Push(routine);
        }

        internal bool Ready(Phase phase)
        {
            if (m_done) return false;
            switch (m_wait)
            {
                case Wait.Frame: return phase == Phase.AfterUpdate && Time.frameCount > m_frame;
                case Wait.Seconds: return phase == Phase.AfterUpdate && Time.frameCount > m_frame && Time.time >= m_until;
                case Wait.Custom: return phase == Phase.AfterUpdate && Time.frameCount > m_frame && !KeepWaiting((CustomYieldInstruction)m_on);
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
                case Wait.Fixed: return phase == Phase.Fixed && Time.frameCount > m_frame;
                default: return false;
            }
        }

        bool KeepWaiting(CustomYieldInstruction c)
        {
            try
            {
                return c.keepWaiting;
            }
            catch (Exception e)
            {
                Host.Report(e);
                return false;
            }
        }

        internal void Step()
        {
            while (!m_done)
            {
                if (m_owner.m_destroyed || !m_owner.m_gameObject.m_live)
                {
                    Stop();
                    return;
                }
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Host.Report(e);
                    Stop();
                    return;
                }
                if (m_done) return;
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                m_on = y;
                m_frame = Time.frameCount;
                switch (y)
                {
                    case CustomYieldInstruction c:
                        if (!KeepWaiting(c)) continue;
                        m_wait = Wait.Custom;
                        return;
                    case IEnumerator nested:
                        m_stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        m_wait = Wait.Seconds;
                        m_until = Time.time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        m_wait = Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        m_wait = Wait.Fixed;
                        return;
                    case Coroutine other when !other.m_done:
                        m_wait = Wait.Routine;
                        other.m_waiters.Add(this);
                        return;
                    default:
                        m_wait = Wait.Frame;
                        return;
                }
            }
        }

        internal void Stop()
        {
            if (m_done) return;
            m_done = true;
            foreach (Coroutine w in m_waiters.ToArray())
                if (!w.m_done && w.m_wait == Wait.Routine && ReferenceEquals(w.m_on, this)) w.Step();
            m_waiters.Clear();
        }
    }
}
