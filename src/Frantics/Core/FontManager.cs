namespace Frantics.Core
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using GalvoNor;
    using LansaRex.Build;
    using UnityEngine;
    using TMPro;
    using LansaRex;

    /// <summary>
    /// Holds the font atlas that will be loaded from configured font asset bundle
    /// </summary>
    public class FontManager : BaseGameObject
    {
        [Serializable]
        public class FontBundleConfig
        {
            public string DefaultFontMaterialName;
            public List<LanguageFontBundleConfig> LanguageFontBundleConfig;
        }

        [Serializable]
        public class LanguageFontBundleConfig
        {
            public string LangCode;
            public string FontAssetName;
            public string FontMaterialName;
        }

        [SerializeField]
        List<FontBundleConfig> m_FontConfigs;

        /// <summary>
        /// Loaded Bundle from AssetBundlePath
        /// </summary>
        AssetBundle m_Bundle;

        static string m_AssetBundlePath = string.Empty;

        /// <summary>
        /// Singleton Instance of this class
        /// </summary>
        static FontManager m_Instance;
        public static FontManager Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// Gets or sets path to fonts asset (NOTE: empty path will load from Resources folder)
        /// </summary>
        public static string AssetBundlePath
        {
            get { return m_AssetBundlePath; }
            set { m_AssetBundlePath = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            m_Instance = this;
        }
        /// <summary>
        /// Gets the Loaded Font Asset based on the Material Name.
        /// Localization is also resolved here
        /// </summary>
        /// <param name="fontMatName"></param>
        /// <returns></returns>
        public LanguageFontConfig GetFontConfig(string fontMatName)
        {
            // The bundle is loaded lazily on first lookup; a failed load is retried on every later
            // call.
            if (m_Bundle == null)
            {
                //by default we will load the font atlas from bundle
                LoadFontAtlasFromBundle(false);
            }

            if (m_Bundle == null)
            {
                //safety check for asset load error
                D.CoreError("Bundle doesn't exists and can't be loaded. Failed to localize font.");
                return null;
            }

            // First config whose DefaultFontMaterialName is a case-insensitive substring of
            // fontMatName; list order decides ties.
            FontBundleConfig fontConfig = m_FontConfigs.FirstOrDefault((f) => { return fontMatName.IndexOf(f.DefaultFontMaterialName, StringComparison.OrdinalIgnoreCase) != -1; });
            if (fontConfig != null)
            {
                //found font. We will find the supported language from loaded font configuration
                LanguageFontBundleConfig fontMatConfig = fontConfig.LanguageFontBundleConfig.FirstOrDefault((f) => { return f.LangCode.IndexOf(LansaRex.BelmeLix.NapLoc.Instance.CurrentLangCode, StringComparison.OrdinalIgnoreCase) != -1; });
                if (fontMatConfig == null)
                {
                    //using the supplied default selected language, couldnt find the matching font config
                    D.CoreError("No language font configuration exists for requested font material '" + (string.IsNullOrEmpty(fontMatName) ? "NULL" : fontMatName) + "' with language code '" + LansaRex.BelmeLix.NapLoc.Instance.CurrentLangCode + "'.");
                    return null;
                }

                // LoadAsset can return null, and a type mismatch also yields null through "as", so
                // either field may be null.
                return new LanguageFontConfig()
                {
                    FontAsset = m_Bundle.LoadAsset(fontMatConfig.FontAssetName) as TMP_FontAsset,
                    FontMaterial = m_Bundle.LoadAsset(fontMatConfig.FontMaterialName) as Material,
                    LangCode = fontMatConfig.LangCode
                };
            }

            D.CoreError("No font configuration exists for requested font material '" + (string.IsNullOrEmpty(fontMatName) ? "NULL" : fontMatName) + "'.");
            return null;
        }

        /// <summary>
        /// Loads the font atlas from asset bundle
        /// </summary>
        /// <param name="forceReload">Forces re-load of the bundle</param>
        public void LoadFontAtlasFromBundle(bool forceReload = false)
        {
            //skip re-loading the bundle if the asset is already loaded.
            if (m_Bundle != null && !forceReload) return;

            //always load asset from platform based asset bundle
            m_Bundle = AssetBundle.LoadFromFile(AssetBundlePath);
            if (m_Bundle != null)
            {
                Debug.Log("Font Atlas bundle loaded successfully.");
            }
            else
            {
                Debug.LogError("Asset bundle load failed: " + AssetBundlePath);
            }
        }
    }
}
