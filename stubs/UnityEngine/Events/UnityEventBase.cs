// Stand-in for the engine's UnityEventBase (UnityEngine.Events): the shared listener list of every UnityEvent; no persistent (inspector) calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> m_Listeners
        {
            get { return RuntimeListeners<UnityEventBase, List<Delegate>>.Of(this); }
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

        /// <summary>A copy, so a listener may add or remove listeners while the event is invoked.</summary>
        protected Delegate[] GetListenersCopy()
        {
            return m_Listeners.ToArray();
        }
    }
}
