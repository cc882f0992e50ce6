/*
 * Builds a chat-style message list inside a panel. Each call instantiates a bubble prefab under
 * the message panel, fills its WalkTextBubble with the given text or a localized fallback plus an
 * optional image, and plays a sound. Only one fox tip exists at a time, because each new one
 * destroys the previous one, while animal responses pile up. The latest bubble of each kind is
 * kept for the public getters.
 */
using UnityEngine.UI;
using UnityEngine;
using Frantics.Core;

namespace Frantics.UI
{
    public class WalkDialogue : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_MessagePanel = null;

        [SerializeField]
        private GameObject m_FoxTipPrefab = null;

        [SerializeField]
        private GameObject m_AnimalResponsePrefab = null;

        [SerializeField]
        private int m_MinRandomAnswerId = 1;

        [SerializeField]
        private int m_MaxRandomAnswerId = 12;

        private WalkTextBubble m_LastFoxTip;
        private WalkTextBubble m_LastAnimalResponse;

        public WalkTextBubble LastFoxTip { get { return m_LastFoxTip; } }
        public WalkTextBubble LastAnimalResponse { get { return m_LastAnimalResponse; } }

        public void AppendFoxMessage(string tip = "", Sprite sprite = null, bool enableImage = false)
        {
            // Destroys the bubble's parent rather than just the bubble, so the whole instantiated
            // tip goes. The check skips this on the first call and when the old tip has already
            // been destroyed.
            if (m_LastFoxTip && m_LastFoxTip.transform.parent)
            {
                Destroy(m_LastFoxTip.transform.parent.gameObject);
            }
                

            // The tip may be added while the dialogue is hidden (Secret fills it before showing it).
            GameObject newFoxTip = GameObject.Instantiate(m_FoxTipPrefab, m_MessagePanel.transform);
            // The true flag lets the search include inactive children.
            m_LastFoxTip = newFoxTip.GetComponentInChildren<WalkTextBubble>(true);

            if (!string.IsNullOrEmpty(tip))
            {
                m_LastFoxTip.SetText(tip);
            }
            else
            {
                // A null tip and an empty tip both fall back to the general localized tip.
                m_LastFoxTip.SetText("WALK_GeneralTip".NapLocalized());
            }

            m_LastFoxTip.SetImage(sprite, enableImage);

            AudioHelper.PlayAudio(AudioList.Sounds.GEN_INCOMING_MESSAGE);
            Vibration.Vibrate(Vibration.EVibrationDurations.MEDIUM, true);
        }

        public void AppendAnimalResponse(string response = "", Sprite sprite = null, bool enableImage = false)
        {
            GameObject newAnimalResponse = GameObject.Instantiate(m_AnimalResponsePrefab, m_MessagePanel.transform);
            m_LastAnimalResponse = newAnimalResponse.GetComponentInChildren<WalkTextBubble>();

            if (response != string.Empty)
            {
                m_LastAnimalResponse.SetText(response);
            }
            else
            {
                // Random.Range with ints excludes its upper bound, so the +1 makes the maximum
                // reachable. With 1 and 12, a roll of 7 formats as "07" and gives the key
                // GEN_ANIMAL_ANSWER_07.
                int answerNumber = UnityEngine.Random.Range(m_MinRandomAnswerId, m_MaxRandomAnswerId + 1);
                string answerId = answerNumber.ToString("D2");
                m_LastAnimalResponse.SetText(("GEN_ANIMAL_ANSWER_" + answerId).NapLocalized());
            }

            m_LastAnimalResponse.SetImage(sprite, enableImage);

            if (PlayerData.LocalData != null)
            {
                // Player color must be set after it has been added to the hierarchy
                IPlayerColored[] playerColoredComponents = newAnimalResponse.GetComponentsInChildren<IPlayerColored>(true);

                foreach (IPlayerColored playerColor in playerColoredComponents)
                {
                    playerColor.SetPlayer(PlayerData.LocalData);
                }
            }

            AudioHelper.PlayAudio(AudioList.Sounds.GEN_SEND_MESSAGE);
        }
    }
}
