/*
 * Draws the tappable minimap for choosing a trap cell. On enable it rebuilds a confirm button and
 * places grey-out markers on every cell where a trap cannot go, using the occupied cells from the
 * client UI. A tap that starts and ends on the same allowed cell moves the trap preview there and
 * reveals the confirm button. Clicking that button raises the trap-position event for the client
 * manager to send. The minimap leaves out its first offsetXField columns, shifting x between grid
 * and screen.
 */
using System;
using System.Collections.Generic;
using Frantics.Core;
using GalvoNor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Frantics.Trappy
{
    public class TrappyFieldsClientUI : BaseGameObject, IPointerClickHandler, ITrappyClientSceneContextInjector
    {
        [SerializeField]
        private Image m_FieldsImage;

        [SerializeField]
        private Image m_TrapImage;

        [SerializeField]
        private Image m_SpringTrapImage;
        
        [SerializeField]
        private Image m_DisabledImage;
        
        [SerializeField]
        private Button m_MinimapConfirmButtonPrefab;
        private Button m_MinimapConfirmButtonDisabled;
        private Button m_MinimapConfirmButton;
        private bool m_TrapPlaced;
        private Vector2Int m_BombPosition;

        private TrappyClientState.TrapType m_TrapType;

        /// <summary>
        /// Each cell is 136 canvas units square; offset is the canvas point of grid cell
        /// (offsetXField, 0).
        /// </summary>
        float gridSizeX = 136;
        float gridSizeY = 136;
        private Vector2 offset = new Vector2(35, 425);
        /// <summary>
        /// Columns below this index are neither drawn nor selectable.
        /// </summary>
        private int offsetXField = 2;

        private List<Image> m_FieldItemObjects = new List<Image>();

        public TrappyClientState.TrapType TrapType { set => m_TrapType = value; }

        public TrappyClientSceneContext TrappyClientSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_TrapImage.gameObject.SetActive(false);
            m_SpringTrapImage.gameObject.SetActive(false);
            m_TrapPlaced = false;
            m_DisabledImage.gameObject.SetActive(false);
            
            // Buttons from a previous enable are destroyed before new ones are made, so each
            // showing has exactly one pair.
            if (m_MinimapConfirmButton) Destroy(m_MinimapConfirmButton.gameObject);
            if (m_MinimapConfirmButtonDisabled) Destroy(m_MinimapConfirmButtonDisabled.gameObject);
            m_MinimapConfirmButton = Instantiate(m_MinimapConfirmButtonPrefab, transform);

            var m_Text = m_MinimapConfirmButton.GetComponentInChildren<TMP_Text>();
            if (m_Text)
            {
                m_Text.SetNapText("TRAPPY_Place_A_Mine".NapLocalized());
            }

            m_MinimapConfirmButton.onClick.AddListener(SendToServer);
            m_MinimapConfirmButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -870);
            
            // The disabled twin is cloned from the live button after its label and position are
            // set, so it looks the same but cannot be clicked. It stays visible until a cell is
            // picked.
            m_MinimapConfirmButtonDisabled = Instantiate(m_MinimapConfirmButton, transform);
            m_MinimapConfirmButtonDisabled.interactable = false;
            
            // The live button stays hidden until OnPointerClick accepts a cell.
            m_MinimapConfirmButton.gameObject.SetActive(false);

            var markers = m_MinimapConfirmButton.transform.GetComponentsInChildren<UI.PlayerColoredGraphic>(true);

            foreach(var marker in markers)
            {
                marker.SetPlayer(PlayerData.LocalData);
            }

            m_FieldItemObjects.ForEach(i => Destroy(i.gameObject));
            m_FieldItemObjects.Clear();
            // Every cell from column offsetXField onward that fails CanPlaceBomb gets a marker, so
            // blocked cells and excluded rows all appear greyed out.
            for (int i = offsetXField; i < TrappyClientSceneContext.TrappyClientUI.FieldsSize.x; i++)
            {
                for (int j = 0; j < TrappyClientSceneContext.TrappyClientUI.FieldsSize.y; j++)
                {
                    Vector2Int pos = new Vector2Int(i, j);
                    if (!CanPlaceBomb(pos))
                    {
                        GenerateItem(pos);
                    }
                }
            }
        }
        
        void GenerateItem(Vector2Int position)
        {
            // Spike cells get the spring-trap image instead of the plain disabled one.
            var disabledImageItem = Instantiate(TrappyClientSceneContext.TrappyClientUI.Spikes.Contains(position) ? m_SpringTrapImage : m_DisabledImage, transform, false);
            disabledImageItem.rectTransform.anchoredPosition = new Vector2(gridSizeX * (position.x - offsetXField), gridSizeY * position.y) + offset;
            disabledImageItem.gameObject.SetActive(true);
            m_FieldItemObjects.Add(disabledImageItem);
        }
        
        /// <summary>
        /// A trap may go only on an unblocked cell outside row 0, row 1 and the last row; on a
        /// 7-row board, rows 2 to 5 remain.
        /// </summary>
        bool CanPlaceBomb(Vector2Int position)
        {
            return !TrappyClientSceneContext.TrappyClientUI.BlockedFields.Contains(position) &&
                   position.y != TrappyClientSceneContext.TrappyClientUI.FieldsSize.y -1 &&
                   position.y != 0 &&
                   position.y != 1;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The press and release points are both converted to cells, and a tap whose finger
            // moved to another cell is ignored.
            var pressPosition = ScreenToCanvasPos(eventData.pressPosition) - offset;
            var pressX = Mathf.FloorToInt(pressPosition.x / gridSizeX);
            var pressY = Mathf.FloorToInt(pressPosition.y / gridSizeY);

            var position = ScreenToCanvasPos(eventData.position) - offset;
            var posX = Mathf.FloorToInt(position.x / gridSizeX);
            var posY = Mathf.FloorToInt(position.y / gridSizeY);

            if(pressX != posX || pressY != posY)
            {
                return;
            }

            // Screen column 0 is grid column offsetXField. For example, a release at canvas (335,
            // 575) gives screen cell (2,1) and grid cell (4,1).
            posX += offsetXField;
            if (Mathf.Clamp(posX, offsetXField, TrappyClientSceneContext.TrappyClientUI.FieldsSize.x - 1) != posX ||
                Mathf.Clamp(posY, 0, TrappyClientSceneContext.TrappyClientUI.FieldsSize.y - 1) != posY)
            {
                return;
            }
            
            if (!CanPlaceBomb(new Vector2Int(posX, posY)))
            {
                return;
            }
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_PLACINGTRAP);
            m_BombPosition = new Vector2Int(posX, posY);
            // Bombs are drawn 80 units above their cell; springs sit on it.
            ShowTrap(m_TrapType == TrappyClientState.TrapType.BOMB ? m_TrapImage : m_SpringTrapImage, m_TrapType == TrappyClientState.TrapType.BOMB ? 80 : 0);
            m_TrapPlaced = true;
            
            m_MinimapConfirmButton.gameObject.SetActive(true);
            m_MinimapConfirmButtonDisabled.gameObject.SetActive(false);
            var markers = m_MinimapConfirmButton.transform.GetComponentsInChildren<UI.PlayerColoredGraphic>(true);

            foreach (var marker in markers)
            {
                marker.SetPlayer(PlayerData.LocalData);
            }

        }
        
        void ShowTrap(Image trapImage, float yOffset = 0)
        {
            trapImage.gameObject.SetActive(true);
            trapImage.rectTransform.anchoredPosition = new Vector2(gridSizeX * (m_BombPosition.x - offsetXField), gridSizeY * m_BombPosition.y + yOffset) + offset;
            trapImage.rectTransform.SetAsLastSibling();
        }

        /// <summary>
        /// Sends the last accepted cell together with the trap type set by the client UI.
        /// </summary>
        public void SendToServer()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
            KNEvents.Instance.Raise(new Trappy_SendTrapPosition{X = m_BombPosition.x, Y = m_BombPosition.y, TrapType = m_TrapType });
        }

        private Vector2 ScreenToCanvasPos(Vector2 screenPos)
        {
            Vector2 pos;
            // Converts into the minimap image's local space using the main camera, so the result
            // is relative to that rect's pivot.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_FieldsImage.rectTransform, screenPos, Camera.main, out pos);

            return pos;
        }
    }
}
