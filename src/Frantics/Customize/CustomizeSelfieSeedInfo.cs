/*
 * Chooses an avatar index from 0 to 5 by summing the colour channels of a profile texture and
 * ranking red, green and blue. AnalyzeProfileImage fills the totals and calls AvatarToPick, then
 * returns the instance so that PickedAvatar can be read next. A debug string records each pick
 * along with running counts per index for this instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

// ============================================================
/// <summary>
/// A helper class for the selfie seed games:
/// Analyze character profile photo
/// - picked the most dominant color RGB
/// </summary>
// ============================================================
namespace Frantics.Customize
{
	public class CustomizeSelfieSeedInfo
	{
		private int m_pickedAnimal = 0;
		private string m_debugInfo;
		Vector4 m_ColorsTotal;

		// for debug
		int[] animalStatistics = new int[6];

		public string GetDebugInfo()
		{
			return m_debugInfo;
		}


		public CustomizeSelfieSeedInfo AnalyzeProfileImage(Texture2D texture)
		{
			if (texture == null)
			{
				// Without a texture the pick is random: int Range excludes 5, so the result is 0
				// to 4, and the totals, stats and debug text are not updated.
				m_pickedAnimal = UnityEngine.Random.Range(0, 5);
				return this;
			}

			m_ColorsTotal = new Vector4();

			for (int x = 0; x < texture.width; ++x)
			{

				for (int y = 0; y < texture.height; ++y)
				{

					// GetPixel needs a CPU-readable texture, and this visits every pixel, so the
					// cost grows with width times height.
					Color c = texture.GetPixel(x, y);

					bool skipThis = false;
					float lowerThresh = 0.004291f;

					// Setting skipThis to true marks the pixel as counted. The three ratios sum to
					// 1, so any pixel with a positive channel sum has one ratio of at least 1/3,
					// which is above the threshold. Only pixels with r+g+b of 0 fail, because 0/0
					// is NaN and every comparison with NaN is false.
					float colorTotal = (c.r + c.g + c.b);
					if ((skipThis == false) && (c.r / colorTotal) >= lowerThresh)
					{
						skipThis = true;
					}

					if ((skipThis == false) && (c.g / colorTotal) >= lowerThresh)
					{
						skipThis = true;
					}

					if ((skipThis == false) && (c.b / colorTotal) >= lowerThresh)
					{
						skipThis = true;
					}

					if (skipThis)
					{
						m_ColorsTotal.x += c.r;
						m_ColorsTotal.y += c.g;
						m_ColorsTotal.z += c.b;
						m_ColorsTotal.w += c.a;
					}
				}
			}

			AvatarToPick();

			return this;
		}

		public int PickedAvatar()
		{
			return m_pickedAnimal;
		}

		private int AvatarToPick()
		{
			string dominantColor = string.Empty;
			string then = string.Empty;

			// The three dominance tests use strict comparisons and are mutually exclusive. On a
			// tie for the top, such as red equal to green, none of them runs, dominantColor stays
			// empty and m_pickedAnimal keeps its previous value (0 on a new instance).
			if (m_ColorsTotal.x > m_ColorsTotal.y && m_ColorsTotal.x > m_ColorsTotal.z)
			{
				dominantColor = "red";

				// Red-dominant picks flip a coin between two rules: totals of (10, 4, 6) give 2
				// under the first rule (4 > 3) and 1 under the second (4 < 6).
				if (UnityEngine.Random.value < 0.5f)
				{
					if (m_ColorsTotal.y > m_ColorsTotal.z * 0.5f)
					{
						m_pickedAnimal = 2;
						then = "green";
					}
					else
					{
						m_pickedAnimal = 3;
						then = "blue";
					}
				}
				else
				{
					if (m_ColorsTotal.y > m_ColorsTotal.z)
					{
						m_pickedAnimal = 0;
						then = "green";
					}
					else
					{
						m_pickedAnimal = 1;
						then = "blue";
					}
				}
			}

			if (m_ColorsTotal.y > m_ColorsTotal.x && m_ColorsTotal.y > m_ColorsTotal.z)
			{
				dominantColor = "green";

				if (m_ColorsTotal.x > m_ColorsTotal.z)
				{
					m_pickedAnimal = 4;
					then = "red";
				}
				else
				{
					m_pickedAnimal = 5;
					then = "blue";
				}
			}

			if (m_ColorsTotal.z > m_ColorsTotal.y && m_ColorsTotal.z > m_ColorsTotal.x)
			{
				dominantColor = "blue";

				if (m_ColorsTotal.y > m_ColorsTotal.x)
				{
					m_pickedAnimal = 3;
					then = "green";
				}
				else
				{
					m_pickedAnimal = 2;
					then = "red";
				}
			}

			string animalName = string.Empty;
			// The names only feed the debug text; indices 4 and 5 share their names with 0 and 1.
			switch (m_pickedAnimal)
			{
			case 0:
				animalName = "Chicken";
				break;
			case 1:
				animalName = "Elephant";
				break;
			case 2:
				animalName = "Cow";
				break;
			case 3:
				animalName = "Elk";
				break;
			case 4:
				animalName = "Chicken";
				break;
			case 5:
				animalName = "Elephant";
				break;
			}
			// These counts accumulate across calls on the same instance.
			animalStatistics[m_pickedAnimal]++;

			m_debugInfo = m_pickedAnimal + " " + animalName + " Mostly " + dominantColor + " then " + then + " (" + m_ColorsTotal + ") Stats: [" + animalStatistics[0] + "," + animalStatistics[1] + "," + animalStatistics[2] + "," + animalStatistics[3] + "," + animalStatistics[4] + "," + animalStatistics[5] + "]";

			return m_pickedAnimal;
		}
	}
}
