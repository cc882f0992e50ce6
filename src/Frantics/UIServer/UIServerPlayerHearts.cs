/*
 * Heart display that follows a transform on screen through a UIFollower added in Initialize, and
 * shows remaining lives through the Animator parameters "Shown" and "Hearts".
 * ChangeFollowTransform and ChangeFollowOffset need Initialize to have run first; otherwise they
 * only log a warning.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UIServer
{
	public class UIServerPlayerHearts : BaseGameObject
	{
		private Animator m_Animator;
		private bool m_IsShowing;

		private UIFollower m_UIFollower;

		protected override void Awake()
		{
			base.Awake();
			m_Animator = cachedGameObject.GetComponent<Animator>();
			m_IsShowing = false;
		}

		public void Initialize(Transform followTransform, Vector2 followOffset, Color heartsColor)
		{
			m_UIFollower = cachedGameObject.AddComponent<UIFollower>();
			m_UIFollower.Offset = followOffset;
			m_UIFollower.RunOnUpdate = true;
			m_UIFollower.ClampToScreenEdge = false;
			m_UIFollower.GameObjectToFollow = followTransform;

			// Passing true includes inactive children, so hearts hidden at this moment are tinted
			// as well.
			var heartsGraphics = cachedGameObject.GetComponentsInChildren<Image>(true);

			for (int i = 0; i < heartsGraphics.Length; i++)
			{
				// Children whose GameObject name starts with "BG" keep their own color; every
				// other image takes the player's color.
				if (!heartsGraphics[i].gameObject.name.StartsWith("BG"))
					heartsGraphics[i].color = heartsColor;
			}
		}

		public void ChangeFollowTransform(Transform newFollowTransform)
		{
			if (m_UIFollower != null)
				m_UIFollower.GameObjectToFollow = newFollowTransform;
			else
				D.CoreWarning("UIServerPlayerHearts has not been initialized on " + cachedGameObject.name + ".");
		}

		public void ChangeFollowOffset(Vector2 newFollowOffset)
		{
			if (m_UIFollower != null)
				m_UIFollower.Offset = newFollowOffset;
			else
				D.CoreWarning("UIServerPlayerHearts has not been initialized on " + cachedGameObject.name + ".");
		}

		public void ShowHearts(int remainingLives)
		{
			m_IsShowing = true;
			if (m_Animator != null)
			{
				m_Animator.SetBool("Shown", m_IsShowing);
				if (m_IsShowing)
				{
					// HideHearts leaves "Hearts" unchanged, so the last count is still set when
					// the display is shown again.
					m_Animator.SetInteger("Hearts", remainingLives);
				}
			}
		}

		public void HideHearts()
		{
			m_IsShowing = false;
			if (m_Animator != null)
			{
				m_Animator.SetBool("Shown", m_IsShowing);
			}
		}
	}
}
