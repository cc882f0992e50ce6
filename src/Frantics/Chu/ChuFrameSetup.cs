/*
 * Places one side of a box-shaped border at Start, sizing its collider from the rule bounds.
 * Example with PlayerLocalXBound 5 and PlayerLocalYBound 3: TOP sits at y 4 with size (12, 2, 15),
 * so its inner face lies exactly on y 3. LEFT sits at x −6.5 with size (2, 12, 15), leaving its
 * inner face 0.5 beyond the X bound. Every side is 15 deep on Z.
 */
using UnityEngine;

namespace Frantics.Chu
{
	public class ChuFrameSetup : MonoBehaviour
	{
		private enum ChuFramePosition
		{
			TOP,
			BOTTOM,
			LEFT,
			RIGHT,
		}

		[SerializeField]
		private ChuFramePosition m_FramePosition;
		[SerializeField]
		private BoxCollider m_Collider;

		private void Start()
		{
			switch (m_FramePosition)
			{
				case ChuFramePosition.TOP:
					transform.localPosition = new Vector3(0.0f, ChuRules.Instance.PlayerLocalYBound + 1f, 0f);
					m_Collider.size = new Vector3(ChuRules.Instance.PlayerLocalXBound * 2f + 2f, 2f, 15.0f);
					break;
				case ChuFramePosition.BOTTOM:
					transform.localPosition = new Vector3(0.0f, -ChuRules.Instance.PlayerLocalYBound - 1f, 0f);
					m_Collider.size = new Vector3(ChuRules.Instance.PlayerLocalXBound * 2f + 2f, 2f, 15.0f);
					break;
				case ChuFramePosition.LEFT:
					transform.localPosition = new Vector3(-ChuRules.Instance.PlayerLocalXBound - 1.5f, 0.0f, 0f);
					m_Collider.size = new Vector3(2f, ChuRules.Instance.PlayerLocalYBound * 4f, 15.0f);
					break;
				case ChuFramePosition.RIGHT:
					transform.localPosition = new Vector3(ChuRules.Instance.PlayerLocalXBound + 1.5f, 0.0f, 0f);
					m_Collider.size = new Vector3(2f, ChuRules.Instance.PlayerLocalYBound * 4f, 15.0f);
					break;
			}
		}
	}
}
