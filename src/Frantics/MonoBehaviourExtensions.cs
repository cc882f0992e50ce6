using System;
using System.Collections;
using Frantics.Core;
using TMPro;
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

		#region Text

		/// <summary>
		/// Counts the number shown in the text from one value to the other over the time, then shows
		/// the last value exactly. Run it with StartCoroutine. With realtime the count runs on the
		/// TimeManager's clock (real time that stops while the game is paused, like
		/// WaitForPlatypusRealtime), else on scaled game time.
		/// </summary>
		public static IEnumerator AnimateTextCount(this MonoBehaviour behaviour, TMP_Text text, int from, int to, float time, bool realtime)
		{
			float elapsed = 0f;
			while (elapsed < time)
			{
				text.text = Mathf.RoundToInt(Mathf.Lerp(from, to, elapsed / time)).ToString();
				yield return null;
				elapsed += realtime ? TimeManager.Instance.PlatypusDeltaTime : Time.deltaTime;
			}
			text.text = to.ToString();
		}

		#endregion // Text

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
