/*
 * Treats whatever text the TMP component holds at Awake as a localization key and replaces it with
 * the translated string. For each update it also swaps the font asset and material through
 * FontManager, looked up by the original material name, and applies any per-language size
 * override. It then applies Arabic shaping, right-to-left, spacing resets and optional
 * capitalization. UpdateText runs in Awake, again on every LanguageChangedEvent, and from
 * RefreshText when the displayed text no longer matches what UpdateText last wrote. Awake must
 * capture the key and default spacings before the first UpdateText, because that call overwrites
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace LansaRex.BelmeLix
{
	/// <summary>
	/// Localize a Text component
	/// </summary>
	[RequireComponent(typeof(TMP_Text))]
	public class TextLocalizer : GalvoNor.BaseGameObject
	{
		private TMP_Text 	m_Text;
		/// <summary>
		/// The key is the authored text read in Awake. Later updates always translate this value,
		/// never the text currently shown.
		/// </summary>
		private string 		m_LocKey;
        /// <summary>
        /// Set once, on the first UpdateText, before any font swap. Later lookups therefore still
        /// use the authored material name and not the swapped material's name.
        /// </summary>
        private string      m_OrigFontMatName;

        [SerializeField]
        private bool        m_HTMLCapitalization;

        [System.Serializable]
		public class OverrideSizeForLang
		{
			/// <summary>
			/// Matched by exact string equality against NapLoc.Instance.CurrentLangCode, so letter
			/// case must agree.
			/// </summary>
			public string 	Lang;
			public float 	Size;
		}

		[SerializeField]
		private bool 	m_ShouldLocalizeText 	= true;

		public bool ShouldLocalizeText			{ get{ return m_ShouldLocalizeText; } 	set{ m_ShouldLocalizeText = value; } }

		[SerializeField]
		private bool 	m_ShouldFormatText 		= true;

		/// <summary>
		/// The serialized -1 is replaced in Awake by the component's own fontSizeMax.
		/// </summary>
		[SerializeField]
		private float 	m_MaxSizeAtStart 		= -1;

		private float 	m_DefaultCharacterSpacing;
		private float 	m_DefaultLineSpacing;
		
		[SerializeField]
		private List<OverrideSizeForLang> 	m_OverrideSizes;
		/// <summary>
		/// Holds the final text from the last UpdateText, so RefreshText can tell whether something
		/// else has changed the text since then.
		/// </summary>
		private string						m_LastText = string.Empty;

		protected override void Awake()
		{
			base.Awake();
			
			m_Text 					= GetComponent<TMP_Text>();
			// Read before UpdateText, which overwrites the text on the component.
			m_LocKey 				= m_Text.text;
			m_MaxSizeAtStart		= m_Text.fontSizeMax;
			m_DefaultCharacterSpacing = m_Text.characterSpacing;
			m_DefaultLineSpacing 	= m_Text.lineSpacing;
			
			UpdateText();
			GalvoNor.KNEvents.Instance.AddListener<LanguageChangedEvent>( OnLanguageChanged );
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			GalvoNor.KNEvents.Instance.RemoveListener<LanguageChangedEvent>( OnLanguageChanged );
		}

		private void OnLanguageChanged( LanguageChangedEvent e )
		{
			UpdateText();
		}

		public void RefreshText()
		{
			// A rerun with localization enabled translates m_LocKey again, so any text written
			// from outside is replaced rather than translated.
			if ( m_Text != null && m_Text.text != m_LastText )
			{
				UpdateText();
			}
		}

		private void UpdateText()
		{
            if( string.IsNullOrEmpty( m_OrigFontMatName ) )
            {
                m_OrigFontMatName   = m_Text.fontSharedMaterial.name;
            }
			
			if ( global::Frantics.Core.FontManager.Instance )
			{
				LanguageFontConfig fontConfig = global::Frantics.Core.FontManager.Instance.GetFontConfig( m_OrigFontMatName );
				
				// The font is reassigned only when it differs. On a swap, fontSizeMax goes back to
				// the value captured in Awake.
				if ( fontConfig != null && fontConfig.FontAsset != m_Text.font )
				{
					m_Text.font 			= fontConfig.FontAsset;
					m_Text.fontSharedMaterial = fontConfig.FontMaterial;
                    m_Text.fontSizeMax      = m_MaxSizeAtStart;
                }

				if ( m_OverrideSizes != null && m_OverrideSizes.Count > 0 )
				{
					// Find returns the first entry for the current language, so later duplicates
					// are ignored. Overrides apply only when FontManager exists.
					OverrideSizeForLang oversize = m_OverrideSizes.Find( delegate( OverrideSizeForLang s )
					{
						return s.Lang == NapLoc.Instance.CurrentLangCode;
					} );

					if ( oversize != null )
					{
						m_Text.fontSize 	= oversize.Size;
						m_Text.fontSizeMax	= oversize.Size;	
					}
				}
			}
			else
			{
				// Only logs a warning. Localization and formatting below still run.
				D.CoreWarning( "FontManager.Instance does not exists - cannot change font for: " + gameObject );
			}

			if ( m_ShouldLocalizeText )
			{
				string s 			= m_LocKey.NapLocalized();

				m_Text.text 		= s;
			}
			
			if ( m_ShouldFormatText )
			{
				bool isArabic		= NapLoc.Instance.IsArabic;

				if ( isArabic )
				{
					// Shaping runs on the already translated text, and its result becomes the
					// stored text.
					m_Text.text 			= EasyAlphabetArabic.EasyArabicCore.CorrectTextMeshPro( m_Text.text, applyForceLTR:true );
				}
				
				// Set RTL if the loc lang is arabic
				if ( m_Text.isRightToLeftText != isArabic )
				{
					m_Text.isRightToLeftText	= isArabic;
				}

				// hack to disable some per text character spacing in Arabic text
				float charSpacing		= isArabic ? 0f : m_DefaultCharacterSpacing;

				// Example: with Arabic active, spacing is forced to 0; otherwise it returns to the
				// value read in Awake.
				if ( m_Text.characterSpacing != charSpacing )
				{
					m_Text.characterSpacing = charSpacing;
				}
				
				// ToLower makes "JA-JP" match too. For Japanese or Arabic, line spacing is 0;
				// otherwise it uses the Awake default.
				bool isJapanese 		= NapLoc.Instance.CurrentLangCode.ToLower() == "ja-jp";
				
				// Japanese font has a specific line spacing, therefore ignore our default line spacing
				// Arabic has some weird text-layout problems in some languages when using the default line spacing
				float lineSpacing 		= isJapanese || isArabic ? 0f : m_DefaultLineSpacing;
					
				if ( m_Text.lineSpacing != lineSpacing )
				{
					m_Text.lineSpacing 		= lineSpacing;
				}
			}
			
			// Runs last, so it capitalizes the shaped text. Empty text is skipped.
			if( m_HTMLCapitalization && !string.IsNullOrEmpty( m_Text.text ) )
            {
                m_Text.text     = m_Text.text.HTMLCapitalized( isHTML:true );
            }

            // Stores the final text, so RefreshText does not rerun just because of UpdateText's
            // own output.
            m_LastText 				= m_Text.text;
		}

        [ContextMenu( "Set Max Font Size" )]
        public void SetMaxFontSize()
        {
            m_Text.fontSizeMax = m_MaxSizeAtStart;
        }
    }
}
