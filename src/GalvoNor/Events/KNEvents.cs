using System;
using System.Collections.Generic;

namespace GalvoNor
{
	/// <summary>
	/// The process-wide event bus. Raise calls, right away and in the order they were added, the
	/// listeners of the event's exact runtime type (a listener of a base event type does not hear
	/// a derived event). Listeners may add or remove listeners while an event is raised: the raise
	/// goes through the list as it was when it started, skipping listeners removed meanwhile.
	/// </summary>
	public class KNEvents
	{
		#region Delegates

		public delegate void KNEventDelegate<T>(T e) where T : KNBaseEvent;

		#endregion // Delegates

		#region Types

		/// <summary>
		/// One added listener: the delegate as given (to find it again) and a call that takes the
		/// event as an object.
		/// </summary>
		private class Listener
		{
			public Delegate Handler;
			public Action<object> Invoke;
			public bool Removed;
		}

		#endregion // Types

		#region Variables

		private static KNEvents s_Instance;

		private readonly Dictionary<Type, List<Listener>> m_Listeners = new Dictionary<Type, List<Listener>>();

		#endregion // Variables

		#region Getters/Setters

		public static KNEvents Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new KNEvents();
				}
				return s_Instance;
			}
		}

		#endregion // Getters/Setters

		#region Methods

		/// <summary>
		/// Adds a listener for events of exactly type T. Adding the same delegate again does nothing.
		/// </summary>
		public void AddListener<T>(KNEventDelegate<T> handler) where T : KNBaseEvent
		{
			if (handler == null)
			{
				return;
			}

			List<Listener> listeners;
			if (!m_Listeners.TryGetValue(typeof(T), out listeners))
			{
				listeners = new List<Listener>();
				m_Listeners.Add(typeof(T), listeners);
			}

			if (IndexOf(listeners, handler) >= 0)
			{
				return;
			}

			listeners.Add(new Listener
			{
				Handler = handler,
				Invoke = e => handler((T)e)
			});
		}

		/// <summary>
		/// Removes a listener added for type T; a delegate that was not added is ignored.
		/// </summary>
		public void RemoveListener<T>(KNEventDelegate<T> handler) where T : KNBaseEvent
		{
			if (handler == null)
			{
				return;
			}

			List<Listener> listeners;
			if (!m_Listeners.TryGetValue(typeof(T), out listeners))
			{
				return;
			}

			int index = IndexOf(listeners, handler);
			if (index >= 0)
			{
				listeners[index].Removed = true;
				listeners.RemoveAt(index);
			}
		}

		/// <summary>
		/// Calls the listeners of the event's runtime type. T is only the static type of the
		/// argument (it can be an interface such as INetworkEvent).
		/// </summary>
		public void Raise<T>(T e)
		{
			if (e == null)
			{
				D.CoreError("KNEvents: Raise with a null event of type " + typeof(T).Name);
				return;
			}

			List<Listener> listeners;
			if (!m_Listeners.TryGetValue(e.GetType(), out listeners) || listeners.Count == 0)
			{
				return;
			}

			Listener[] snapshot = listeners.ToArray();
			for (int i = 0; i < snapshot.Length; i++)
			{
				// A listener of a destroyed scene object is dropped: the game's scripts do not all
				// remove their listeners when their scene unloads.
				UnityEngine.Object owner = snapshot[i].Handler.Target as UnityEngine.Object;
				if (!ReferenceEquals(owner, null) && owner == null)
				{
					snapshot[i].Removed = true;
					listeners.Remove(snapshot[i]);
				}
				else if (!snapshot[i].Removed)
				{
					snapshot[i].Invoke(e);
				}
			}
		}

		private static int IndexOf(List<Listener> listeners, Delegate handler)
		{
			for (int i = 0; i < listeners.Count; i++)
			{
				if (listeners[i].Handler.Equals(handler))
				{
					return i;
				}
			}
			return -1;
		}

		#endregion // Methods
	}
}
