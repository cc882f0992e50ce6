/*
 * Keeps one loading overlay alive across scene loads and shows either a splash sequence or
 * client-load graphics. Show resets state and, for splash, starts a coroutine that fades child
 * panels in turn and picks a legal line by SKU. Callers then run WaitUntilAllPresented, which lets
 * the last panel finish and waits for the sequence to flag completion, before FadeOut fades the
 * canvas and calls Hide. Hide disables the canvas, unloads unused assets and stops coroutines.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GalvoNor;
using LansaRex.Build;
using DG.Tweening;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using System.Linq;

namespace Frantics 
{
    public class PersistantLoadUI : BaseGameObject
    {
        public enum LoadType
        {
            NONE,
            SPLASH_SCREEN,
            CLIENT_LOAD
        }

        /// <summary>
        /// Set by the first instance to wake; later copies destroy themselves in Awake.
        /// </summary>
        private static PersistantLoadUI m_Instance;

        [SerializeField] private Image m_Background;
        [SerializeField] private GameObject m_SplashScreens;
        [SerializeField] private GameObject m_ClientLoadGraphics;
        [SerializeField] private GameObject m_EditorOnlyGraphics;
        [SerializeField] private float m_FadeOutDuration = 1f;
        [SerializeField] private TMP_Text m_LegalLineText;
        [SerializeField] private List<LegalText> m_LegalTexts;

        private CanvasGroup m_CanvasGroup;
        private Canvas m_Canvas;
        /// <summary>
        /// Set by WaitUntilAllPresented; until then the splash coroutine holds on its last panel.
        /// </summary>
        private bool m_CanFinishLastScreen;
        /// <summary>
        /// Set when the splash coroutine ends; Show and FadeOut clear it.
        /// </summary>
        private bool m_WaitingForFadeOut;
        private LoadType m_CurrentLoadType;

        public static PersistantLoadUI Instance
        {
            get { return m_Instance; }
        }

        public bool IsDoingInitialLoad
        {
            get { return m_CurrentLoadType == LoadType.SPLASH_SCREEN; }
        }

        protected override void Awake()
        {
            // A second copy destroys its own object and returns before base.Awake, so the first
            // instance and its DontDestroyOnLoad object stay in charge.
            if (m_Instance != null && m_Instance != this)
            {
                Destroy(cachedGameObject);
                return;
            }

            m_Instance = this;
            DontDestroyOnLoad(cachedGameObject);
            base.Awake();
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_Canvas = GetComponent<Canvas>();
            // Startup shows the client-load graphics rather than the splash sequence.
            Destroy(m_SplashScreens);
            m_EditorOnlyGraphics.gameObject.SetActive(false);
            
            Show(LoadType.CLIENT_LOAD);
        }

        public void Show(LoadType loadType)
        {
            // Stops any running splash coroutine so a repeated Show restarts the sequence instead
            // of running two at once.
            StopAllCoroutines();
            m_Canvas.enabled = true;
            m_CurrentLoadType = loadType;
            m_WaitingForFadeOut = false;

            if (m_SplashScreens != null)
            {
                m_SplashScreens.SetActive(m_CurrentLoadType == LoadType.SPLASH_SCREEN);

                foreach (var n in m_SplashScreens.GetComponentsInChildren<CanvasGroup>())
                {
                    // Only the first sibling starts visible; the coroutine fades the others in one
                    // after another.
                    n.alpha = n.transform.GetSiblingIndex() == 0 ? 1 : 0;
                }
            }
            m_CanvasGroup.alpha = 1;

            if (m_CurrentLoadType == LoadType.SPLASH_SCREEN)
            {
                StartCoroutine(AnimateSplashScreensCR());

                string skuName = RuntimeBuildSettings.RuntimeInstance.SKU;
                // The entry whose SKU occurs in "EU" is the fallback text; First throws if the
                // list holds no such entry.
                string legalText = m_LegalTexts.First(t => "EU".Contains(t.SKU)).Text;
                // An entry whose SKU occurs inside the build's SKU name overrides the fallback,
                // taking the first match in list order; with SKU name containing "US" and an entry
                // of SKU "US", that entry's text wins.
                var potentialLegalText = m_LegalTexts.FirstOrDefault(t=>skuName.Contains(t.SKU));
                if (potentialLegalText != null)
                    legalText = potentialLegalText.Text;

                if(m_LegalLineText != null)
                    m_LegalLineText.SetNapText(legalText);

            }
            else if (m_CurrentLoadType == LoadType.CLIENT_LOAD)
            {
                ShowClientLoadGraphics();
            }
        }

        IEnumerator AnimateSplashScreensCR()
        {
            float fadeInDuration = .3f;
            float fadeOutDuration = .3f;
            float stayDuration = 3f;
            if (m_SplashScreens != null)
            {
                CanvasGroup[] groups = m_SplashScreens.GetComponentsInChildren<CanvasGroup>();
                for (int i = 0; i < groups.Length; ++i)
                {
                    CanvasGroup subGroup = groups[i];

                    // The first panel is already visible, so it gets a zero-length fade; later
                    // panels fade in over 0.3 s.
                    yield return subGroup.DOFade(1, i == 0 ? 0 : fadeInDuration).WaitForCompletion();

                    yield return new WaitForSeconds(stayDuration);

                    // Only the last panel waits here, polling every 0.1 s until
                    // WaitUntilAllPresented releases it; each earlier panel stays 3 s and then
                    // fades out.
                    while (i == groups.Length - 1 && !m_CanFinishLastScreen)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }

                    yield return subGroup.DOFade(0, fadeOutDuration).WaitForCompletion();
                }
            }
            else
            {
                // With no splash object the sequence just waits half a second before flagging
                // completion.
                yield return new WaitForSeconds(.5f);
            }

            // Marks that the sequence is over; WaitUntilAllPresented stops waiting once this is set.
            m_WaitingForFadeOut = true;

        }

        public void Hide()
        {
            m_CurrentLoadType = LoadType.NONE;
            m_Canvas.enabled = false;
            HideClientLoadGraphics();
            Resources.UnloadUnusedAssets();
            StopAllCoroutines();
        }

        /// <summary>
        /// Lets the last splash screen finish, then waits until the splash sequence is over.
        /// </summary>
        public IEnumerator WaitUntilAllPresented()
        {
            // Releases the last panel, then yields each frame until the splash coroutine sets
            // m_WaitingForFadeOut; for any load type other than splash it returns at once.
            m_CanFinishLastScreen = true;
            while (m_CurrentLoadType == LoadType.SPLASH_SCREEN && !m_WaitingForFadeOut)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Does nothing while the canvas is already hidden; otherwise it fades the whole group over
        /// m_FadeOutDuration and calls Hide only when the fade completes.
        /// </summary>
        public void FadeOut()
        {
            if (m_Canvas.enabled)
            {
                m_WaitingForFadeOut = false;
                
                HideClientLoadGraphics();
                
                m_CanvasGroup.DOFade(0, m_FadeOutDuration).OnComplete(() =>
                {
                    Hide();
                });
            }
        }

        public void ShowClientLoadGraphics()
        {
            if (m_SplashScreens != null)
                m_SplashScreens.SetActive(false);
            m_ClientLoadGraphics.SetActive(true);
        }

        public void HideClientLoadGraphics()
        {
            if (m_SplashScreens != null)
                m_SplashScreens.SetActive(false);
            
            m_ClientLoadGraphics.SetActive(false);
        }

        /// <summary>
        /// Serializable so the list can be edited in the inspector; SKU is matched as a substring
        /// against the build SKU name and against "EU".
        /// </summary>
        [Serializable]
        public class LegalText
        {
            public string SKU;
            public string Text;
        }
    }
}
