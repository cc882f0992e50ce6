/*
 * Drives the local player's mine placement on a minimap of the current chair level. SetClientState
 * picks the level through CurrentRound, and entering the MINE_PLACEMENT state shows that level's
 * map and mask sprites with a disabled confirm button. A press on the map is tested against the
 * mask texture. A valid press moves the marker, stores a normalized position and enables the
 * button. Confirming sends that position to the server and hides the map. SetClientState has to
 * set m_CurrentLevel before the state is entered, because StartMinePlacement reads its sprites.
 */
using Frantics.Core;
using GalvoNor;
using TMPro;
using Frantics.UI;
using System.Collections.Generic;
using System.Linq;
using Frantics.UIClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Frantics.Chair
{
    public class ChairClientUI : UIClientGameSpecific, IChairClientSceneContextInjector
    {
        [SerializeField] Image m_MinimapImg = null;
        [SerializeField] Image m_MinimapMaskImg = null;
        [SerializeField] Image m_MinimapClickImg = null;
        [SerializeField] Button m_MinimapConfirmButtonPrefab = null;
        /// <summary>
        /// Runtime copy of the prefab, made in Awake; every later call works on this instance, not
        /// on the prefab.
        /// </summary>
        Button m_MinimapConfirmButton = null;
        /// <summary>
        /// Last valid press as a fraction of the mask's size; this value is sent to the server on
        /// confirm.
        /// </summary>
        Vector2 m_MinePosition = Vector2.zero;

        [SerializeField] List<ChairLevelData> m_LevelData = null;
        [SerializeField] ChairLevelData m_TutorialLevelData = null;

        int m_CurrentRound;
        /// <summary>
        /// Values outside 1..3 fall back to the first level, except round 0 in the tutorial, which
        /// uses the tutorial level data.
        /// </summary>
        public int CurrentRound 
        {
            set
            {
                m_CurrentRound = value;
                if((m_CurrentRound <= 0 || m_CurrentRound > 3) && !(m_CurrentRound == 0 && m_ClientState.IsTutorial))
                {
                    D.GameLog("CurrentRound not valid!: " + m_CurrentRound + ", using level 1 instead");
                    m_CurrentLevel = m_LevelData[0];
                }
                else if(m_CurrentRound == 0 && m_ClientState.IsTutorial)
                {
                    m_CurrentLevel = m_TutorialLevelData;
                }
                else
                {
                    // Rounds are one-based while the list is zero-based, so round 2 reads
                    // m_LevelData[1].
                    m_CurrentLevel = m_LevelData[m_CurrentRound - 1];
                }                
            }
        }

        /// <summary>
        /// Blocks further presses once a placement is confirmed; it is cleared each time placement
        /// starts.
        /// </summary>
        bool m_PlacedMine = false;

        ChairLevelData m_CurrentLevel;

        [System.Serializable]
        public class ChairLevelData
        {
            public Sprite MapSprite;
            public Sprite MapMaskSprite;
        }

        public ChairClientSceneContext ChairClientSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            // Injection runs first because ChairClientSceneContext is read at the end of Awake.
            ChairClientSceneContextInjector.Inject(this, gameObject);

            m_MinimapConfirmButton = Instantiate(m_MinimapConfirmButtonPrefab, transform);
            TMP_Text txt = m_MinimapConfirmButton.GetComponentInChildren<TMP_Text>();
            if((bool)txt)
            {
                txt.SetNapText("CHAIR_PlaceMineButtonText".NapLocalized());
            }
            m_MinimapConfirmButton.onClick.AddListener(ConfirmMinePlacement);
            // The button, map and marker all start hidden and only appear when the MINE_PLACEMENT
            // state is entered.
            m_MinimapConfirmButton.gameObject.SetActive(false);

            m_MinimapImg.gameObject.SetActive(false);
            m_MinimapClickImg.gameObject.SetActive(false);

            CreateState(ChairUIClientStates.MINE_PLACEMENT, null, OnEnterMineState, OnExitMineState);

            KNEvents.Instance.AddListener<ChairNotifyShootingMessageEvent>(OnChairNotifyShooting);

            ChairClientSceneContext.ClientUI.GetUsersAttentionWhenControlsAreEnabled = true;
        }

        public override void SetClientState(BaseClientState clientState)
        {
            base.SetClientState(clientState);

            ChairClientState chairClientState = (ChairClientState)m_ClientState;
            // Assigning the round here selects m_CurrentLevel; it has to come after
            // base.SetClientState because the setter reads m_ClientState.IsTutorial.
            CurrentRound = chairClientState.CurrentRound;
        }

        void OnEnterMineState(FSMState fromState)
        {
            D.GameLog("OnEnterMineState - m_CurrentLevel == null?: " + (m_CurrentLevel == null));
            StartMinePlacement();
            ChairClientSceneContext.ClientUI.SetHowToPlayButtonPosition(UIClientGeneric.HowToPlayButtonPositions.CHAIRS);
        }

        void OnExitMineState(FSMState toState)
        {
            m_MinimapImg.gameObject.SetActive(false);
            m_MinimapClickImg.gameObject.SetActive(false);
            m_MinimapConfirmButton.gameObject.SetActive(false);
            ChairClientSceneContext.ClientUI.SetHowToPlayButtonPosition(UIClientGeneric.HowToPlayButtonPositions.DEFAULT);
        }

        void StartMinePlacement()
        {
            D.GameLog("StartMinePlacement");

            // Reset so that a new placement phase accepts presses again.
            m_PlacedMine = false;
            m_MinimapImg.gameObject.SetActive(true);

            AtlasLoader.SetImageToSpriteFromAtlas(m_MinimapImg, m_CurrentLevel.MapSprite);
            AtlasLoader.SetImageToSpriteFromAtlas(m_MinimapMaskImg, m_CurrentLevel.MapMaskSprite);

            m_MinimapClickImg.gameObject.SetActive(false);

            // Set confirm button to player color
            m_MinimapConfirmButton.GetComponentsInChildren<PlayerColoredGraphic>().ToList().ForEach(x => x.SetPlayer(PlayerData.LocalData));

            m_MinimapConfirmButton.gameObject.SetActive(true);
            // The button stays visible but disabled until ClickedMinimapPanel finds a valid spot,
            // so pressing it always sends a position that passed the mask test.
            m_MinimapConfirmButton.interactable = false;

            GenericUI.GetPlayersAttention(false);
        }

        void OnChairNotifyShooting(ChairNotifyShootingMessageEvent e)
        {
            GenericUI.GetPlayersAttention(false);
        }

        public void ClickedMinimapPanel(BaseEventData eventData)
        {
            // Ignores presses after confirming, while the map is hidden, or before a level has
            // been chosen.
            if (m_PlacedMine || !m_MinimapImg.gameObject.activeSelf || m_CurrentLevel == null) return;

            Vector2 uiRectPos;
            bool valid = IsValidPosition(eventData as PointerEventData, out uiRectPos);

            if (valid)
            {
                // Normalizes by the mask's size. For example, a local point (100, -60) on a
                // 400×300 mask gives (0.25, -0.2). The marker keeps the unnormalized local
                // position.
                float normalizedX = uiRectPos.x / m_MinimapMaskImg.rectTransform.sizeDelta.x;
                float normalizedY = uiRectPos.y / m_MinimapMaskImg.rectTransform.sizeDelta.y;

                m_MinimapClickImg.gameObject.SetActive(true);
                m_MinimapClickImg.rectTransform.anchoredPosition = uiRectPos;

                uiRectPos.x = normalizedX;
                uiRectPos.y = normalizedY;

                m_MinePosition = uiRectPos;

                m_MinimapConfirmButton.interactable = true;
            }
        }

        /// <summary>
        /// Only plays the placing sound when the release lands on a valid spot; the stored position
        /// and the marker are left unchanged here.
        /// </summary>
        public void StoppedClickMinimapPanel(BaseEventData eventData)
        {
            if (m_PlacedMine || !m_MinimapImg.gameObject.activeSelf || m_CurrentLevel == null) return;

            Vector2 uiRectPos;
            bool valid = IsValidPosition(eventData as PointerEventData, out uiRectPos);

            if (valid)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_PLACINGTRAP);
            }
        }

        /// <summary>
        /// Converts the screen point into the minimap's local space, then samples the mask texture
        /// at the matching pixel. The point counts as valid only if that pixel's brightest channel
        /// is above 0.5. uiRectPos is filled even when the result is false.
        /// </summary>
        bool IsValidPosition(PointerEventData pointerPos, out Vector2 uiRectPos)
        {
            bool validPosition = RectTransformUtility.ScreenPointToLocalPointInRectangle(m_MinimapImg.rectTransform, pointerPos.position, pointerPos.pressEventCamera, out uiRectPos);
            if (validPosition)
            {
                Rect rect = m_MinimapMaskImg.rectTransform.rect;
                Texture2D texture = m_MinimapMaskImg.sprite.texture;

                // rect.x is the left edge relative to the pivot. With rect x -200, width 400 and a
                // 256-pixel texture, local x 0 maps to (0+200)*256/400 = 128. Clamping keeps
                // presses on the border inside 0..255.
                int x = Mathf.Clamp((int)((uiRectPos.x - rect.x) * texture.width / rect.width), 0, texture.width - 1);
                int y = Mathf.Clamp((int)((uiRectPos.y - rect.y) * texture.height / rect.height), 0, texture.height - 1);

                // GetPixel needs the mask texture to be readable.
                Color pixelColor = texture.GetPixel(x, y);
                bool valid = pixelColor.maxColorComponent > 0.5f;
                return valid;
            }
            return validPosition;
        }

        public void ConfirmMinePlacement()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
            // Set before sending, so any press that arrives afterwards is dropped by the guard in
            // ClickedMinimapPanel.
            m_PlacedMine = true;

            ChairClientSceneContext.Networking.SendMinimapClickToServer(m_MinePosition);

            m_MinimapImg.gameObject.SetActive(false);
            m_MinimapConfirmButton.gameObject.SetActive(false);

            AudioHelper.PlayAudio(AudioList.Sounds.GEN_BUTTON_PRESS);
        }
    }
}
