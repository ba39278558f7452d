// Stand-in for the Unity engine: UnityEngine's yield instructions (YieldInstruction, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, WaitWhile, CustomYieldInstruction, AsyncOperation) and Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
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

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double m_WaitUntilTime;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        /// <summary>
        /// The end time is set only by Begin, which Coroutine.Step calls when this instruction is
        /// yielded. Before that, m_WaitUntilTime keeps its default, so keepWaiting is false at any
        /// non-negative unscaled time. In Unity, a WaitForSecondsRealtime that is polled outside a
        /// coroutine still waits its full time.
        /// </summary>
        public override bool keepWaiting
        {
            get { return EngineLoop.s_UnscaledTime + 1e-6 < m_WaitUntilTime; }
        }

        // Called when a coroutine yields it: the wait starts then.
        internal void Begin()
        {
            m_WaitUntilTime = EngineLoop.s_UnscaledTime + waitTime;
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        private enum WaitKind
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Custom,
            Async,
            Routine
        }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal bool m_Done;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        private WaitKind m_Wait;
        private object m_WaitObject;
        private double m_ResumeAt;
        private int m_WaitFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            if (m_Done)
                return;
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        // Whether the coroutine may resume now; endOfFrame selects the WaitForEndOfFrame phase.
        internal bool IsReady(bool endOfFrame)
        {
            if (m_Done)
                return false;
            if (m_Wait == WaitKind.EndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (m_Wait == WaitKind.Routine)
                return ((Coroutine)m_WaitObject).m_Done;
            if (Time.frameCount <= m_WaitFrame)
                return false;
            switch (m_Wait)
            {
                case WaitKind.Seconds:
                    return EngineLoop.s_Time + 1e-6 >= m_ResumeAt;
                case WaitKind.Custom:
                    return !((CustomYieldInstruction)m_WaitObject).keepWaiting;
                case WaitKind.Async:
                    return ((AsyncOperation)m_WaitObject).isDone;
                default:
                    return true;
            }
        }

        // Runs the routine (and routines it yields) up to its next wait.
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, m_Owner);
                    Stop();
                    return;
                }
                if (m_Done)
                    return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is CustomYieldInstruction custom)
                {
                    if (current is WaitForSecondsRealtime realtime)
                        realtime.Begin();
                    SetWait(WaitKind.Custom, custom);
                    return;
                }
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    SetWait(WaitKind.Seconds, seconds);
                    m_ResumeAt = EngineLoop.s_Time + seconds.m_Seconds;
                    return;
                }
                if (current is WaitForEndOfFrame)
                {
                    SetWait(WaitKind.EndOfFrame, current);
                    return;
                }
                AsyncOperation op = current as AsyncOperation;
                if (op != null)
                {
                    SetWait(WaitKind.Async, op);
                    return;
                }
                Coroutine other = current as Coroutine;
                if (other != null)
                {
                    SetWait(WaitKind.Routine, other);
                    if (!other.m_Done)
                    {
                        other.m_Waiters.Add(this);
                        return;
                    }
                    m_Wait = WaitKind.NextFrame;
                    return;
                }
                SetWait(WaitKind.NextFrame, current);
                return;
            }
        }

        private void SetWait(WaitKind kind, object waitObject)
        {
            m_Wait = kind;
            m_WaitObject = waitObject;
            m_WaitFrame = Time.frameCount;
        }

        private void Finish()
        {
            Stop();
            foreach (Coroutine waiter in m_Waiters.ToArray())
            {
                if (!waiter.m_Done && waiter.m_Wait == WaitKind.Routine && waiter.m_WaitObject == this)
                    waiter.Step();
            }
            m_Waiters.Clear();
        }
    }
}
