// Stand-in for Unity's coroutines: YieldInstruction, WaitForSeconds, WaitForEndOfFrame, Coroutine, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Start gives each routine its own stack, runs it to its first yield and adds it to a shared
    /// running list; Resume then checks each one with Ready and advances it, dropping the finished
    /// ones. Ready resumes WaitForEndOfFrame only at frame end, and other waits only on a frame
    /// after the yield, with WaitForSeconds compared against scaled Time.time. Advance pushes a
    /// yielded IEnumerator and pops finished ones; an exception, a stop, a destroyed owner or an
    /// inactive object marks the coroutine done.
    /// </summary>
    public class YieldInstruction
    {
    }

    // Waits for scaled time.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WaitUntil;
        internal int m_YieldFrame;
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }

    // A scene load in progress; with allowSceneActivation false it holds at 0.9.
    public class AsyncOperation : YieldInstruction
    {
        internal int m_SceneIndex;
        internal LoadSceneMode m_Mode;

        internal AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.m_GameObject.m_ActiveInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running)
            {
                if (co.m_Owner == owner && co.m_Routine == routine)
                {
                    co.m_Done = true;
                }
            }
        }

        // Stops the coroutines of destroyed behaviours and of objects no longer active.
        internal static void StopInactive()
        {
            foreach (Coroutine co in s_Running)
            {
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.m_ActiveInHierarchy)
                {
                    co.m_Done = true;
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_Running)
            {
                co.m_Done = true;
            }
            s_Running.Clear();
        }

        // Resumes the coroutines whose wait is over: after Update, or at the end of the frame.
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.m_ActiveInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                if (Ready(co, endOfFrame))
                {
                    Advance(co);
                }
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object wait = co.m_Wait;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || Time.s_FrameCount <= co.m_YieldFrame)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= co.m_WaitUntil;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).m_Done;
            }
            return true;
        }

        private static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        co.m_Done = true;
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = yielded;
                co.m_YieldFrame = Time.s_FrameCount;
                WaitForSeconds seconds = yielded as WaitForSeconds;
                if (seconds != null)
                {
                    co.m_WaitUntil = Time.time + seconds.m_Seconds;
                }
                return;
            }
        }
    }
}
