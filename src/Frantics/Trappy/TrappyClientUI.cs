/*
 * Drives the client's trap-placement screen. On entering the place-traps state it reads the board
 * from the synced client state and rebuilds grid marker images for balloons, obstacles, spikes and
 * players. It then shows the minimap the player taps. The occupied-cell lists are exposed as
 * BlockedFields, which the minimap uses to decide where a trap may go. The button handlers raise
 * turn-state events that the client manager forwards to the server.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Trappy
{
    public class TrappyClientUI : UIClientGameSpecific, ITrappyClientSceneContextInjector
    {
        [SerializeField]
        private Transform m_GridTransform;

        [SerializeField]
        private TrappyFieldsClientUI m_FieldsUI;

        [SerializeField]
        private Image m_FieldItemImagePrefab;
        public TrappyClientSceneContext TrappyClientSceneContext { get; set; }

        private Vector2Int m_FieldsSize = new Vector2Int(0, 0);
        public Vector2Int FieldsSize { get { return m_FieldsSize; } }
        
        private List<Vector2Int> m_Obstacles = new List<Vector2Int>();
        private List<Vector2Int> m_Spikes = new List<Vector2Int>();
        private List<Vector2Int> m_Players = new List<Vector2Int>();
        private List<Vector2Int> m_Balloon = new List<Vector2Int>();
        private List<Image> m_FieldItemObjects = new List<Image>();

        private List<Vector2Int> m_AllDirection = new List<Vector2Int>()
        {
            Vector2Int.left,
            Vector2Int.right,
            Vector2Int.up,
            Vector2Int.down
        };

        /// <summary>
        /// Built fresh on every read by concatenating all four occupied-cell lists, so each call
        /// inside a loop repeats the copy.
        /// </summary>
        public List<Vector2Int> BlockedFields
        {
            get
            {
                var list = new List<Vector2Int>();
                list.AddRange(m_Obstacles);
                list.AddRange(Spikes);
                list.AddRange(m_Players);
                list.AddRange(m_Balloon);
                return list;
            }
        }

        public List<Vector2Int> Spikes { get => m_Spikes; set => m_Spikes = value; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            
            CreateCoroutineState(TrappyUIClientStates.PLACE_TRAPS, null, OnEnterPlaceTrapsState, OnExitPlaceTrapsState);
        }

        /// <summary>
        /// Passes the new state's trap type to the minimap, which uses it for its tap preview and
        /// the event it sends.
        /// </summary>
        public override void SetClientState(BaseClientState clientState)
        {
            base.SetClientState(clientState);
            m_FieldsUI.TrapType = (m_ClientState as TrappyClientState).TrapToPlace;
        }

        IEnumerator OnEnterPlaceTrapsState(FSMState fromState)
        {
            global::Vibration.Vibrate(250);
            var clientState = (m_ClientState as TrappyClientState);

            // The size must be set before GenerateItems runs, because both its bounds check and
            // GenerateItem's anchoring depend on it.
            m_FieldsSize = new Vector2Int(clientState.FieldsSizeX, clientState.FieldsSizeY);
            
            ClearFields();

            // The lists are cleared first because GenerateItems skips any cell already in
            // BlockedFields; stale entries would suppress new markers.
            m_Balloon.Clear();
            m_Obstacles.Clear();
            m_Spikes.Clear();
            m_Players.Clear();
            
            // Order matters: earlier lists claim cells first, so spikes and players never take a
            // cell already held by a balloon or obstacle. Balloons and players also claim their
            // free neighbours.
            GenerateItems(clientState.BallonPosition, ref m_Balloon,true);
            GenerateItems(clientState.ObstaclesPosition, ref m_Obstacles, false);
            
            GenerateItems(clientState.SpikesPosition, ref m_Spikes, false);
            GenerateItems(clientState.PlayersPosition, ref m_Players,true, true);
            
            m_FieldsUI.gameObject.SetActive(true);

            D.GameLog("clientState.SpikesPosition: " + string.Join(", ", clientState.SpikesPosition.Select(x => x.ToString()).ToArray()));
            D.GameLog("m_Spikes: " + string.Join(", ", m_Spikes.Select(x => x.x + ", " + x.y).ToArray()));
            
            yield return null;
        }

        void ClearFields()
        {
            foreach (var image in m_FieldItemObjects)
            {
                Destroy(image.gameObject);
            }
            m_FieldItemObjects.Clear();
        }

        /// <summary>
        /// Reads positions as consecutive x,y byte pairs, advancing i twice per pair, and skips any
        /// cell that is already blocked. With safePlaceGenerate, each in-bounds, unblocked
        /// orthogonal neighbour is added to the same list. Example: a balloon at (2,0) on a 5x5
        /// board adds (1,0), (3,0) and (2,1), while (2,-1) fails the bounds check.
        /// </summary>
        void GenerateItems(byte[] positions, ref List<Vector2Int> items, bool safePlaceGenerate, bool isPlayers = false)
        {
            if (positions == null)
            {
                return;
            }
            
            for (int i = 0; i < positions.Length; i++)
            {
                var position = new Vector2Int(positions[i], positions[i + 1]);
                i++;

                if (BlockedFields.Contains(position))
                {
                    continue;
                }
                
                GenerateItem(position, ref items);

                if (safePlaceGenerate)
                {
                    for (int k = 0; k < m_AllDirection.Count; k++)
                    {
                        var tempPos = position + m_AllDirection[k];
                    
                        // If Clamp changes a coordinate, the neighbour lies outside 0..size-1 on
                        // that axis.
                        if (Mathf.Clamp(tempPos.x, 0, m_FieldsSize.x - 1)!= tempPos.x || Mathf.Clamp(tempPos.y, 0, m_FieldsSize.y - 1)!= tempPos.y)
                        {
                            continue;
                        }
                    
                        if (!BlockedFields.Contains(tempPos))
                        {
                            GenerateItem(tempPos, ref items);
                        }
                    }
                }   
            }
        }

        /// <summary>
        /// Cells are 1024 units wide; x grows to the right, and y is flipped so the last row sits
        /// at the top. On a 5-row board, cell (1,4) anchors at (1536, -512) and cell (1,0) at
        /// (1536, -4608).
        /// </summary>
        Image GenerateItem(Vector2Int position, ref List<Vector2Int> items)
        {
            var trapImage = Instantiate(m_FieldItemImagePrefab, m_GridTransform, false);
            trapImage.rectTransform.anchoredPosition = new Vector2(1024  * position.x + 512, -1024  * ( m_FieldsSize.y - 1 - position.y) - 512 );
        
            m_FieldItemObjects.Add(trapImage);
            items.Add(position);
            return trapImage;
        }

        /// <summary>
        /// Hides the minimap; the minimap rebuilds its contents in OnEnable when it is shown on the
        /// next entry.
        /// </summary>
        void OnExitPlaceTrapsState(FSMState toState)
        {
            StopAllCoroutines();
            m_FieldsUI.gameObject.SetActive(false);
        }
        
        public void OnClickTrapPlaceButton()
        {
            // Raises turn state 2 only while the synced trap count is above zero; otherwise the
            // click does nothing.
            int trapCount = (m_ClientState as TrappyClientState).TrapCount;

            if (trapCount > 0)
            {
                KNEvents.Instance.Raise(new Trappy_ChangeTurnStateEvent {StateNumber = 2});
            }
        }

        public void OnClickMoveButton()
        {
            KNEvents.Instance.Raise(new Trappy_ChangeTurnStateEvent {StateNumber = 1});
        }
    }

    /// <summary>
    /// Raised by the minimap's confirm button and sent to the server by the client manager.
    /// </summary>
    public class Trappy_SendTrapPosition : KNBaseEvent
    {
        public int X;
        public int Y;
        public TrappyClientState.TrapType TrapType;
    }
    
    public class Trappy_ChangeTurnStateEvent : KNBaseEvent
    {
        public int PlayerId;
        public byte StateNumber;
    }
    
    public class Trappy_PlayerPickUpFlag : KNBaseEvent
    {
        public string PlayerGuid;
        public Vector2Int Position;
    }
    
    public class Trappy_PlayerKilled : KNBaseEvent
    {
    }
    
}
