using LansaRex;
using LansaRex.BelmeLix;
using TMPro;

/// <summary>
/// Localisation helpers on strings and TMP texts, through NapLoc.
/// </summary>
public static class NapLocStringExtensions
{
	#region Constants

	// Left-to-right embedding and its end: keeps a Latin run in order inside right-to-left text.
	private const char LEFT_TO_RIGHT_EMBEDDING = '\u202A';
	private const char POP_DIRECTIONAL_FORMATTING = '\u202C';

	#endregion // Constants

	#region Methods

	/// <summary>
	/// The key's text in the current language, with args in its placeholders ({0}, {1}, ...). A
	/// key that no table has is used as the text itself, so plain text passes through.
	/// </summary>
	public static string NapLocalized(this string key, params object[] args)
	{
		return NapLoc.Instance.Localize(key, args);
	}

	/// <summary>
	/// NapLocalized in capitals; rich-text tags are left as written.
	/// </summary>
	public static string NapLocalizedUpper(this string key, params object[] args)
	{
		return key.NapLocalized(args).HTMLCapitalized(true);
	}

	/// <summary>
	/// In Arabic, keeps an English (left-to-right) text in its order inside the right-to-left
	/// line; other languages get it unchanged.
	/// </summary>
	public static string NapEnglishRTLFixed(this string text)
	{
		if (string.IsNullOrEmpty(text) || !NapLoc.Instance.IsArabic)
		{
			return text;
		}

		return LEFT_TO_RIGHT_EMBEDDING + text + POP_DIRECTIONAL_FORMATTING;
	}

	/// <summary>
	/// NapEnglishRTLFixed for a player's name: a name written in Arabic letters is already
	/// right to left and is left unchanged.
	/// </summary>
	public static string NapEnglishRTLNameFixed(this string name)
	{
		if (string.IsNullOrEmpty(name) || !NapLoc.Instance.IsArabic || ContainsArabic(name))
		{
			return name;
		}

		return name.NapEnglishRTLFixed();
	}

	/// <summary>Shows text that code made on a text input field (the player edits it from there).</summary>
	public static void SetNapText(this TMP_InputField inputField, string text)
	{
		inputField.text = text;
	}

	/// <summary>
	/// Shows text that code made (already localized) on a TMP text: in Arabic it is shaped and the
	/// text set right to left. A TextLocalizer on the same object stops replacing the text with its
	/// key's translation, so a language change keeps what the code set.
	/// </summary>
	public static void SetNapText(this TMP_Text textComponent, string text)
	{
		TextLocalizer localizer = textComponent.GetComponent<TextLocalizer>();
		if (localizer != null)
		{
			localizer.ShouldLocalizeText = false;
		}

		bool isArabic = NapLoc.Instance.IsArabic;
		if (isArabic && !string.IsNullOrEmpty(text))
		{
			text = EasyAlphabetArabic.EasyArabicCore.CorrectTextMeshPro(text, applyForceLTR: true);
		}

		textComponent.text = text;

		if (textComponent.isRightToLeftText != isArabic)
		{
			textComponent.isRightToLeftText = isArabic;
		}
	}

	private static bool ContainsArabic(string text)
	{
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if ((c >= '\u0600' && c <= '\u06FF') || (c >= '\u0750' && c <= '\u077F') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF'))
			{
				return true;
			}
		}
		return false;
	}

	#endregion // Methods
}
