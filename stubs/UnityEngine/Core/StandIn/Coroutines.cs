// Part of the engine stand-in's runtime (no engine counterpart): runs coroutines as the engine does. A coroutine runs at
// once to its first yield; then `null` and WaitForSeconds resume after Update, WaitForFixedUpdate after a fixed step,
// WaitForEndOfFrame at the end of the frame; a yielded IEnumerator (CustomYieldInstruction too) or Coroutine is waited
// for, and the waiting coroutine goes on as soon as it ends; an AsyncOperation is waited for until done.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    internal static class Coroutines
    {
        internal enum WaitKind
        {
            None,
            NextFrame,
            Seconds,
            FixedUpdate,
            EndOfFrame,
            Child,
            Async
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started because the routine is null.");
                return null;
            }
            if (owner.m_GameObject == null || owner.m_Destroyed || !owner.m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner.m_GameObject != null ? owner.name : "") + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine c)
        {
            while (true)
            {
                if (c.m_Done)
                {
                    return;
                }
                bool more;
                try
                {
                    more = c.m_Routine.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (c.m_Done)
                {
                    // Stopped from inside its own step.
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object yielded = c.m_Routine.Current;
                c.m_YieldFrame = Time.s_FrameCount;
                c.m_WaitingFor = yielded;
                if (yielded == null)
                {
                    c.m_Kind = WaitKind.NextFrame;
                }
                else if (yielded is WaitForSeconds seconds)
                {
                    c.m_Kind = WaitKind.Seconds;
                    c.m_ResumeTime = (Time.s_InFixedStep ? Time.s_FixedTime : Time.s_Time) + seconds.m_Seconds;
                }
                else if (yielded is WaitForFixedUpdate)
                {
                    c.m_Kind = WaitKind.FixedUpdate;
                }
                else if (yielded is WaitForEndOfFrame)
                {
                    c.m_Kind = WaitKind.EndOfFrame;
                }
                else if (yielded is Coroutine child)
                {
                    if (child.m_Done)
                    {
                        continue;
                    }
                    c.m_Kind = WaitKind.Child;
                    c.m_Child = child;
                    child.m_Waiters.Add(c);
                }
                else if (yielded is AsyncOperation operation)
                {
                    if (operation.isDone)
                    {
                        continue;
                    }
                    c.m_Kind = WaitKind.Async;
                }
                else if (yielded is IEnumerator nested)
                {
                    Coroutine child2 = new Coroutine(c.m_Owner, nested, null);
                    s_Running.Add(child2);
                    c.m_Kind = WaitKind.Child;
                    c.m_Child = child2;
                    child2.m_Waiters.Add(c);
                    Advance(child2);
                    if (child2.m_Done)
                    {
                        // Finished at once: Finish already resumed this coroutine.
                        return;
                    }
                }
                else
                {
                    // Any other value (a YieldInstruction the stand-in does not know) waits one frame.
                    c.m_Kind = WaitKind.NextFrame;
                }
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Kind = WaitKind.None;
            s_Running.Remove(c);
            foreach (Coroutine waiter in c.m_Waiters.ToArray())
            {
                if (!waiter.m_Done && waiter.m_Kind == WaitKind.Child && ReferenceEquals(waiter.m_Child, c))
                {
                    waiter.m_Kind = WaitKind.None;
                    waiter.m_Child = null;
                    Advance(waiter);
                }
            }
            c.m_Waiters.Clear();
        }

        /// <summary>Stops a coroutine; whoever waits for it goes on in the next frame.</summary>
        private static void Kill(Coroutine c)
        {
            if (c.m_Done)
            {
                return;
            }
            c.m_Done = true;
            c.m_Kind = WaitKind.None;
            s_Running.Remove(c);
            foreach (Coroutine waiter in c.m_Waiters)
            {
                if (!waiter.m_Done && waiter.m_Kind == WaitKind.Child)
                {
                    waiter.m_Kind = WaitKind.NextFrame;
                    waiter.m_YieldFrame = Time.s_FrameCount;
                }
            }
            c.m_Waiters.Clear();
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, owner))
            {
                Kill(routine);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && ReferenceEquals(c.m_Routine, routine))
                {
                    Kill(c);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && c.m_MethodName == methodName)
                {
                    Kill(c);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner))
                {
                    Kill(c);
                }
            }
        }

        /// <summary>Resumes the coroutines waiting for the given point of the frame.</summary>
        internal static void Resume(WaitKind point)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                bool resume = false;
                switch (c.m_Kind)
                {
                    case WaitKind.NextFrame:
                        resume = point == WaitKind.NextFrame && c.m_YieldFrame < Time.s_FrameCount;
                        break;
                    case WaitKind.Seconds:
                        resume = point == WaitKind.NextFrame && c.m_YieldFrame < Time.s_FrameCount && Time.s_Time + 1e-9 >= c.m_ResumeTime;
                        break;
                    case WaitKind.Async:
                        resume = point == WaitKind.NextFrame && ((AsyncOperation)c.m_WaitingFor).isDone;
                        break;
                    case WaitKind.FixedUpdate:
                        resume = point == WaitKind.FixedUpdate;
                        break;
                    case WaitKind.EndOfFrame:
                        resume = point == WaitKind.EndOfFrame;
                        break;
                }
                if (resume)
                {
                    c.m_Kind = WaitKind.None;
                    Advance(c);
                }
            }
        }

        internal static void Reset()
        {
            foreach (Coroutine c in s_Running)
            {
                c.m_Done = true;
            }
            s_Running.Clear();
        }
    }
}
