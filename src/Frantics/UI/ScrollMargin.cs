/*
 * Holds one public RectTransform reference, margin, on a BaseGameObject.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.UI
{
	public class ScrollMargin : BaseGameObject
	{
		public RectTransform margin;
	}
}
