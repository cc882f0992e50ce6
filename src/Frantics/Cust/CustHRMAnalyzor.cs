/*
 * Drives a heart-rate and gyro readout. The heart image pulses through an animation curve at the
 * given beats per minute, and two rows of images scroll sideways by a normalized value, wrapping
 * so they form an endless strip. The gyro pivot also rotates between the min and max angles.
 * SetHeartValue adds Time.deltaTime on each call, so it is meant to be called once per frame;
 * Reset restarts the pulse phase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Frantics.Cust
{
	public class CustHRMAnalyzor : MonoBehaviour
	{
		[SerializeField]
		private AnimationCurve m_HeartRateScaling;

		[SerializeField]
		private Image m_HeartImg;

		[SerializeField]
		private List<Image> m_HeartScaleImgs;

		[SerializeField]
		private RectTransform m_GyroPivot;

		[SerializeField]
		private List<Image> m_GyroScaleImgs;

		[SerializeField]
		private TMP_Text m_StateText;
		
		[SerializeField]
		private string[] m_StateStrings;
		
		[SerializeField]
		private float m_MinAngle = -80f;
		[SerializeField]
		private float m_MaxAngle = 80f;

		private float m_Frequency;
		private float m_HeartRateCounter;

		private float m_HeartRateTime ;
		private float m_StartScaleOfHeart;

		[SerializeField]
		private float DBG_HeartTestVal;
		
		[SerializeField]
		private float DBG_GyroTestVal;

		private void Awake()
		{
			// Captured once, so the pulse scales relative to the heart's authored size.
			m_StartScaleOfHeart = m_HeartImg.transform.localScale.x;
		}

		public void Reset()
		{
			m_HeartRateTime = 0f;
			m_HeartRateCounter = 0f;
		}
		
		public void SetHeartValue(float heartVal, float heartRate)
		{
			if ( m_HeartScaleImgs.Count == 0 )
			{
				return;
			}
			// A heart rate of -1 skips the pulse but still scrolls the strip.
			if ( heartRate != -1 )
			{
				// Seconds per beat; for example, 120 BPM gives 0.5 s.
				m_Frequency = 60f / heartRate;

				m_HeartRateCounter += Time.deltaTime;
				// Phase in 0–1. Example: a counter of 1.3 s with 0.5 s beats gives 0.3 / 0.5 =
				// 0.6.
				m_HeartRateTime = ( m_HeartRateCounter % m_Frequency ) / m_Frequency;

				m_HeartImg.rectTransform.localScale = Vector3.one * m_HeartRateScaling.Evaluate(m_HeartRateTime) * m_StartScaleOfHeart;
			}

		    float imageWidth = m_HeartScaleImgs[0].rectTransform.sizeDelta.x;

            float numImagesFloat = (float)m_HeartScaleImgs.Count;
		    heartVal *= numImagesFloat;

			for ( int i = 0; i < m_HeartScaleImgs.Count; i++ )
			{
				Image img = m_HeartScaleImgs[i];
				Vector2 pos = img.rectTransform.anchoredPosition;

				// Example: 4 images of width 100 at value 0 sit at -150, -50, 50 and 150. A value
				// of 0.25 scales to 1 and shifts them to -50, 50, 150 and 250; 250 is more than
				// 200, so the last image wraps to -150.
				pos.x = imageWidth * (i + heartVal) - numImagesFloat * imageWidth / 2f + 0.5f * imageWidth;

				if ( pos.x > numImagesFloat * imageWidth / 2f )
				{
					pos.x -= numImagesFloat * imageWidth;
				}

				img.rectTransform.anchoredPosition = pos;
			}
		}

		public void SetGyroValue(float gyroVal)
		{
			if ( m_GyroScaleImgs.Count == 0 )
			{
				return;
			}

            // Quaternion.Lerp clamps t to 0–1; a value of 0.5 gives 0° with the default ±80°
            // range.
            m_GyroPivot.localRotation = Quaternion.Lerp(Quaternion.Euler(0,0,m_MinAngle), Quaternion.Euler(0,0,m_MaxAngle), gyroVal);

			float imageWidth = m_GyroScaleImgs[0].rectTransform.sizeDelta.x;
			float numImagesFloat = (float)m_GyroScaleImgs.Count;
			// Scrolls the same way as the heart strip: a value of 1 shifts the strip by its full
			// width.
			gyroVal *= numImagesFloat;

			for (int i = 0; i < m_GyroScaleImgs.Count; i++)
			{
				Image img = m_GyroScaleImgs[i];
				Vector2 pos = img.rectTransform.anchoredPosition;

				pos.x = imageWidth * (i + gyroVal) - numImagesFloat * imageWidth / 2f + 0.5f * imageWidth;

				if(pos.x > numImagesFloat * imageWidth / 2f)
				{
					pos.x -= numImagesFloat * imageWidth;
				}

				img.rectTransform.anchoredPosition = pos;
			}
		}
	}
}
