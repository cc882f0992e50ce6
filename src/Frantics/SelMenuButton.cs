/*
 * Base menu button. When selected, it scrolls the enclosing ScrollRect horizontally to bring
 * itself into place, then raises OnItemSelected. Axis navigation animates the scroll over 0.3
 * seconds, while other selections jump instantly.
 */
using LansaRex.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Frantics
{
	public class SelMenuButton : MonoBehaviour, ISelectHandler
	{
		public SelMenuButton.OnItemSelectedAction OnItemSelected;

		public string ActionInfo;

		private void Start()
		{
		}

		public void OnSelect(BaseEventData eventData)
		{
			// Forces layout first so anchoredPosition reflects the current positions.
			Canvas.ForceUpdateCanvases();

			ScrollRect parent = gameObject.GetComponentInParent<ScrollRect>();
			if (parent != null)
			{
				Vector2 itemLocalPos = GetComponent<RectTransform>().anchoredPosition;
				// Places the content so the item's x plus the content's x equals 960; an item at x
				// 300 puts the content at x 660, with y pinned to 0.
				Vector2 end = 960.0f * Vector2.right - itemLocalPos;
				end.y = 0.0f;
				var hackyAxisEventDataHackDontUseThisPlease = eventData.GetType() == typeof(AxisEventData);
				parent.content.DOAnchorPos(end, hackyAxisEventDataHackDontUseThisPlease ? 0.3f : 0.0f);
			}
			if (OnItemSelected != null)
				OnItemSelected(this.gameObject);
		}

		public delegate void OnItemSelectedAction(GameObject item);
	}
}
