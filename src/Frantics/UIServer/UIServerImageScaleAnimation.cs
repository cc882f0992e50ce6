/*
 * Shows a sprite on the server canvas that tracks a world point (the parent's position plus an
 * offset) and scales from a minimum to a maximum factor along a curve over a duration. Initialise
 * must run first: it stores the parameters, records the current local scale as the base, sets the
 * sprite and injects the scene context that the screen-position conversion uses to reach the
 * canvas. Trigger resets the timer and activates the object. Update then advances the timer,
 * repositions and rescales every frame, and clears the active flag once the duration is reached,
 * optionally deactivating the object.
 */
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UIServer
{
	public class UIServerImageScaleAnimation : GalvoNor.BaseGameObject, ISceneContextInjector
	{
		[SerializeField]
		private Image m_Image;
		private float m_MinScale;
		private float m_MaxScale;

		[SerializeField]
		private AnimationCurve m_ScaleCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		private Vector3 m_Offset = Vector3.zero;
		private float m_Duration = 1;
		private bool b_DeactivateWhenComplete = false;
		/// <summary>
		/// Update returns immediately while this is false, so nothing moves until Trigger sets it.
		/// </summary>
		private bool b_Activated;
		private float m_Timer;
		private Vector3 m_StartScale = Vector3.one;
		private Transform m_Parent;
		private RectTransform m_cachedRectTransform;

		public RectTransform cachedRectTransform
		{
			get
			{
				if (m_cachedRectTransform == null)
				{
					m_cachedRectTransform = GetComponent<RectTransform>();
				}

				return m_cachedRectTransform;
			}
		}

		public ServerSceneContext SceneContext { get; set; }

		public void Initialise(Transform parent, Sprite image, Vector3 offset, float minScale, float maxScale, float duration, AnimationCurve scaleCurve, bool deactivateWhenComplete = true)
		{
			m_MinScale = minScale;
			m_MaxScale = maxScale;
			m_Duration = duration;

			// A null curve keeps the serialized or previously assigned curve.
			if (scaleCurve != null)
			{
				m_ScaleCurve = scaleCurve;
			}
			b_DeactivateWhenComplete = deactivateWhenComplete;

			// Min and max are factors on this recorded scale, not absolute scales.
			m_StartScale = cachedRectTransform.localScale;

			AtlasLoader.SetImageToSpriteFromAtlas(m_Image, image);

			m_Parent = parent;

			m_Offset = offset;

			this.Inject(gameObject);
		}

		[ContextMenu("Trigger")]
		public void Trigger()
		{
			m_Timer = 0;
			b_Activated = true;

			cachedRectTransform.anchoredPosition = CalculateScreenPositionFromWorldPosition(m_Parent.position + m_Offset, Vector2.zero);
			// Starts at the minimum factor, matching a curve that begins at 0.
			cachedRectTransform.localScale = m_StartScale * m_MinScale;

			cachedGameObject.SetActive(true);
		}

		private void Update()
		{
			if ( !b_Activated )
			{
				return;
			}

			m_Timer += Time.deltaTime;

			// On the completing frame, the position and scale below are still applied with the
			// ratio clamped to 1, so the object ends at the curve's end value. Example: min 0.5,
			// max 1.5, halfway with the default ease curve (0.5) gives a factor of 1.0.
			if ( m_Timer >= m_Duration )
			{
				b_Activated = false;
				if ( b_DeactivateWhenComplete )
				{
					cachedGameObject.SetActive(false);
				}				
			}

			cachedRectTransform.anchoredPosition = CalculateScreenPositionFromWorldPosition(m_Parent.position + m_Offset, Vector2.zero);

			cachedRectTransform.localScale = m_StartScale * ( m_MinScale + ( m_MaxScale - m_MinScale ) * m_ScaleCurve.Evaluate(Mathf.Clamp01(m_Timer / m_Duration)) );
		}

		private Vector2 CalculateScreenPositionFromWorldPosition(Vector3 worldPos, Vector2 offset)
		{
			// SceneContext is filled by Inject in Initialise, so this needs Initialise to have
			// run.
			RectTransform thisContainerRectT = SceneContext.ServerUI.Canvas.GetComponent<RectTransform>();

			Vector2 viewPortPosition = Camera.main.WorldToViewportPoint(worldPos);

			// Maps viewport 0..1 to canvas units centred on 0. Example: a canvas 1920 wide with
			// viewport x 0.75 gives 1440 - 960 = 480.
			Vector2 worldObjectScreenPosition = new Vector2(
									((viewPortPosition.x * thisContainerRectT.sizeDelta.x) - (thisContainerRectT.sizeDelta.x * 0.5f)) ,
									((viewPortPosition.y * thisContainerRectT.sizeDelta.y) - (thisContainerRectT.sizeDelta.y * 0.5f)));

			const float edgeClampOffset = 100f;
			// Keeps the image 100 units inside each canvas edge; for a width of 1920, x is held
			// within -860..860.
			worldObjectScreenPosition.x = Mathf.Clamp(worldObjectScreenPosition.x, -(thisContainerRectT.sizeDelta.x / 2) + edgeClampOffset, thisContainerRectT.sizeDelta.x / 2 - edgeClampOffset);
			worldObjectScreenPosition.y = Mathf.Clamp(worldObjectScreenPosition.y, -(thisContainerRectT.sizeDelta.y / 2) + edgeClampOffset, thisContainerRectT.sizeDelta.y / 2 - edgeClampOffset);

			worldObjectScreenPosition.x += offset.x;
			worldObjectScreenPosition.y += offset.y;

			return worldObjectScreenPosition;
		}
	}
}
