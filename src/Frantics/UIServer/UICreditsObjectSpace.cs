/*
 * Scales its own height by the data column read as a number, so "2" turns a 20-unit spacer into
 * 40; an unparsable value leaves the height unchanged.
 */
using TMPro;

using UnityEngine;

using GalvoNor;

namespace Frantics.UIServer
{
    public class UICreditsObjectSpace : UICreditsObject
    {
        [SerializeField] private RectTransform m_Space;

		public override void Init()
		{
			base.Init();

			float size = 1f;
			if (float.TryParse(data, out size) == false)
			{
				size = 1f; 
				Debug.Log("Fail to parse space size");
			}

			if (!m_Space)
				m_Space = GetComponent<RectTransform>();
			if (m_Space)
			    m_Space.sizeDelta = new Vector2(m_Space.sizeDelta.x, m_Space.sizeDelta.y * size);
		}
	}
}
