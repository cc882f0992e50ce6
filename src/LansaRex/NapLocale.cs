using System;
using System.Collections.Generic;
using System.Globalization;

namespace LansaRex
{
	/// <summary>
	/// The languages the device's user prefers, most preferred first, as lower-case codes
	/// ("es-es", "en"). On a desktop system these come from the POSIX locale settings
	/// (LANGUAGE, a colon-separated list, then LC_ALL, LC_MESSAGES and LANG), then from the
	/// process's UI culture. "C" and "POSIX" name no language and are skipped.
	/// </summary>
	public static class NapLocale
	{
		#region Variables

		private static readonly string[] s_LocaleVariables = { "LANGUAGE", "LC_ALL", "LC_MESSAGES", "LANG" };

		#endregion // Variables

		#region Methods

		/// <summary>
		/// Read again on every call, so a changed setting shows at the next call. Each code appears
		/// once; the list is empty when the system names no language.
		/// </summary>
		public static List<string> GetPreferredLangCodes()
		{
			List<string> codes = new List<string>();

			for (int i = 0; i < s_LocaleVariables.Length; i++)
			{
				string value = Environment.GetEnvironmentVariable(s_LocaleVariables[i]);
				if (string.IsNullOrEmpty(value))
				{
					continue;
				}

				string[] entries = value.Split(':');
				for (int j = 0; j < entries.Length; j++)
				{
					AddCode(codes, entries[j]);
				}
			}

			AddCode(codes, CultureInfo.CurrentUICulture.Name);

			return codes;
		}

		/// <summary>
		/// "es_ES.UTF-8@euro" becomes "es-es"; an empty entry, "C" or "POSIX" adds nothing.
		/// </summary>
		private static void AddCode(List<string> codes, string locale)
		{
			string code = NormalizeCode(locale);
			if (string.IsNullOrEmpty(code) || code == "c" || code == "posix" || codes.Contains(code))
			{
				return;
			}

			codes.Add(code);
		}

		/// <summary>
		/// Lower case, '-' between language and region, without encoding or modifier.
		/// </summary>
		public static string NormalizeCode(string locale)
		{
			if (string.IsNullOrEmpty(locale))
			{
				return string.Empty;
			}

			string code = locale.Trim();

			int cut = code.IndexOfAny(new[] { '.', '@' });
			if (cut >= 0)
			{
				code = code.Substring(0, cut);
			}

			return code.Replace('_', '-').ToLowerInvariant();
		}

		#endregion // Methods
	}
}
