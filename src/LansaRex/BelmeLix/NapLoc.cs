using System;
using System.Collections.Generic;
using System.Text;
using GalvoNor;
using UnityEngine;

namespace LansaRex.BelmeLix
{
	/// <summary>
	/// The text tables and the current language. Each language's table is the JSON text asset
	/// "Localization/&lt;code&gt;" in Resources; "Localization/Languages" lists the languages that
	/// have a table, the default language and the fallbacks. A key is looked up in the current
	/// language, then along its fallbacks (FallbackLanguage), then in the default language; a key
	/// found nowhere stands for itself.
	/// The language at start is the first of the system's preferred languages (NapLocale) that is
	/// supported, by full code or by its language part ("es" picks "es-es"), else the default.
	/// Setting CurrentLangCode switches language and raises LanguageChangedEvent.
	/// </summary>
	public class NapLoc
	{
		#region Types

		/// <summary>
		/// Raised with the top-level LanguageChangedEvent on each switch, for listeners that name
		/// the event through NapLoc.
		/// </summary>
		public class LanguageChangedEvent : global::LansaRex.BelmeLix.LanguageChangedEvent
		{
		}

		/// <summary>
		/// The contents of "Localization/Languages".
		/// </summary>
		[Serializable]
		public class LanguageSettings
		{
			public string DefaultLangCode = DEFAULT_LANG_CODE;
			public List<string> LangCodes = new List<string>();
			public List<FallbackLanguage> FallbackLanguages = new List<FallbackLanguage>();
		}

		/// <summary>
		/// One entry of a language's table. TEXT terms are display text; BUNDLE_NAME terms name an
		/// asset bundle in the folder given to LoadAssetBundles. Both are returned as written.
		/// </summary>
		[Serializable]
		public class Term
		{
			public string Key;
			public string Text;
			public BelmeLixTermType Type;
		}

		/// <summary>
		/// The contents of a language's table.
		/// </summary>
		[Serializable]
		public class TermTable
		{
			public List<Term> Terms = new List<Term>();
		}

		#endregion // Types

		#region Constants

		public const string DEFAULT_LANG_CODE = "en-gb";
		public const string RESOURCES_FOLDER = "Localization/";
		public const string SETTINGS_ASSET = "Languages";

		#endregion // Constants

		#region Variables

		private static NapLoc s_Instance;

		private LanguageSettings m_Settings;
		private string m_CurrentLangCode;
		private string m_AssetBundlesPath = string.Empty;
		private readonly Dictionary<string, Dictionary<string, string>> m_Tables = new Dictionary<string, Dictionary<string, string>>();
		private readonly HashSet<string> m_ReportedMissingKeys = new HashSet<string>();

		/// <summary>
		/// Missing keys are logged once each and shown as #KEY#.
		/// </summary>
		public bool DebugMode;

		/// <summary>
		/// Every localized text is shown twice, to check that layouts hold long translations.
		/// </summary>
		public bool DebugLongTextMode;

		#endregion // Variables

		#region Getters/Setters

		/// <summary>
		/// Created on first use; the language is chosen then.
		/// </summary>
		public static NapLoc Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new NapLoc();
				}
				return s_Instance;
			}
		}

		/// <summary>
		/// The current language as a lower-case code ("en-gb"). Setting a different code switches
		/// language: TextLocalizers relocalise, and later lookups use the new table. A code without
		/// a table is kept, and its texts come from its fallbacks.
		/// </summary>
		public string CurrentLangCode
		{
			get { return m_CurrentLangCode; }
			set
			{
				string code = NapLocale.NormalizeCode(value);
				if (string.IsNullOrEmpty(code))
				{
					code = m_Settings.DefaultLangCode;
				}

				if (code == m_CurrentLangCode)
				{
					return;
				}

				string previous = m_CurrentLangCode;
				m_CurrentLangCode = code;
				D.CoreLog("NapLoc: language changed from " + previous + " to " + code);

				KNEvents.Instance.Raise(new global::LansaRex.BelmeLix.LanguageChangedEvent { From = previous, To = code });
				KNEvents.Instance.Raise(new LanguageChangedEvent { From = previous, To = code });
			}
		}

		/// <summary>
		/// Arabic ("ar", "ar-ar", ...) is written right to left.
		/// </summary>
		public bool IsArabic
		{
			get { return m_CurrentLangCode == "ar" || m_CurrentLangCode.StartsWith("ar-", StringComparison.Ordinal); }
		}

		/// <summary>
		/// The system's preferred languages, most preferred first.
		/// </summary>
		public IEnumerable<string> PreferredLocales
		{
			get { return NapLocale.GetPreferredLangCodes(); }
		}

		#endregion // Getters/Setters

		#region Constructors

		private NapLoc()
		{
			m_Settings = LoadSettings();
			m_CurrentLangCode = ChooseStartLanguage(NapLocale.GetPreferredLangCodes());
			D.CoreLog("NapLoc: language " + m_CurrentLangCode + " (system prefers: " + string.Join(",", NapLocale.GetPreferredLangCodes().ToArray()) + ")");
		}

		#endregion // Constructors

		#region Methods

		/// <summary>
		/// Keeps the folder that holds the localized asset bundles (named by BUNDLE_NAME terms).
		/// </summary>
		public void LoadAssetBundles(string path)
		{
			m_AssetBundlesPath = path ?? string.Empty;
			D.CoreLog("NapLoc: asset bundles folder " + m_AssetBundlesPath);
		}

		/// <summary>
		/// The text of key in the current language or along its fallbacks; null when no table has it.
		/// </summary>
		public string GetText(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return null;
			}

			List<string> chain = GetLookupChain(m_CurrentLangCode);
			for (int i = 0; i < chain.Count; i++)
			{
				string text;
				if (GetTable(chain[i]).TryGetValue(key, out text))
				{
					return text;
				}
			}

			return null;
		}

		/// <summary>
		/// The key's text in the current language with the arguments in its placeholders, the
		/// debug modes applied. A key that no table has is used as the text itself.
		/// </summary>
		public string Localize(string key, object[] args)
		{
			if (string.IsNullOrEmpty(key))
			{
				return key;
			}

			string text = GetText(key);
			if (text == null)
			{
				if (DebugMode)
				{
					if (m_ReportedMissingKeys.Add(m_CurrentLangCode + "/" + key))
					{
						D.CoreWarning("NapLoc: no text for '" + key + "' in " + m_CurrentLangCode);
					}
					text = "#" + key + "#";
				}
				else
				{
					text = key;
				}
			}

			text = FillPlaceholders(text, args);

			if (DebugLongTextMode)
			{
				text = text + " " + text;
			}

			return text;
		}

		/// <summary>
		/// A clock text: "1:05", or "01:05" with padMinutes. In Arabic the digits are Arabic-Indic
		/// and the text is kept left to right.
		/// </summary>
		public string GetLocalizedTimer(int minutes, int seconds, bool padMinutes)
		{
			string text = (padMinutes ? minutes.ToString("00") : minutes.ToString()) + ":" + seconds.ToString("00");

			if (IsArabic)
			{
				StringBuilder arabic = new StringBuilder("\u200E");
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					arabic.Append(c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c);
				}
				text = arabic.ToString();
			}

			return text;
		}

		/// <summary>
		/// Numbered placeholders ({0}, {1}, ...) take the argument of that index. A text without
		/// numbered placeholders takes the arguments in its named ones ({LeftPlayer}) in the order
		/// they first appear. Placeholders without an argument stay as written.
		/// </summary>
		public static string FillPlaceholders(string text, object[] args)
		{
			if (string.IsNullOrEmpty(text) || args == null || args.Length == 0)
			{
				return text;
			}

			bool numbered = false;
			List<string> names = new List<string>();
			int index = 0;
			string name;
			while ((index = NextPlaceholder(text, index, out name)) >= 0)
			{
				int number;
				if (int.TryParse(name, out number))
				{
					numbered = true;
				}
				else if (!names.Contains(name))
				{
					names.Add(name);
				}
				index += name.Length + 2;
			}

			StringBuilder result = new StringBuilder();
			int copied = 0;
			index = 0;
			while ((index = NextPlaceholder(text, index, out name)) >= 0)
			{
				int argIndex;
				if (numbered)
				{
					if (!int.TryParse(name, out argIndex))
					{
						argIndex = -1;
					}
				}
				else
				{
					argIndex = names.IndexOf(name);
				}

				if (argIndex >= 0 && argIndex < args.Length)
				{
					result.Append(text, copied, index - copied);
					result.Append(Convert.ToString(args[argIndex], System.Globalization.CultureInfo.InvariantCulture));
					copied = index + name.Length + 2;
				}
				index += name.Length + 2;
			}
			result.Append(text, copied, text.Length - copied);

			return result.ToString();
		}

		/// <summary>
		/// The start of the next "{name}" at or after start (name: letters, digits, '_'), or -1.
		/// </summary>
		private static int NextPlaceholder(string text, int start, out string name)
		{
			name = null;
			for (int open = text.IndexOf('{', start); open >= 0; open = text.IndexOf('{', open + 1))
			{
				int close = open + 1;
				while (close < text.Length && (char.IsLetterOrDigit(text[close]) || text[close] == '_'))
				{
					close++;
				}

				if (close < text.Length && text[close] == '}' && close > open + 1)
				{
					name = text.Substring(open + 1, close - open - 1);
					return open;
				}
			}
			return -1;
		}

		/// <summary>
		/// The language, its fallbacks in order, then the default language; each once.
		/// </summary>
		private List<string> GetLookupChain(string langCode)
		{
			List<string> chain = new List<string>();
			string code = langCode;
			while (!string.IsNullOrEmpty(code) && !chain.Contains(code))
			{
				chain.Add(code);
				code = GetFallback(code);
			}

			if (!chain.Contains(m_Settings.DefaultLangCode))
			{
				chain.Add(m_Settings.DefaultLangCode);
			}

			return chain;
		}

		private string GetFallback(string langCode)
		{
			FallbackLanguage fallback = m_Settings.FallbackLanguages.Find(f => NapLocale.NormalizeCode(f.ISOCode) == langCode);
			return fallback != null ? NapLocale.NormalizeCode(fallback.FallbackISOCode) : null;
		}

		/// <summary>
		/// A language's table, loaded on first use; empty when the language has none.
		/// </summary>
		private Dictionary<string, string> GetTable(string langCode)
		{
			Dictionary<string, string> table;
			if (m_Tables.TryGetValue(langCode, out table))
			{
				return table;
			}

			table = new Dictionary<string, string>();
			m_Tables.Add(langCode, table);

			if (!m_Settings.LangCodes.Contains(langCode))
			{
				return table;
			}

			TextAsset asset = Resources.Load<TextAsset>(RESOURCES_FOLDER + langCode);
			if (asset == null)
			{
				D.CoreError("NapLoc: no text table at Resources/" + RESOURCES_FOLDER + langCode);
				return table;
			}

			TermTable terms = JsonUtility.FromJson<TermTable>(asset.text);
			for (int i = 0; i < terms.Terms.Count; i++)
			{
				Term term = terms.Terms[i];
				if (!string.IsNullOrEmpty(term.Key))
				{
					table[term.Key] = term.Text ?? string.Empty;
				}
			}

			return table;
		}

		private static LanguageSettings LoadSettings()
		{
			LanguageSettings settings;
			TextAsset asset = Resources.Load<TextAsset>(RESOURCES_FOLDER + SETTINGS_ASSET);
			if (asset != null)
			{
				settings = JsonUtility.FromJson<LanguageSettings>(asset.text);
			}
			else
			{
				D.CoreError("NapLoc: no language settings at Resources/" + RESOURCES_FOLDER + SETTINGS_ASSET);
				settings = new LanguageSettings();
			}

			settings.DefaultLangCode = NapLocale.NormalizeCode(settings.DefaultLangCode);
			if (string.IsNullOrEmpty(settings.DefaultLangCode))
			{
				settings.DefaultLangCode = DEFAULT_LANG_CODE;
			}

			for (int i = 0; i < settings.LangCodes.Count; i++)
			{
				settings.LangCodes[i] = NapLocale.NormalizeCode(settings.LangCodes[i]);
			}

			return settings;
		}

		/// <summary>
		/// The first preferred code that has a table or a fallback; else the first supported code
		/// of a preferred code's language part; else the default language.
		/// </summary>
		private string ChooseStartLanguage(List<string> preferred)
		{
			for (int i = 0; i < preferred.Count; i++)
			{
				if (m_Settings.LangCodes.Contains(preferred[i]) || GetFallback(preferred[i]) != null)
				{
					return preferred[i];
				}
			}

			for (int i = 0; i < preferred.Count; i++)
			{
				string language = preferred[i].Split('-')[0];
				string match = m_Settings.LangCodes.Find(c => c == language || c.StartsWith(language + "-", StringComparison.Ordinal));
				if (match != null)
				{
					return match;
				}
			}

			return m_Settings.DefaultLangCode;
		}

		#endregion // Methods
	}
}
