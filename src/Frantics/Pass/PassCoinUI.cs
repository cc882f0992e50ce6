/*
 * On-screen coin counter for one server player. Assigning Player tints the graphic with that
 * player's data and makes the UIFollower track the player's visuals root. AddCoin increments the
 * count, and Update rewrites the text every frame.
 */
using UnityEngine;
using TMPro;
using GalvoNor;
using LansaRex;
using Frantics.PlayerComponents;
using Frantics.UI;

namespace Frantics.Pass
{
    public class PassCoinUI : BaseGameObject, IPassSceneContextInjector
    {
        [SerializeField] private PlayerColoredGraphic m_ColoredGraphics;
        [SerializeField] private TextMeshProUGUI m_UIText;

        /// <summary>
        /// Stored as a float, but it only ever moves in whole steps, so ToString prints values such
        /// as 3 with no decimals.
        /// </summary>
        private float m_Coins;
        private ServerPlayer m_Player;

        public PassServerSceneContext PassSceneContext { get; set; }

        public ServerPlayer Player
        {
            get { return m_Player; }
            set
            {
                // value is dereferenced before it is stored, so assigning null throws here.
                m_ColoredGraphics.SetPlayer(value.PlayerData);
                GetComponent<UIFollower>().GameObjectToFollow = value.VisualsRoot;
                m_Player = value;
            }
        }

        public void AddCoin()
        {
            ++m_Coins;
        }

        void Update()
        {
            m_UIText.SetNapText(m_Coins.ToString());
        }
    }
}
