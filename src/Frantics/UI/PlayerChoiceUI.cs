/*
 * Lets the local player pick a target from the in-game players and reports the pick through a
 * PlayerChoiceEvent. Initialize stores the alive and in-game lists and builds one avatar button
 * per in-game player; only alive players' buttons can be clicked, and a pointer is parented under
 * the selected button. Two serialized layouts exist, with and without an accept button, and
 * SetUsesAcceptButton picks one. Buttons are built into whichever layout is active at that moment.
 * After a final choice is sent, clicks stay blocked until the lists are reapplied, the object is
 * re-enabled or the server leaves pause.
 */
using Frantics.Core;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GalvoNor;

namespace Frantics.UI
{
    public class PlayerChoiceUI : BaseGameObject
    {
        [SerializeField]
        PanelUI m_WithAcceptUI = new PanelUI();

        [SerializeField]
        PanelUI m_WithoutAcceptUI = new PanelUI();

        public CurrencyCountPanel ItemsCoinsCostPanel => m_ItemsCoinsCostPanel;

        /// <summary>
        /// Set by SwitchUI to one of the two layouts above.
        /// </summary>
        PanelUI m_ActiveUI;
        List<TargetAvatarButton> m_CurrentButtons = new List<TargetAvatarButton>();

        [SerializeField]
        TargetAvatarButton m_TargetButtonPrefab;

        [SerializeField, Header("Default description")]
        CurrencyCountPanel m_ItemsCoinsCostPanelPrefab;
        CurrencyCountPanel m_ItemsCoinsCostPanel;

        /// <summary>
        /// Not serialized, so it starts false and Awake picks the layout without an accept button.
        /// </summary>
        bool m_UsesAcceptButton;

        List<PlayerData> m_AlivePlayersData;
        List<PlayerData> m_IngamePlayersData;

        PlayerData m_SelectedPlayer;

        public string PromptText { get; set; }

        /// <summary>
        /// Set after a final choice is sent so that later taps and accept presses are ignored.
        /// </summary>
        bool m_BlockClicks;

        [SerializeField]
        GameObject m_Tooltip;

        protected override void Awake()
        {
            base.Awake();

            SwitchUI(true);
            KNEvents.Instance.AddListener<OnServerPauseChangedEvent>(OnServerPausedChanged);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Set the player on startup for deactivated gameobjects
            foreach (PlayerColoredGraphic graphic in GetComponentsInChildren<PlayerColoredGraphic>(true))
            {
                graphic.SetPlayer(PlayerData.LocalData);
            }

            // The lists are null until Initialize runs; once they are set, each re-enable rebuilds
            // the buttons and clears the click block.
            if (m_AlivePlayersData != null && m_IngamePlayersData != null)
            {
                UpdateUI();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // With the selection dropped, the next UpdateUI hides the pointer and leaves the
            // accept button non-interactable.
            m_SelectedPlayer = null;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            foreach (TargetAvatarButton btn in m_CurrentButtons)
            {
                btn.OnClicked -= OnTargetButtonClicked;
            }
            KNEvents.Instance.RemoveListener<OnServerPauseChangedEvent>(OnServerPausedChanged);
        }

        protected virtual void OnServerPausedChanged(OnServerPauseChangedEvent e)
        {
            D.UILog($"OnServerPauseChanged: {e.Paused}");
            // Only resuming does anything: clicks are unblocked and the pointer and highlights are
            // redrawn. Pausing changes nothing here.
            if (!e.Paused)
            {
                m_BlockClicks = false;
                UpdateSelectedPlayerButton();
            }
        }

        public void Initialize(List<PlayerData> alivePlayersData, List<PlayerData> ingamePlayersData)
        {
            m_AlivePlayersData = alivePlayersData;
            m_IngamePlayersData = ingamePlayersData;
            UpdateUI();
        }

        private void UpdateUI()
        {
            SetupButtons();
            m_BlockClicks = false;
            UpdateSelectedPlayerButton();
        }

        void SwitchUI(bool init)
        {
            if (m_UsesAcceptButton)
            {
                m_ActiveUI = m_WithAcceptUI;
                m_WithAcceptUI.Container.SetActive(true);
                m_WithoutAcceptUI.Container.SetActive(false);
            }
            else
            {
                m_ActiveUI = m_WithoutAcceptUI;
                m_WithoutAcceptUI.Container.SetActive(true);
                m_WithAcceptUI.Container.SetActive(false);
            }

            // The previous cost panel is destroyed and a new one is made under the active layout's
            // CoinsCostParent, so ItemsCoinsCostPanel returns a different instance after every
            // switch.
            if (m_ItemsCoinsCostPanel != null)
            {
                Destroy(m_ItemsCoinsCostPanel.gameObject);
                m_ItemsCoinsCostPanel = null;
            }
            m_ItemsCoinsCostPanel = Instantiate(m_ItemsCoinsCostPanelPrefab, m_ActiveUI.CoinsCostParent, false);

            // Both callers in this class pass true, so the new panel starts hidden.
            if (init)
                m_ItemsCoinsCostPanel.gameObject.SetActive(false);
        }

        void UpdateSelectedPlayerButton()
        {
            if (m_AlivePlayersData == null) // players not initialized
                return;

            // IndexOf gives -1 when nothing is selected or the selected player is no longer alive.
            // The pointer's button is looked up in m_CurrentButtons, which holds in-game players,
            // by matching the selected player.
            int activeIndex = m_AlivePlayersData.IndexOf(m_SelectedPlayer);
            bool atleastOneButtonClicked = activeIndex >= 0;

            m_ActiveUI.Pointer.gameObject.SetActive(atleastOneButtonClicked);

            string selectedPlayerGuid = null;
            if (atleastOneButtonClicked)
            {
                m_Tooltip.SetActive(false);
                selectedPlayerGuid = m_SelectedPlayer.Guid;
                m_ActiveUI.Pointer.SetParent(m_CurrentButtons.Find(b => b.PlayerData == m_SelectedPlayer).transform, false);
            }
            foreach (TargetAvatarButton btn in m_CurrentButtons)
            {
                // Highlights compare Guid rather than reference. With no selection the Guid is
                // null, so no button whose player has a Guid is highlighted.
                btn.IsClicked = (btn.PlayerData.Guid == selectedPlayerGuid);
            }

            if (m_UsesAcceptButton)
            {
                // Example: with alive players [A, C] and C selected, IndexOf gives 1, so the
                // pointer shows under C's button and the accept button becomes interactable. With
                // no selection, IndexOf gives -1 and the accept button is locked.
                m_ActiveUI.AcceptButton.interactable = atleastOneButtonClicked;
            }
        }

        void SetupButtons()
        {
            // The pointer is moved out first because destroying a button also destroys its
            // children, and the pointer may be parented under one of them.
            m_ActiveUI.Pointer.SetParent(transform, false);

            // The old buttons keep their handler: Destroy removes them at the frame's end, and a tap
            // landing on one before that still chooses its player.
            foreach (TargetAvatarButton btn in m_CurrentButtons)
            {
                Destroy(btn.gameObject);
            }
            m_CurrentButtons.Clear();
            // Example: in-game players [A, B, C] with alive players [A, C] give three buttons in
            // that order. A and C get the click handler, and B is marked disabled.
            for (int i = 0; i < m_IngamePlayersData.Count; i++)
            {
                TargetAvatarButton button = Instantiate(m_TargetButtonPrefab, m_ActiveUI.TargetButtonsPanel, false);
                button.PlayerData = m_IngamePlayersData[i];

                foreach (PlayerColoredGraphic graphic in button.GetComponentsInChildren<PlayerColoredGraphic>(true))
                {
                    // These graphics are tinted for the local player, not for the player the
                    // button stands for.
                    graphic.SetPlayer(PlayerData.LocalData);
                }

                if (m_AlivePlayersData.Contains(m_IngamePlayersData[i]))
                {
                    button.OnClicked += OnTargetButtonClicked;
                }
                else
                {
                    button.IsDisabled = true;
                }

                m_CurrentButtons.Add(button);
            }
        }

        public void SetUsesAcceptButton(bool usesAcceptButton, string buttonText = "")
        {
            // Switching layout replaces the cost panel but does not move existing buttons; they
            // are rebuilt into the new layout on the next Initialize or enable.
            m_UsesAcceptButton = usesAcceptButton;
            SwitchUI(true);
            if (m_UsesAcceptButton)
            {
                // Inside this branch usesAcceptButton is true, so the accept button is always
                // shown. An empty text leaves its label as it was.
                m_ActiveUI.AcceptButton.gameObject.SetActive(usesAcceptButton);
                if (!string.IsNullOrEmpty(buttonText))
                {
                    m_ActiveUI.AcceptButtonText.SetNapText(buttonText);
                }
            }
        }

        public void SetDescriptionData(Sprite sprite = null, string title = null, string description = null, int price = 0)
        {
            // Each part is shown only when its argument is non-null, so an empty string still
            // shows its text element.
            if (sprite == null)
            {
                m_ActiveUI.DefaultDescriptionImage.gameObject.SetActive(false);
            }
            else
            {
                m_ActiveUI.DefaultDescriptionImage.gameObject.SetActive(true);
                AtlasLoader.SetImageToSpriteFromAtlas(m_ActiveUI.DefaultDescriptionImage, sprite);
            }

            if (title == null)
            {
                m_ActiveUI.DefaultDescriptionText1.gameObject.SetActive(false);
            }
            else
            {
                m_ActiveUI.DefaultDescriptionText1.gameObject.SetActive(true);
                m_ActiveUI.DefaultDescriptionText1.SetNapText(title);
            }

            if (description == null)
            {
                m_ActiveUI.DefaultDescriptionText2.gameObject.SetActive(false);
            }
            else
            {
                m_ActiveUI.DefaultDescriptionText2.gameObject.SetActive(true);
                m_ActiveUI.DefaultDescriptionText2.SetNapText(description);
            }

            // The cost panel is hidden whatever arguments are given.
            m_ItemsCoinsCostPanel.gameObject.SetActive(false);
        }

        void OnTargetButtonClicked(TargetAvatarButton btn)
        {
            if (m_BlockClicks)
                return;

            m_SelectedPlayer = btn.PlayerData;

            UpdateSelectedPlayerButton();

            // With an accept button, this event is a preview (Accepted false) and the selection is
            // kept for ClickedAcceptButton. Without one, the tap itself is the final choice.
            KNEvents.Instance.Raise(new PlayerChoiceEvent { TargetPlayerGuid = m_SelectedPlayer.Guid, Accepted = !m_UsesAcceptButton });

            if (!m_UsesAcceptButton)
            {
                // After a final tap the selection is cleared, but the pointer and highlight drawn
                // above stay until the next UpdateSelectedPlayerButton call.
                m_BlockClicks = true;
                m_SelectedPlayer = null;
            }
        }

        public void ClickedAcceptButton()
        {
            if (m_BlockClicks)
                return;

            // Sends the kept selection as accepted, then blocks further clicks. The accept button
            // is interactable only while a selection exists.
            KNEvents.Instance.Raise(new PlayerChoiceEvent { TargetPlayerGuid = m_SelectedPlayer.Guid, Accepted = true });
            m_BlockClicks = true;
            m_SelectedPlayer = null;
        }

        [System.Serializable]
        private class PanelUI
        {
            /// <summary>
            /// One complete layout variant. Whichever variant is active must have these references
            /// assigned for the methods above to work.
            /// </summary>
            public GameObject Container;
            public Transform TargetButtonsPanel;
            public RectTransform Pointer;
            public Transform CoinsCostParent;
            public Button AcceptButton;
            public TMP_Text AcceptButtonText;

            [Header("Default description")]
            public Image DefaultDescriptionImage;
            public TextMeshProUGUI DefaultDescriptionText1;
            public TextMeshProUGUI DefaultDescriptionText2;
        }
    }

    public class PlayerChoiceEvent : KNBaseEvent
    {
        public string TargetPlayerGuid;
        public bool Accepted;
    }
}
