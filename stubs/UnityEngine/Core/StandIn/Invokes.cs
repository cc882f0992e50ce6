// Part of the engine stand-in's runtime (no engine counterpart): MonoBehaviour.Invoke and InvokeRepeating timers on
// scaled time, fired after Update; a destroyed script's timers are dropped.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Time;
            public float RepeatRate;
            public bool Cancelled;
        }

        private static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            s_Entries.Add(new Entry
            {
                Owner = owner,
                Method = methodName,
                Time = UnityEngine.Time.s_Time + time,
                RepeatRate = repeatRate
            });
        }

        internal static void Cancel(MonoBehaviour owner, string methodName)
        {
            foreach (Entry e in s_Entries)
            {
                if (ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method == methodName))
                {
                    e.Cancelled = true;
                }
            }
            s_Entries.RemoveAll(e => e.Cancelled);
        }

        internal static void Run()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.Cancelled || e.Time > UnityEngine.Time.s_Time + 1e-9)
                {
                    continue;
                }
                if (e.Owner.m_Destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (e.RepeatRate > 0f)
                {
                    e.Time += e.RepeatRate;
                }
                else
                {
                    e.Cancelled = true;
                }
                MethodInfo method = Messages.Find(e.Owner.GetType(), e.Method);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                Messages.Invoke(e.Owner, method, null);
            }
            s_Entries.RemoveAll(e => e.Cancelled);
        }

        internal static void Reset()
        {
            s_Entries.Clear();
        }
    }
}
