// Stand-in for the engine's UnityEventBase (UnityEngine.Events): the shared listener lists of every UnityEvent. The persistent calls are those
// a scene or prefab file holds (set in the editor; here by the host's scene builders), each a method of an object, with the event's argument
// or an argument of its own: they are invoked before the listeners added in code, and Instantiate copies them with their targets inside the
// copy pointing at the copies.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        private class PersistentCall
        {
            public Delegate Call;
            public bool HasArgument;
            public object Argument;
        }

        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        private List<Delegate> m_Listeners
        {
            get { return RuntimeListeners<UnityEventBase, List<Delegate>>.Of(this); }
        }

        /// <summary>The editor's UnityEventTools.AddPersistentListener: a call of a method of the scene's objects, as its file holds it.</summary>
        public void AddPersistentListener(UnityAction call)
        {
            AddPersistentCall(call, false, null);
        }

        /// <summary>The editor's UnityEventTools.AddBoolPersistentListener: a call with an argument set in the file.</summary>
        public void AddBoolPersistentListener(UnityAction<bool> call, bool argument)
        {
            AddPersistentCall(call, true, argument);
        }

        protected void AddPersistentCall(Delegate call, bool hasArgument, object argument)
        {
            m_PersistentCalls.Add(new PersistentCall { Call = call, HasArgument = hasArgument, Argument = argument });
        }

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        public string GetPersistentMethodName(int index)
        {
            return m_PersistentCalls[index].Call.Method.Name;
        }

        public Object GetPersistentTarget(int index)
        {
            return m_PersistentCalls[index].Call.Target as Object;
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
            {
                m_Listeners.Add(listener);
            }
        }

        protected void RemoveDelegate(Delegate listener)
        {
            // Removes every registration of the same target and method, as the engine does.
            m_Listeners.RemoveAll(l => l.Equals(listener));
        }

        /// <summary>Calls the persistent calls in order: with their own argument, the event's, or none, as the method takes.</summary>
        protected void InvokePersistentCalls(object[] eventArguments)
        {
            foreach (PersistentCall persistent in m_PersistentCalls.ToArray())
            {
                int parameters = persistent.Call.Method.GetParameters().Length;
                object[] arguments = persistent.HasArgument ? new[] { persistent.Argument } : (parameters == 0 ? new object[0] : eventArguments);
                try
                {
                    persistent.Call.DynamicInvoke(arguments);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        /// <summary>A copy, so a listener may add or remove listeners while the event is invoked.</summary>
        protected Delegate[] GetListenersCopy()
        {
            return m_Listeners.ToArray();
        }
    }
}
