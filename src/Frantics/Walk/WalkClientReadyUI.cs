using Frantics.Core;
using Frantics.UI;
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Walk
{
    /// <summary>
    /// Child class of WalkClientUI. Shows the selected game and a ready button, and reports when the player is ready.
    /// </summary>
    public class WalkClientReadyUI : BaseGameObject
    {
        [SerializeField]
        private TMPro.TMP_Text m_gameNameText;

        [SerializeField]
        private Image m_gamePictogram;

        /// <summary>
        /// The Ready Panel.
        /// </summary>
        [SerializeField]
        private RectTransform m_ReadyPanel = null;

        /// <summary>
        /// Prefab of the Ready Button.
        /// </summary>
        [SerializeField]
        private Button m_ReadyButtonPrefab = null;

        /// <summary>
        /// The Ready Button.
        /// </summary>
        private Button m_ReadyButton = null;

        /// <summary>
        /// Called when player is ready.
        /// </summary>
        public delegate void PlayerReady();

        /// <summary>
        /// Event triggered when player is ready
        /// </summary>
        public PlayerReady OnPlayerReady = null;

        /// <summary>
        /// Start call.
        /// </summary>
        protected override void Start()
        {
            //Instantiate Ready Button
            m_ReadyButton = Instantiate(m_ReadyButtonPrefab, m_ReadyPanel.transform, false);
            // Anchored at the panel's origin so the button sits centred regardless of where the
            // prefab was authored.
            m_ReadyButton.transform.localPosition = Vector2.zero;

            //Localization
            TMPro.TMP_Text readyButtonText = m_ReadyButton.GetComponentInChildren<TMPro.TMP_Text>();
            readyButtonText.SetNapText("GEN_C_Ready".NapLocalized());

            //Get PlayerData
            PlayerData currentPlayerData = PlayerData.LocalData;

            //set notification state
            m_ReadyButton.GetComponent<ButtonNotificationController>().SetNotificationState(false, true, 500, true, false, true);

            //Set initial state
            m_ReadyButton.gameObject.SetActive(false);

            //Set player color on button
            m_ReadyButton.GetComponentInChildren<PlayerColoredGraphic>(true).SetPlayer(currentPlayerData);
            // The button is deactivated and reactivated around the colour assignment so the
            // coloured graphic refreshes with the local player before it is shown.
            m_ReadyButton.gameObject.SetActive(true);

            m_ReadyButton.onClick.AddListener(SetReady);
        }

        /// <summary>
        /// Sets the name and icon of the currently selected game.
        /// </summary>
        /// <param name="name">The game name.</param>
        /// <param name="logo">The game logo.</param>
        public void SetGameNameAndLogo(string name, Sprite logo)
        {
            m_gameNameText.SetNapText(name);
            m_gamePictogram.SetImageToSpriteFromAtlas(logo);
            // The panel stays hidden until a game has been chosen; this call is what makes it
            // visible again after SetReady hid it.
            m_ReadyPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Called to set the player ready flag.
        /// </summary>
        private void SetReady()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_BUTTON_PRESS);

            // Hiding the panel removes the button, so the player cannot report ready twice for the
            // same selection.
            m_ReadyPanel.gameObject.SetActive(false);

            // Throws if nothing subscribed, since the delegate is invoked without a null check.
            OnPlayerReady();
        }
    }
}
