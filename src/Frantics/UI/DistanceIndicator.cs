/*
 * Places a moving indicator, and any number of marker icons, along one of two meters by a value
 * from 0 to 1. The style picks the vertical right meter or the horizontal bottom meter, and which
 * end icon counts as 0. GetUIPosition interpolates between those end icons' anchored positions for
 * both the indicator and the markers. The last indicator value is kept so that a style change can
 * place the indicator on the newly shown meter.
 */
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UI
{
public class DistanceIndicator : BaseGameObject
{
	public enum IndicatorStyle
	{
		RIGHT_START_BOTTOM,
		RIGHT_START_TOP,
		BOTTOM_START_LEFT
	}

	[Header("RightIndicator")]
	[SerializeField]
	private GameObject m_RightMeterParent;
	[SerializeField]
	private RectTransform m_TopIcon;
	[SerializeField]
	private RectTransform m_BottomIcon;

	// Moves
	[SerializeField]
	private RectTransform m_RightIndicator;

	[Header("BottomIndicator")]
	[SerializeField]
	private GameObject m_BottomMeterParent;
	[SerializeField]
	private RectTransform m_LeftIcon;
	[SerializeField]
	private RectTransform m_RightIcon;

	// Moves
	[SerializeField]
	private RectTransform m_BottomIndicator;

    [Header("Common")]
	[SerializeField]
	private GameObject m_MarkerTemplate;
	/// <summary>
	/// Holds only the clones made by AddMarkerIcon; the template is never added, so ClearAllMarkers
	/// leaves it in place.
	/// </summary>
	private List<GameObject> m_Markers = new List<GameObject>();

	private float m_CurrentIndicatorPosition;
	private RectTransform m_CurrentIndicator; 
	private IndicatorStyle m_CurrentStyle;


	protected override void Awake()
	{
		base.Awake();

		// Starts on the right meter, which matches the default RIGHT_START_BOTTOM style, before
		// the first position is set.
		m_CurrentIndicator = m_RightIndicator;

		SetIndicatorPosition(0f);
	}

	protected override void Start()
	{
		base.Start();
	}

	public void AddMarkerIcon(Sprite icon, float normalisedVal)
	{
		// Markers are placed once, with the style active at creation, and do not follow later
		// style changes.
		GameObject newMarker = Instantiate(m_MarkerTemplate, m_MarkerTemplate.transform.parent);
		m_Markers.Add(newMarker);

		Image img = newMarker.GetComponent<Image>();
		img.SetImageToSpriteFromAtlas(icon);
		img.SetNativeSize();
		img.color = Color.white;

		RectTransform tr = newMarker.GetComponent<RectTransform>();
        tr.anchoredPosition = GetUIPosition(normalisedVal);

		newMarker.SetActive(true);
	}

	public void ClearAllMarkers()
	{
		m_Markers.ForEach(m => Destroy(m));

		m_Markers.Clear();
	}

    public void SetIconImages(Sprite top = null, Sprite bottom = null, Sprite left = null, Sprite right = null)
	{
		if(top != null)
		{
			Image img = m_TopIcon.GetComponent<Image>();
	        img.SetImageToSpriteFromAtlas(top);
	        img.SetNativeSize();
	        img.color = Color.white;
		}

		if(bottom != null)
		{
			Image img = m_BottomIcon.GetComponent<Image>();
	        img.SetImageToSpriteFromAtlas(bottom);
	        img.SetNativeSize();
	        img.color = Color.white;
		}

		if(left != null)
		{
			Image img = m_LeftIcon.GetComponent<Image>();
	        img.SetImageToSpriteFromAtlas(left);
	        img.SetNativeSize();
	        img.color = Color.white;
		}

		if(right != null)
		{
			Image img = m_RightIcon.GetComponent<Image>();
	        img.SetImageToSpriteFromAtlas(right);
	        img.SetNativeSize();
	        img.color = Color.white;
		}
	}

	public void SetIndicatorStyle(IndicatorStyle style)
	{
		m_CurrentStyle = style;

		switch(style)
		{
			case IndicatorStyle.BOTTOM_START_LEFT:
				m_RightMeterParent.SetActive(false);
				m_BottomMeterParent.SetActive(true);
				m_CurrentIndicator = m_BottomIndicator;
				break;

			case IndicatorStyle.RIGHT_START_TOP:
			case IndicatorStyle.RIGHT_START_BOTTOM:
				m_RightMeterParent.SetActive(true);
				m_BottomMeterParent.SetActive(false);
				m_CurrentIndicator = m_RightIndicator;
				break;
		}

		// Reapplies the stored value, so the indicator lands at the same fraction on the newly
		// shown meter.
		SetIndicatorPosition(m_CurrentIndicatorPosition);
	}
	
	public void SetIndicatorPosition(float normalisedVal)
	{
		m_CurrentIndicatorPosition = normalisedVal;
		m_CurrentIndicator.anchoredPosition = GetUIPosition(normalisedVal);
	}

	public Vector2 GetUIPosition(float normalisedVal)
	{
		RectTransform lowTransform = m_BottomIcon;
		RectTransform highTransform = m_TopIcon;

		switch(m_CurrentStyle)
		{
			case IndicatorStyle.RIGHT_START_BOTTOM:
				lowTransform = m_BottomIcon;
				highTransform = m_TopIcon;
				break;

			case IndicatorStyle.RIGHT_START_TOP:
				lowTransform = m_TopIcon;
				highTransform = m_BottomIcon;
				break;

			case IndicatorStyle.BOTTOM_START_LEFT:
				lowTransform = m_LeftIcon;
				highTransform = m_RightIcon;
				break;
		}

		// For the right meter only y is interpolated and x is kept from the current indicator.
		// For the bottom meter only x is interpolated and y is kept from the current indicator.
		Vector2 pos = m_CurrentIndicator.anchoredPosition;

		// Clamping pins out-of-range values to an end icon. With the bottom icon at y -100 and the
		// top at 100, 0.25 gives y -50; RIGHT_START_TOP swaps the ends, so 0.25 gives 50.
		if(m_CurrentStyle == IndicatorStyle.BOTTOM_START_LEFT)
			pos.x = lowTransform.anchoredPosition.x + (highTransform.anchoredPosition.x - lowTransform.anchoredPosition.x) * Mathf.Clamp01(normalisedVal);
		else
			pos.y = lowTransform.anchoredPosition.y + (highTransform.anchoredPosition.y - lowTransform.anchoredPosition.y) * Mathf.Clamp01(normalisedVal);

		return pos;
	}
}
}
