/*
 * Handles pointer input on a minimap image: a press that lands on the image arms a short click
 * window, a click inside that window moves a marker to where the press happened, and dragging
 * moves a second marker. Update clears the armed flag once the delay passes, so
 * ClickedMinimapPanel only acts shortly after DownImagemapPanel. Both markers start hidden and are
 * only shown once used.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics 
{
	public class GenericImageMap : BaseGameObject  
	{
		/// <summary>
		/// Seconds a press stays armed; a click later than this after the press is ignored.
		/// </summary>
		[SerializeField] private float m_ClickDelay = .5f;
		[SerializeField] private RawImage m_MinimapImg;
		[SerializeField] private Image m_MinimapClickImg;
		[SerializeField] private Image m_MinimapDragImg;
	
		float m_ClickTimer = 0;
		bool m_Clicked = false;
	
		protected override void Start()
		{
			base.Start();
			if(m_MinimapClickImg != null)
				m_MinimapClickImg.gameObject.SetActive(false);
			if(m_MinimapDragImg != null)
				m_MinimapDragImg.gameObject.SetActive(false);
		}
	
		/// <summary>
		/// Counts time since the press and clears the flag after m_ClickDelay; with 0.5 s, a click
		/// 0.6 s after the press does nothing.
		/// </summary>
		void Update()
		{
			if(m_Clicked)
			{
				m_ClickTimer += Time.deltaTime;
				if(m_ClickTimer > m_ClickDelay)
				{
					m_Clicked = false;
					m_ClickTimer = 0f;
				}
			}
		}

		public void SetMinimapTexture(Texture2D tex)
		{
			m_MinimapImg.texture = tex;
		}
		
		/// <summary>
		/// ScreenPointToLocalPointInRectangle returns false when the point can't be projected onto
		/// the image's plane, so such presses don't arm the click.
		/// </summary>
		public void DownImagemapPanel(UnityEngine.EventSystems.BaseEventData eventData)
		{
			UnityEngine.EventSystems.PointerEventData data = eventData as UnityEngine.EventSystems.PointerEventData;
			
			Vector2 localCursor;
			if(RectTransformUtility.ScreenPointToLocalPointInRectangle(m_MinimapImg.rectTransform, data.pressPosition, data.pressEventCamera, out localCursor))
			{
				m_Clicked = true;
			}
		}
		
		/// <summary>
		/// Uses the press position rather than the release position, so the marker lands where the
		/// pointer went down.
		/// </summary>
		public void ClickedMinimapPanel(UnityEngine.EventSystems.BaseEventData eventData)
		{
			if(m_Clicked)
			{
				UnityEngine.EventSystems.PointerEventData data = eventData as UnityEngine.EventSystems.PointerEventData;
				
				Vector2 localCursor;
				if(RectTransformUtility.ScreenPointToLocalPointInRectangle(m_MinimapImg.rectTransform, data.pressPosition, data.pressEventCamera, out localCursor))
				{
					if(m_MinimapClickImg != null)
					{
						m_MinimapClickImg.gameObject.SetActive(true);
						m_MinimapClickImg.rectTransform.anchoredPosition = localCursor;
					}
					// Dividing by the rect size turns the local offset into a fraction of the
					// image; x = 50 on a 200-wide image gives 0.25.
					localCursor.x /= m_MinimapImg.rectTransform.sizeDelta.x;
					localCursor.y /= m_MinimapImg.rectTransform.sizeDelta.y;
				}
			}
		}
		
		/// <summary>
		/// Unlike the click handler, this uses the current pointer position and needs no armed
		/// press, so the drag marker follows the pointer on each drag event.
		/// </summary>
		public void DragMinimapPanel(UnityEngine.EventSystems.BaseEventData eventData)
		{
			UnityEngine.EventSystems.PointerEventData data = eventData as UnityEngine.EventSystems.PointerEventData;
			
			Vector2 localCursor;
			if(RectTransformUtility.ScreenPointToLocalPointInRectangle(m_MinimapImg.rectTransform, data.position , data.pressEventCamera, out localCursor))
			{
				if(m_MinimapDragImg != null)
				{
					m_MinimapDragImg.gameObject.SetActive(true);
					m_MinimapDragImg.rectTransform.anchoredPosition = localCursor;
				}
				localCursor.x /= m_MinimapImg.rectTransform.sizeDelta.x;
				localCursor.y /= m_MinimapImg.rectTransform.sizeDelta.y;
			}
		}
	}
}
