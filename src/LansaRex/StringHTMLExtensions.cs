using System.Text;
using UnityEngine;

namespace LansaRex
{
	/// <summary>
	/// Rich-text helpers for TMP texts: capitals, colour and bold written as tags.
	/// </summary>
	public static class StringHTMLExtensions
	{
		#region Methods

		/// <summary>
		/// The text in capitals. With isHTML the text holds rich-text tags, and what is inside
		/// '&lt;' and '&gt;' is left as written (so "&lt;color=#ffcc00&gt;" keeps its value).
		/// </summary>
		public static string HTMLCapitalized(this string text, bool isHTML = false)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			if (!isHTML)
			{
				return text.ToUpperInvariant();
			}

			StringBuilder result = new StringBuilder(text.Length);
			bool insideTag = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '<')
				{
					insideTag = true;
				}
				else if (c == '>')
				{
					insideTag = false;
				}

				result.Append(insideTag ? c : char.ToUpperInvariant(c));
			}

			return result.ToString();
		}

		/// <summary>
		/// The text in the colour (its red, green and blue; alpha is left to the text).
		/// </summary>
		public static string HTMLColored(this string text, Color color)
		{
			return "<color=#" + ToHex(color.r) + ToHex(color.g) + ToHex(color.b) + ">" + text + "</color>";
		}

		public static string HTMLBold(this string text)
		{
			return "<b>" + text + "</b>";
		}

		private static string ToHex(float channel)
		{
			return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
		}

		#endregion // Methods
	}
}
