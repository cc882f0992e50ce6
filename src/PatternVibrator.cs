/*
 * Steps through a pattern of millisecond durations with a coroutine and can loop back to a chosen
 * index.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using GalvoNor;

public class PatternVibrator : BaseGameObject
{
	#region Attributes

	private long[] m_Pattern;
	private int m_Repeat;

	IEnumerator m_VibrationCoroutine;

	#endregion

	#region MonoBehaviour

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (m_VibrationCoroutine != null)
		{
			StopCoroutine(m_VibrationCoroutine);
		}
	}

	public void InitializeVibration(long[] pattern, int repeat)
	{
		m_Pattern = pattern;
		m_Repeat = repeat;

		// A new pattern replaces the running one.
		if (m_VibrationCoroutine != null)
		{
			StopCoroutine(m_VibrationCoroutine);
		}

		m_VibrationCoroutine = VibrationPattern();
		StartCoroutine(m_VibrationCoroutine);
	}

	/// <summary>
	/// For pattern {100, 200, 300} with repeat 1, it waits 0.1, 0.2 and 0.3 s, then repeats 0.2 and
	/// 0.3 s forever. A repeat below zero or past the end stops after one pass.
	/// </summary>
	private IEnumerator VibrationPattern()
	{
		int startIndex = 0;

		while (true)
		{
			for (int i = startIndex; i < m_Pattern.Length; i++)
			{
				yield return new WaitForSeconds((m_Pattern[i] / 1000f));
			}

			if (m_Repeat < 0 || m_Repeat >= m_Pattern.Length)
			{
				yield break;
			}
			startIndex = m_Repeat;
		}
	}
	#endregion
}
