using System;
using System.Collections;
using UnityEngine;

namespace Frantics
{
	/// <summary>
	/// Coroutine helpers called on any behaviour: run an action later, stop a coroutine that may be
	/// null, create UI that fills its parent.
	/// </summary>
	public static class MonoBehaviourExtensions
	{
		#region Delayed actions

		/// <summary>
		/// Runs the action after the delay in game time (scaled, so it waits while time is stopped).
		/// </summary>
		public static Coroutine StartDelayedAction(this MonoBehaviour behaviour, Action action, float delay)
		{
			return behaviour.StartCoroutine(DelayedAction(action, new WaitForSeconds(delay)));
		}

		/// <summary>
		/// Runs the action after the delay in real time (ignores the time scale).
		/// </summary>
		public static Coroutine StartRealtimeDelayedAction(this MonoBehaviour behaviour, Action action, float delay)
		{
			return behaviour.StartCoroutine(DelayedAction(action, new WaitForSecondsRealtime(delay)));
		}

		/// <summary>
		/// Runs the action at the end of the current frame.
		/// </summary>
		public static Coroutine StartEndOfFrameAction(this MonoBehaviour behaviour, Action action)
		{
			return behaviour.StartCoroutine(DelayedAction(action, new WaitForEndOfFrame()));
		}

		/// <summary>
		/// Stops the coroutine when there is one and gives back null, to clear the caller's field:
		/// routine = this.StopCoroutineSafely(routine).
		/// </summary>
		public static Coroutine StopCoroutineSafely(this MonoBehaviour behaviour, Coroutine routine)
		{
			if (routine != null && behaviour != null)
			{
				behaviour.StopCoroutine(routine);
			}
			return null;
		}

		private static IEnumerator DelayedAction(Action action, object wait)
		{
			yield return wait;
			action();
		}

		#endregion // Delayed actions

		#region UI

		/// <summary>
		/// Instantiates a UI prefab under the parent (keeping its local layout) and stretches its
		/// RectTransform over the whole parent.
		/// </summary>
		public static T InstantiateUIAndStretch<T>(this MonoBehaviour behaviour, T prefab, Transform parent) where T : Component
		{
			T instance = UnityEngine.Object.Instantiate(prefab, parent, false);
			RectTransform rectTransform = instance.transform as RectTransform;
			if (rectTransform != null)
			{
				LansaRex.RectTransformExtensions.StretchToFull(rectTransform);
			}
			return instance;
		}

		#endregion // UI
	}
}
