/*
 * Fills and shows a how-to-play panel. Initialize rebuilds the game name, the win-condition text
 * and one instruction row per entry. Show activates the panel and calls PushFocus on
 * WindowFocusManager, and Escape or Hide deactivates it. PopFocus runs in OnDisable rather than in
 * Hide, so the push from Show is undone however the object gets disabled, including when a parent
 * is disabled.
 */
using Frantics.Core;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GalvoNor;
using LansaRex;
using Frantics.UIClient;

namespace Frantics.UI
{
    public class HowToPlayPanelUI : BaseGameObject, IClientSceneContextInjector, LansaRex.ISelectableNavigation
    {
        #region member variables

        [SerializeField]
        private RectTransform m_InputInstructionsHolder;
        [SerializeField]
        private TextMeshProUGUI m_GameNameLabel;
        [SerializeField]
        private TextMeshProUGUI m_HowToWinLabel;
        /// <summary>
        /// Rows created by the last Initialize call, kept so the next call can destroy them before
        /// it builds new ones.
        /// </summary>
        private List<InputInstructionUI> m_InstantiatedInstructions = new List<InputInstructionUI>();

        public ClientSceneContext ClientSceneContext { get; set; }

        #endregion

        #region defaults

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        public void Show()
        {
            cachedGameObject.SetActive(true);
            WindowFocusManager.Instance.PushFocus((ISelectableNavigation)this);
        }

        public void Hide()
        {
            cachedGameObject.SetActive(false);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            WindowFocusManager.Instance.PopFocus((ISelectableNavigation)this);
        }

        #endregion

        #region public methods

        public void Initialize(string gameName, HowToPlayInputInstruction[] instructions, string howToWinLocalizationKey, string[] additionalHowToWinKeys)
        {
            for (int i = 0; i < m_InstantiatedInstructions.Count; i++)
            {
                Destroy(m_InstantiatedInstructions[i].cachedGameObject);
            }
            m_InstantiatedInstructions.Clear();

            // A null or empty name leaves the label with whatever text it already had.
            if (!string.IsNullOrEmpty(gameName))
            {
                m_GameNameLabel.SetNapText(gameName.NapLocalized());
            }

            m_HowToWinLabel.SetNapText(howToWinLocalizationKey.NapLocalized());
            // Each extra key is localized and appended on its own line: with key K and extra keys
            // [A, B], the label reads localized K, a newline, localized A, a newline, localized B.
            if (additionalHowToWinKeys != null)
            {
                for (int i = 0; i < additionalHowToWinKeys.Length; i++)
                {
                    m_HowToWinLabel.text += "\n" + additionalHowToWinKeys[i].NapLocalized();
                }
            }

            if (instructions != null)
            {
                for (int i = 0; i < instructions.Length; i++)
                {
                    // Null entries are skipped; every other entry is instantiated from its own
                    // prefab under the holder, in array order.
                    if (instructions[i] != null)
                    {
                        InputInstructionUI instruction = Instantiate<InputInstructionUI>(instructions[i].Prefab, m_InputInstructionsHolder);
                        instruction.SetInstructions(instructions[i].LabelLocalizationKey, instructions[i].CustomSprite);
                        m_InstantiatedInstructions.Add(instruction);
                    }
                }
            }
        }

        #endregion

        #region private methods
        void Update()
        {
            // Escape is read through WindowFocusManager with this transform rather than from Input
            // directly.
            if (WindowFocusManager.GetKeyDown(transform, KeyCode.Escape))
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Both navigation methods have empty bodies here, so enabling or disabling navigation does
        /// nothing on this panel.
        /// </summary>
        public virtual void EnableNavigation()
        {

        }

        public virtual void DisableNavigation()
        {

        }

        public virtual bool IsVisible => gameObject != null && gameObject.activeInHierarchy;

        #endregion
    }
}
