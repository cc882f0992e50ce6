/*
 * Shows the post-game tactical screen. A fox tip is built from a localization key and can name
 * another player with their colored name and animal sticker. A button answers with a random animal
 * response and then reports readiness. FoxTacticalTip must be assigned before the object is
 * enabled, because OnEnable reads it to post the tip into the dialogue view created in Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Frantics.UI;
using GalvoNor;
using LansaRex;
using Frantics.Core;

namespace Frantics.Walk
{
    public struct TacticalAdvice
    {
        public string TacticalKey;
        public string FoxTip;
        public string OtherPlayerGuid;

        public TacticalAdvice(string tacticalKey, string otherPlayerGuid)
        {
            TacticalKey = tacticalKey;
            // OnEnable joins this fixed prefix to TacticalKey to form the localization key; for
            // example, key X gives POSTGAME_X.
            FoxTip = "POSTGAME_";
            OtherPlayerGuid = otherPlayerGuid;
        }
    }

    public class WalkClientTacticalUI : BaseGameObject
    {
        /// <summary>
        /// Called when player is ready.
        /// </summary>
        public delegate void PlayerReady();

        [SerializeField]
        private Button m_Button;

        /// <summary>
        /// Event triggered when player is ready
        /// </summary>
        public PlayerReady OnPlayerReady = null;

        [SerializeField]
        private GameObject m_DialogueViewPrefab;

        private WalkDialogue m_DialogueView;

        public WalkDialogue DialogueView
        { 
            get { return m_DialogueView; }
        }
     
        public TacticalAdvice FoxTacticalTip { get; set; }

        protected override void Awake()
        {
            base.Awake();

            m_Button.onClick.AddListener(SetReady);

            // Created once and parented under this object, so every later enable reuses the same
            // dialogue.
            GameObject dialogueInstance = Instantiate(m_DialogueViewPrefab, transform);

            m_DialogueView = dialogueInstance.GetComponent<WalkDialogue>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            m_Button.gameObject.SetActive(true);

            // A default TacticalAdvice has a null key and takes the else branch, where the empty
            // string makes the dialogue use its general tip.
            if (FoxTacticalTip.TacticalKey != null)
            {
                //get the fox's tip
                string foxTipMessage = (FoxTacticalTip.FoxTip + FoxTacticalTip.TacticalKey).NapLocalized();

                if (FoxTacticalTip.OtherPlayerGuid == null)
                {
                    //if we have a tactical tip, but no other player, it must be a local game
                    m_DialogueView.AppendFoxMessage(foxTipMessage);
                }
                else
                {
                    //we have a tip for another player, show the other player
                    PlayerData otherPlayer = MyNetworkManager.Instance.GetPlayerData(FoxTacticalTip.OtherPlayerGuid);
                    string otherPlayerName = otherPlayer.PlayerName.NapLocalized().NapEnglishRTLFixed();
                    // The name is localized and RTL-fixed, then wrapped in the player's avatar
                    // color and appended after a space.
                    foxTipMessage += " " + otherPlayerName.HTMLColored(otherPlayer.AvatarColor);

                    m_DialogueView.AppendFoxMessage(foxTipMessage, otherPlayer.Avatar.AvatarAnimalSticker, true);
                }
            }
            else
            {
                //there is no tip, append fox message without text
                m_DialogueView.AppendFoxMessage(string.Empty);
            }
        }

        private void SetReady()
        {
            StartCoroutine(SendDelayedReady());
        }

        private IEnumerator SendDelayedReady()
        {
            // Hiding the button first stops a second press from starting another delayed send.
            m_Button.gameObject.SetActive(false);

            m_DialogueView.AppendAnimalResponse(string.Empty);

            AudioHelper.PlayAudio(AudioList.Sounds.GEN_BUTTON_PRESS);

            // Unity stops this coroutine if the object is deactivated during the wait, and then
            // OnPlayerReady is never invoked.
            yield return new WaitForSeconds(FranticsSettings.FlowConfig.ResponseDelay);
            OnPlayerReady();
        }
    }
}
