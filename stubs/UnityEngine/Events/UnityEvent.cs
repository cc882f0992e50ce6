// Stand-in for the engine's UnityEvent and UnityEvent<T0> (UnityEngine.Events): Invoke calls the persistent calls, then the listeners
// added in code, in order; a persistent call of a UnityEvent<T0> may take no argument, as in the engine.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            InvokePersistentCalls(new object[0]);
            foreach (Delegate listener in GetListenersCopy())
            {
                ((UnityAction)listener)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>The editor's UnityEventTools.AddPersistentListener for a call that takes the event's argument.</summary>
        public void AddPersistentListener(UnityAction<T0> call)
        {
            AddPersistentCall(call, false, null);
        }

        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistentCalls(new object[] { arg0 });
            foreach (Delegate listener in GetListenersCopy())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }
}
