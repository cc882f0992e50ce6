using UnityEngine;

namespace LansaRex
{
	/// <summary>
	/// Layout helpers on UI rect transforms.
	/// </summary>
	public static class RectTransformExtensions
	{
		/// <summary>
		/// Anchors the rect to its parent's corners with no offsets, so it covers the whole parent.
		/// </summary>
		public static void StretchToFull(this RectTransform rectTransform)
		{
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.one;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.offsetMax = Vector2.zero;
		}
	}
}
