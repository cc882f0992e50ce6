/*
 * Tracks a stack of focused navigable windows and gates key and button input so only UI under the
 * top window receives it. PushFocus disables the current top and pushes the new root; PopFocus
 * removes the top and re-focuses whatever visible window lies below. Each focus change enables
 * navigation at end of frame and blocks all input for a few frames. The static getters route
 * through the single instance and return false when none exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalvoNor;
using static D;

namespace LansaRex
{
	public class WindowFocusManager : BaseGameObject
	{
		private class FocusableItem
		{
			public ISelectableNavigation WindowRoot;
			public Transform WindowRootTransform;
		}

		private static WindowFocusManager m_Instance;
		public static WindowFocusManager Instance 
		{
			get {
				return m_Instance;
			}
		}
		
		private Stack<FocusableItem> m_Windows = new Stack<FocusableItem>();

		/// <summary>
		/// Frames left during which input is refused after a focus change; Update counts it down to
		/// zero.
		/// </summary>
		private int m_ShiftingFocusFrameDelay;
		
		protected override void Awake ()
		{
			base.Awake();
			m_Instance = this;
		}
		
		private FocusableItem CurrentWindow => m_Windows.Count == 0 ? null : m_Windows.Peek();
		private ISelectableNavigation CurrentWindowRoot => m_Windows.Count == 0 ? null : m_Windows.Peek().WindowRoot;
		
		public void PushFocus(ISelectableNavigation window)
		{
			// Pushing the window already on top does nothing, so repeated pushes don't stack
			// duplicates.
			if (CurrentWindowRoot == window) 
				return;

			if (window == null)
				return;
			
			SetFocus(window, true);
		}
		
		public void PopFocus(ISelectableNavigation window)
		{
			// SetFocus without push only re-enables navigation on the new top, which is null when
			// the stack is empty.
			if (!PopWithoutFocus(window))
				return;
			
			SetFocus(CurrentWindowRoot, false);
		}

		/// <summary>
		/// Only pops when window is the top and returns false otherwise, so popping a buried window
		/// changes nothing.
		/// </summary>
		public bool PopWithoutFocus(ISelectableNavigation window)
		{
			if (CurrentWindowRoot != window)
				return false;

			var oldWindow = m_Windows.Pop();
			oldWindow.WindowRoot?.DisableNavigation();
			
			while (m_Windows.Count > 0)
			{
				// Drops lower roots that are destroyed or no longer visible so focus never returns
				// to them; the cast to MonoBehaviour makes Unity's destroyed-object check apply.
				if (CurrentWindowRoot == null || (MonoBehaviour)CurrentWindowRoot == null || !CurrentWindowRoot.IsVisible)
				{
					CoreLog.Invoke("Skipping root " + CurrentWindowRoot, null);
					m_Windows.Pop();
					continue;
				}
				break;
			}

			return true;
		}
		
		private void SetFocus( ISelectableNavigation root, bool push)
		{
			// Update subtracts one per frame, so CanAskForInput refuses input for the next three
			// frames.
			m_ShiftingFocusFrameDelay = 3;
			if (push)
			{
				// The old top loses navigation at once, while the new root only gets it at end of
				// frame.
				CurrentWindow?.WindowRoot.DisableNavigation();
				m_Windows.Push(new FocusableItem()
				{
						WindowRoot = root, 
						WindowRootTransform = ((MonoBehaviour) root).transform
				});
			}

			StartCoroutine(DelayedEnableNavigation(root));
		}

		IEnumerator DelayedEnableNavigation(ISelectableNavigation root)
		{
			// Waiting for end of frame keeps the root from handling input in the same frame; the
			// checks skip roots destroyed meanwhile.
			yield return new WaitForEndOfFrame();
			
			if(root != null && (MonoBehaviour)root != null && ((MonoBehaviour) root).gameObject != null)
				root.EnableNavigation();
		}

		void Update()
		{
			m_ShiftingFocusFrameDelay = Mathf.Max(0, m_ShiftingFocusFrameDelay - 1);
		}
		
		/// <summary>
		/// A null asker passes whenever no focus change is pending; a non-null asker also needs a
		/// focused window and must sit under its root transform.
		/// </summary>
		private bool CanAskForInput(Transform asker)
		{
			if (m_ShiftingFocusFrameDelay != 0)
			{
				return false;
			}

			if (asker == null)
			{
				return true;
			}

			FocusableItem window = CurrentWindow;
			if (window == null)
			{
				return false;
			}

			return asker.IsChildOf(window.WindowRootTransform);
		}

		public bool IsKeyDown(Transform asker, KeyCode keyCode)
		{
			if (!Input.GetKeyDown(keyCode))
			{
				return false;
			}

			return CanAskForInput(asker);
		}
		
		public bool IsKeyDown(Transform asker, string keyName)
		{
			if (!Input.GetKeyDown(keyName))
			{
				return false;
			}

			return CanAskForInput(asker);
		}

		public bool IsModifierKeyDown(string keyName)
		{
			return Input.GetKey(keyName);
		}

		public bool IsButtonDown(Transform asker, string buttonName)
		{
			if (!Input.GetButtonDown(buttonName))
			{
				return false;
			}

			return CanAskForInput(asker);
		}
			
		public static bool GetButtonDown(Transform asker, string buttonName)
		{
			return m_Instance != null && m_Instance.IsButtonDown(asker, buttonName);
		}

		public static bool GetKeyDown(Transform asker, string keyName)
		{
			return m_Instance != null && m_Instance.IsKeyDown(asker, keyName);
		}

		/// <summary>
		/// Like GetKeyDown, but false while either key named PS4ControllerMap.BUTTON_R1 or
		/// BUTTON_L1 is held.
		/// </summary>
		public static bool GetKeyDownWithoutModifiers(Transform asker, string keyName)
		{
			return m_Instance != null && 
			m_Instance.IsKeyDown(asker, keyName) &&
			!m_Instance.IsModifierKeyDown(PS4ControllerMap.BUTTON_R1) &&
			!m_Instance.IsModifierKeyDown(PS4ControllerMap.BUTTON_L1);
		}

		public static bool GetKeyDown(Transform asker, KeyCode keyCode)
		{
			return m_Instance != null && m_Instance.IsKeyDown(asker, keyCode);
		}
	}
}
