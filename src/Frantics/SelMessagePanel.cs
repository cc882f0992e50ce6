/*
 * Info panel with a header, a message, a tinted header backing image and an optional row of
 * difficulty indicators. Every SetMessage overload passes through the color variant, which hides
 * the difficulty row, and the overloads that take a difficulty then show it again. Visibility is
 * the CanvasGroup alpha, set to either 0 or 1.
 */
using UnityEngine;

using LansaRex;
using TMPro;
using UnityEngine.UI;

namespace Frantics
{
	public class SelMessagePanel : MonoBehaviour
	{
		public bool IsVisible
		{
			get
			{
				return this.GetComponent<CanvasGroup>().alpha > 0;
			}
			set
			{
				this.GetComponent<CanvasGroup>().alpha = value ? 1 : 0;
			}
		}

		[SerializeField]
		private TMP_Text m_HeaderText;
		[SerializeField]
		private TMP_Text m_MesssageText;
		[SerializeField]
		private GameObject m_DifficultyGroup;
		[SerializeField]
		private GameObject[] m_DifficultyIndicators;
		[SerializeField]
		private Color m_DefaultColor;

		public void SetMessage(string header, string message)
		{
			SetMessage(header, message, m_DefaultColor);
		}

		public void SetMessage(string header, string message, Color color)
		{
			m_HeaderText.SetNapText(header.HTMLCapitalized(true));
			m_MesssageText.SetNapText(message);
			// The tint goes on the Image of the header text's parent, not on the text itself.
			m_HeaderText.transform.parent.GetComponent<Image>().color = color;
			if (m_DifficultyGroup != null)
				m_DifficultyGroup.SetActive(false);
		}

		public void SetMessage(string header, string message, int difficulty)
		{
			SetMessage(header, message);
			SetDifficulty(difficulty);
		}

		public void SetMessage(string header, string message, Color color, int difficulty)
		{
			SetMessage(header, message, color);
			SetDifficulty(difficulty);
		}

		private void SetDifficulty(int difficulty)
		{
			if (m_DifficultyGroup != null)
			{
				m_DifficultyGroup.SetActive(true);
				// Difficulty is 1-based. With difficulty 3 and five indicators, indices 0 to 2
				// light up (three of them); a value of 0 or less lights none.
				difficulty--;

				for (int i = 0; i < m_DifficultyIndicators.Length; ++i)
				{
					m_DifficultyIndicators[i].SetActive(i <= difficulty);
				}
			}
		}
	}
}
