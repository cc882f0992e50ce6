/*
 * Keeps the logical grid of the Trappy board and the noodle-soup flag that players carry. A lazily
 * built dictionary of columns, keyed by x, holds one FieldStruct per cell with its type, occupant
 * guid, bomb and spring-trap placer guids and any mine warning; most cell queries bound-check
 * through IsInField before indexing it. Scene items register their cell types, players report
 * moves through RefreshPlayerPosition, and trap placement, trap triggering and neighbour warnings
 * update the same cells. The flag moves between a grid cell and a player's head bone through
 * PickUpFlag and DropFlag, and Reset returns cells, flag and trap layout to their start state.
 */
using DG.Tweening;
using LansaRex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.Trappy
{
    public class TrappyFieldsManager : GalvoNor.BaseGameObject, ITrappySceneContextInjector
    {
        /// <summary>
        /// Cell holding the flag, in grid coordinates; Reset restores this same (5, 8). Assign
        /// through SoupPosition when the world object must move too.
        /// </summary>
        private Vector2Int m_SoupPosition = new Vector2Int(5, 8);

        [SerializeField] private GameObject m_FieldsPlane;

        [SerializeField]
        private GameObject m_NoodleSoup;
        /// <summary>
        /// Cached in Awake for Update; stays null when m_NoodleSoup is unassigned, which turns the
        /// per-frame scale fix off.
        /// </summary>
        private Transform m_NoodleSoupTransform;

        [SerializeField]
        private Animator m_LeftShades;

        [SerializeField]
        private Animator m_RightShades;

        /// <summary>
        /// World position of the soup captured in Awake, before any pickup, and written back by
        /// Reset.
        /// </summary>
        private Vector3 m_OriginalFlagPosition;

        //Minimap camera 
        [SerializeField]
        private Camera m_MinimapCamera;

        [SerializeField]
        private Transform m_TrapsRandomSpawner;
        /// <summary>
        /// Direct children of m_TrapsRandomSpawner, one per alternative trap layout; exactly one is
        /// active after ChooseOneTrapsSetup.
        /// </summary>
        List<Transform> m_TrapsRandomSpawners;

        /// <summary>
        /// Static, so shared by every instance; Awake overwrites it with the rules' size, and the
        /// grid is built from whatever value it holds when Fields is first read.
        /// </summary>
        public static Vector2Int FieldsSize = new Vector2Int(9, 9);

        private bool m_IsInitialized = false;
        /// <summary>
        /// Indexed as m_Fields[x][y]. Methods that read m_Fields directly need Fields to have been
        /// read once so the columns exist.
        /// </summary>
        private Dictionary<int, List<FieldStruct>> m_Fields = new Dictionary<int, List<FieldStruct>>();
        List<GameObject> m_TrapPickups = new List<GameObject>();

        TrappyPlayer m_FlagPlayer = null;

        // Used for special tutorial events
        bool m_FlagOnInitialPlace;
        int m_CurrentTrapSetupIdx = -1;

        /// <summary>
        /// Handles of the last warning and scared sounds, kept so CheckNearbyTraps does not start a
        /// new one while the previous is still playing.
        /// </summary>
        GalvoNor.Audio.AudioClipHandle m_TrapSound;
        GalvoNor.Audio.AudioClipHandle m_AnimalSound;

        #region Inject properties

        public TrappySceneContext Trappy { get; set; }

        #endregion

        #region Getters and setters

        public GameObject FieldsPlane { get { return m_FieldsPlane; } }
        public GameObject NoodleSoup { get { return m_NoodleSoup; } }
        public Vector2Int SoupPosition
        {
            get { return m_SoupPosition; }
            // Moves the soup too: the cell corner is the plane position plus (x, 0.01, y), then a
            // fixed offset is added. For (5, 8) the soup lands at plane + (5.5, 1.21, 8.3).
            set
            {
                m_SoupPosition = value;
                Vector3 fieldsPosition = m_FieldsPlane.transform.position + new Vector3(m_SoupPosition.x, 0.01f, m_SoupPosition.y);
                m_NoodleSoup.transform.position = fieldsPosition + new Vector3(0.5f, 1.2f, 0.3f);
            }
        }

        public Camera MinimapCamera { get { return m_MinimapCamera; } }
        public TrappyPlayer PlayerWithFlag { get { return m_FlagPlayer; } }

        public Dictionary<int, List<FieldStruct>> Fields
        {
            get
            {
                // Built once on first read; later changes to FieldsSize do not resize it. A 9×9
                // size gives keys 0..8, each with 9 cells whose Position equals their (x, y)
                // index.
                if (m_IsInitialized == false)
                {
                    // Create a x*y grid book
                    for (int i = 0; i < FieldsSize.x; i++)
                    {
                        List<FieldStruct> column = new List<FieldStruct>();
                        for (int j = 0; j < FieldsSize.y; j++)
                        {
                            column.Add(new FieldStruct
                            {
                                PlayerId = null,
                                Position = new Vector2Int(i, j)
                            });
                        }
                        m_Fields.Add(i, column);
                    }
                    m_IsInitialized = true;
                }
                return m_Fields;
            }
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();

            // Must run first, since Trappy supplies the rules read below.
            this.Inject(gameObject);
            m_OriginalFlagPosition = m_NoodleSoup.transform.position;
            // Fields should not be read before this line, or the grid keeps the earlier size.
            FieldsSize = Trappy.TrappyRules.FieldsSize;

            m_TrapsRandomSpawners = m_TrapsRandomSpawner.GetChildren().ToList();

            m_FlagOnInitialPlace = true;

            ChooseOneTrapsSetup();

            if (m_NoodleSoup != null)
            {
                m_NoodleSoupTransform = m_NoodleSoup.transform;
            }
        }

        private void Update()
        {
            if (m_NoodleSoupTransform != null)
            {
                // Reasserted every frame because the soup may be parented to a scaled head bone;
                // this keeps its world size at one.
                m_NoodleSoupTransform.SetWorldScale(Vector3.one);
            }
        }


        #region Trap Methods

        /// <summary>
        /// Integer Random.Range excludes its upper bound, so three layouts give index 0, 1 or 2;
        /// all layouts are deactivated before the chosen one is activated.
        /// </summary>
        private void ChooseOneTrapsSetup()
        {
            // We choose one trapsSetup
            m_CurrentTrapSetupIdx = UnityEngine.Random.Range(0, m_TrapsRandomSpawners.Count);

            // First we disable all the traps setup
            m_TrapsRandomSpawners.ForEach(t => t.gameObject.SetActive(false));

            // Then enable the chosen one
            m_TrapsRandomSpawners[m_CurrentTrapSetupIdx].gameObject.SetActive(true);

            // Must follow the activation: GetComponentsInChildren skips inactive objects by
            // default, so only the chosen layout's traps are reached.
            EnabledSpringTraps(true);
        }

        public void EnabledSpringTraps(bool enabled)
        {
            m_TrapsRandomSpawner.GetComponentsInChildren<TrappyFieldItem>().ToList()
                .ForEach(f => f.EnabledTrap(enabled));
        }

        #endregion

        #region Flag

        public void HideFlag()
        {
        }

        /// <summary>
        /// Does nothing unless both shade animators are assigned.
        /// </summary>
        public void RevealFlag()
        {
            // Shades Animation reverse
            if (m_LeftShades != null && m_RightShades != null)
            {
                StartCoroutine(OpenShades(2f));
            }
        }

        public IEnumerator OpenShades(float delay)
        {
            yield return new WaitForSeconds(delay);

            m_LeftShades.SetTrigger("Open");
            m_RightShades.SetTrigger("Open");
        }

        /// <summary>
        /// Started only on the first flag pickup after Awake or Reset.
        /// </summary>
        IEnumerator CloseYataiShades()
        {
            yield return new WaitForSeconds(0.3f);
            m_LeftShades.SetTrigger("Close");
            m_RightShades.SetTrigger("Close");
        }


        #endregion

        #region Fields Manager Methods

        /// <summary>
        /// No bounds check here, so offset must lie inside the grid. Bombs and spring traps go to
        /// separate lists, the same guid may appear several times on one cell, and only the bomb
        /// list is seen by the trap queries.
        /// </summary>
        public void PlaceTrapByPlayer(string guid, Vector2Int offset, TrappyClientState.TrapType trapType = TrappyClientState.TrapType.BOMB)
        {
            D.GameLog("Place trap received from player " + guid + ", offset: " + offset + ", trapType: " + trapType, null);
            Vector2Int pos = offset;
            if (trapType == TrappyClientState.TrapType.BOMB)
            {
                Fields[pos.x][pos.y].TrapsByPlayer.Add(guid);
            }
            else
            {
                Fields[pos.x][pos.y].SpringTrapsByPlayer.Add(guid);
            }
        }

        /// <summary>
        /// Candidates are NORMAL cells outside rows 0, 1 and the last row, minus the soup cell;
        /// with 9 rows that is y = 2..7. Existing traps do not affect the choice, so a cell can
        /// receive more than one.
        /// </summary>
        public void PlaceRandomTrapByPlayer(string guid, TrappyClientState.TrapType trapType = TrappyClientState.TrapType.BOMB)
        {
            Vector2Int pos = new Vector2Int();

            // Place traps randomly where not have been already placed and not are spawn points
            List<Vector2Int> posibilities = new List<Vector2Int>();
            for (int i = 0; i < m_Fields.Count; i++)
            {
                for (int j = 2; j < m_Fields[i].Count - 1; j++)
                {
                    if (m_Fields[i][j].FieldType == FieldType.NORMAL && m_Fields[i][j].Position != m_SoupPosition)
                    {
                        posibilities.Add(m_Fields[i][j].Position);
                    }
                }
            }

            pos = posibilities.Random();
            PlaceTrapByPlayer(guid, pos, trapType);
        }

        /// <summary>
        /// Only OBSTACLE blocks; traps, spikes and occupants do not make a cell unfree. Outside the
        /// grid it is false.
        /// </summary>
        public bool IsFieldFree(Vector2Int position)
        {
            return IsInField(position) && Fields[position.x][position.y].FieldType != FieldType.OBSTACLE;
        }

        public bool IsPlayerOnField(Vector2Int position)
        {
            return IsInField(position) && Fields[position.x][position.y].PlayerId != null;
        }

        public TrappyPlayer GetPlayerOnField(Vector2Int position)
        {
            if (IsInField(position) && Fields[position.x][position.y].PlayerId != null)
            {
                return Trappy.PlayerManager.GetPlayerFromGuid<TrappyPlayer>(Fields[position.x][position.y].PlayerId);
            }
            return null;
        }

        /// <summary>
        /// Triggers the oldest bomb: the first guid is returned and removed. The warning is cleared
        /// so ShowMineWarning, which skips warned cells, can re-show it a second later if bombs
        /// remain. Example: [A, B] yields A and leaves [B], warned with A's index.
        /// </summary>
        public bool CheckTrapOnField(Vector2Int position, out string playerGuid)
        {
            FieldStruct field = GetField(position);
            if (field != null && field.HasSomeMine)
            {
                playerGuid = field.TrapsByPlayer[0];
                field.TrapsByPlayer.RemoveAt(0);

                field.ClearMineWarning();
                if (field.HasSomeMine)
                {
                    // Show the visual part, but not as a mine warning since we already triggered it
                    StartCoroutine(ShowMineWarning(position, Trappy.PlayerManager.GetPlayerIndex(playerGuid), 1f));
                }
                return true;
            }
            playerGuid = null;
            return false;
        }

        /// <summary>
        /// Counts only bombs; spring traps live in a separate list and are ignored here and by
        /// IsFieldSafe.
        /// </summary>
        public bool IsTrapOnField(Vector2Int position)
        {
            return IsInField(position) && Fields[position.x][position.y].TrapsByPlayer.Count > 0;
        }

        public bool IsSpikeOnField(Vector2Int position)
        {
            return IsInField(position) && Fields[position.x][position.y].FieldType == FieldType.SPIKE_TRAP;
        }

        public bool IsFieldCompletelyFree(Vector2Int position)
        {
            return IsInField(position) && IsFieldFree(position) && !IsSpikeOnField(position) && !IsTrapOnField(position);
        }

        /// <summary>
        /// Unlike IsFieldCompletelyFree, an obstacle cell still counts as safe.
        /// </summary>
        public bool IsFieldSafe(Vector2Int position)
        {
            return IsInField(position) && !IsSpikeOnField(position) && !IsTrapOnField(position);
        }

        /// <summary>
        /// IsFieldFree checks bounds first, so the index is reached only inside the grid. Spikes
        /// and obstacles make it false, but a bomb marked by a mine warning still reports safe when
        /// Random.value exceeds 0.5, about half the time; an unwarned bomb is not seen.
        /// </summary>
        public bool IsFieldVisualySafe(Vector2Int position)
        {
            return IsFieldFree(position) && !IsSpikeOnField(position) && (!Fields[position.x][position.y].HasMineWarning || UnityEngine.Random.value > .5f);
        }

        FieldStruct GetField(Vector2Int position)
        {
            if (IsInField(position))
            {
                return Fields[position.x][position.y];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Out-of-grid positions report NORMAL, so this alone cannot tell them from an empty cell.
        /// </summary>
        public FieldType GetFieldType(Vector2Int position)
        {
            if (IsInField(position))
            {
                return Fields[position.x][position.y].FieldType;
            }
            return FieldType.NORMAL;
        }

        /// <summary>
        /// The old cell is cleared only if it still names this guid, so a player who already moved
        /// in is kept. An out-of-grid new position leaves the player off the board.
        /// </summary>
        public void RefreshPlayerPosition(string guid, Vector2Int oldPosition, Vector2Int newPosition)
        {
            if (IsInField(oldPosition) && Fields[oldPosition.x][oldPosition.y].PlayerId == guid)
            {
                Fields[oldPosition.x][oldPosition.y].PlayerId = null;
            }

            if (IsInField(newPosition))
            {
                Fields[newPosition.x][newPosition.y].PlayerId = guid;
            }
        }

        #endregion

        /// <summary>
        /// True when nobody carries the flag and the position is the soup cell, or when the soup's
        /// x is -1 and the position is in the last row; with 9 rows that is y = 8 at any x.
        /// </summary>
        internal bool IsFlagOnField(Vector2Int position)
        {
            // Already picked up
            if (m_FlagPlayer != null)
            {
                return false;
            }
            // Is in the soup position or outside the limit of the yatai
            if (m_SoupPosition.x == position.x && m_SoupPosition.y == position.y ||
                (m_SoupPosition.x == -1 && position.y == FieldsSize.y - 1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps into the plane's local space and rounds x and z - 1: local (3.2, y, 5.6) becomes
        /// (3, 5). The overload below clears the stored object, then the item's GameObject is
        /// recorded so PickUpItem can destroy it.
        /// </summary>
        public void RegisterItem(Transform transform, FieldType fieldType)
        {
            Vector3 initialPosition = m_FieldsPlane.transform.InverseTransformPoint(transform.position);
            Vector2Int position = new Vector2Int(Mathf.RoundToInt(initialPosition.x), Mathf.RoundToInt(initialPosition.z - 1));
            RegisterItem(position, fieldType);
            if (IsInField(position))
            {
                Fields[position.x][position.y].GameObject = transform.gameObject;
            }
        }

        public void RegisterItem(Vector2Int position, FieldType fieldType)
        {
            if (IsInField(position))
            {
                FieldStruct field = Fields[position.x][position.y];
                field.FieldType = fieldType;
                // No item object is known here; the Transform overload supplies it.
                field.GameObject = null;
            }
        }

        /// <summary>
        /// Turns the cell back to NORMAL and destroys its registered object, if any.
        /// </summary>
        public void PickUpItem(Vector2Int position)
        {
            if (IsInField(position))
            {
                FieldStruct field = Fields[position.x][position.y];
                field.FieldType = FieldType.NORMAL;
                if (field.GameObject != null)
                {
                    m_TrapPickups.Remove(field.GameObject);
                    Destroy(field.GameObject);
                    field.GameObject = null;
                }
            }
        }

        /// <summary>
        /// Fails if the soup is inactive. Otherwise the rigidbody goes kinematic so physics does
        /// not pull it off the head, it is parented keeping world position, then given a fixed
        /// local pose.
        /// </summary>
        public bool PickUpFlag(TrappyPlayer player)
        {
            if (!m_NoodleSoup.activeSelf)
            {
                return false;
            }

            m_NoodleSoup.GetComponent<Rigidbody>().isKinematic = true;
            m_NoodleSoup.transform.SetParent(player.AvatarView.GetBoneTransform(Avatars.AvatarSkeletonInfo.SkeletonBones.HEAD), true);

            // Correct scale
            m_NoodleSoup.transform.SetWorldScale(Vector3.one);
            // Local rotations and position in the hat
            m_NoodleSoup.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 70));
            m_NoodleSoup.transform.localPosition = new Vector3(-0.012f, 0.0035f, 0);

            // Ramen head particles
            var particles = m_NoodleSoup.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in particles)
            {
                particle.SetEmissionEnabled(true);
            }
            m_FlagPlayer = player;

            GalvoNor.KNEvents.Instance.Raise(new Trappy_PlayerPickUpFlag()
            {
                PlayerGuid = m_FlagPlayer.Guid,
                Position = m_SoupPosition
            });

            AudioHelper.PlayAudio(AudioList.Sounds.GEN_CROWDCHEER);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_PUFF_SMOKE);

            // Only the first pickup since Awake or Reset closes the shades and may start the flag
            // tutorial; pickups after a drop play the carrier's excited sound instead.
            if (m_FlagOnInitialPlace)
            {
                StartCoroutine(CloseYataiShades());
                if (Trappy.Config.IsTutorial && !Trappy.SpecificTutorial.PlayedFlagTutorial)
                    StartCoroutine(Trappy.SpecificTutorial.FlagTutorial());
            }
            else
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXCITED, player.AvatarInfo.AvatarID);
            }
            m_FlagOnInitialPlace = false;
            return true;
        }

        /// <summary>
        /// Parented with worldPositionStays false, then the SoupPosition setter places it over
        /// fieldPosition in world space; the rigidbody becomes non-kinematic so physics acts on it
        /// again.
        /// </summary>
        public void DropFlag(TrappyPlayer player, Vector2Int fieldPosition)
        {
            // To avoid scale and distance problems.
            m_NoodleSoup.transform.localScale = Vector3.one;
            m_NoodleSoup.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_NoodleSoup.transform.SetParent(Trappy.cachedTransform, false);
            SoupPosition = fieldPosition;
            m_NoodleSoup.GetComponent<Rigidbody>().isKinematic = false;
            m_FlagPlayer = null;
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_CROWDBOO);
        }

        public List<Vector2Int> GetAllPlayersPosition()
        {
            return Trappy.PlayerManager.Players.Select(p => ((TrappyPlayer)p).FieldPosition).ToList();
        }

        public List<Vector2Int> GetAllItemsPosition(FieldType fieldType)
        {
            List<Vector2Int> playerPositionList = new List<Vector2Int>();
            for (int i = 0; i < FieldsSize.x; i++)
            {
                for (int j = 0; j < FieldsSize.y; j++)
                {
                    if (Fields[i][j].FieldType == fieldType)
                    {
                        playerPositionList.Add(new Vector2Int(i, j));
                    }
                }
            }
            return playerPositionList;
        }

        /// <summary>
        /// Checks only the four orthogonal neighbours, not the cell itself, starting a warning for
        /// each bomb. Sounds restart only once the previous ones finish, and the player gets one
        /// vibration pair per trap.
        /// </summary>
        public int CheckNearbyTraps(Vector2Int position, int playerID)
        {
            int trapCount = 0;
            for (int i = 0; i < Vector2Int.FourDirections.Count; i++)
            {
                Vector2Int optionalPosition = position + Vector2Int.FourDirections[i];
                if (IsTrapOnField(optionalPosition))
                {
                    trapCount++;
                    // Show the visual part
                    StartCoroutine(ShowMineWarning(optionalPosition, playerID));
                }
            }

            if (trapCount > 0)
            {
                Frantics.PlayerComponents.ServerPlayer player = Trappy.PlayerManager.GetPlayerFromIndex(playerID);
                if (m_TrapSound != null)
                {
                    if (!m_TrapSound.IsPlaying)
                        m_TrapSound = AudioHelper.PlayAudio(AudioList.Sounds.TRAPPY_MINEWARNING);
                }
                else
                {
                    m_TrapSound = AudioHelper.PlayAudio(AudioList.Sounds.TRAPPY_MINEWARNING);
                }

                if (m_AnimalSound != null)
                {
                    if (!m_AnimalSound.IsPlaying)
                        m_AnimalSound = AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SCAREDFALL, player.AvatarInfo.AvatarID);
                }
                else
                {
                    m_AnimalSound = AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SCAREDFALL, player.AvatarInfo.AvatarID);
                }

                // With two traps the pattern becomes [0, 250, 500, 250, 500].
                List<long> pattern;

                // Accumulate all the trap sounds,
                // start at 0 so first loop uses 250 as pause time
                var numTrapCountPattern = new List<long>
                {
                    0 //Pattern index 0 is ignored since it contains the number of millisec to wait before starting the pattern.
                  // [1..end] means vibrate, pause alternations
                };

                // As much vibrations as traps being triggered in this moment and a little bit of pause in between
                pattern = numTrapCountPattern;
                for (int i = 0; i < trapCount; i++)
                {
                    pattern.Add(250);
                    pattern.Add(500);
                }

                // take the pattern accumulated and sent as vibration
                Trappy.LevelNetworking.SendToClient(new Frantics.Core.VibrateMessage()
                {
                    Pattern = pattern.ToArray()
                }, player.Guid, NetworkSender.Channel.Reliable);
            }
            return trapCount;
        }

        #region CLEAN

        /// <summary>
        /// Order matters: SoupPosition moves the soup, then its world position is overwritten with
        /// the one saved in Awake. Cells keep obstacle and spawn types but lose occupants, traps,
        /// warnings and spike types; a new trap layout is then chosen.
        /// </summary>
        public void Reset()
        {
            m_NoodleSoup.transform.SetParent(Trappy.cachedTransform, false);
            SoupPosition = new Vector2Int(5, 8);
            m_NoodleSoup.transform.position = m_OriginalFlagPosition;
            m_NoodleSoup.transform.localScale = Vector3.one;
            m_NoodleSoup.transform.localRotation = Quaternion.Euler(Vector3.zero);

            m_FlagOnInitialPlace = true;

            // Also particles cleaning

            var particles = m_NoodleSoup.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in particles)
            {
                particle.Clear();
                particle.SetEmissionEnabled(false);
            }

            m_FlagPlayer = null;

            for (int i = 0; i < FieldsSize.x; i++)
            {
                for (int j = 0; j < FieldsSize.y; j++)
                {
                    m_Fields[i][j].Reset();
                }
            }

            m_TrapPickups.Clear();

            ChooseOneTrapsSetup();
        }

        #endregion

        /// <summary>
        /// Rechecks the cell after the delay, since the bomb may have been triggered or warned
        /// meanwhile. The placer for playerID moves onto the cell and blinks; storing it in
        /// MineWarning lets ClearMineWarning hide it later.
        /// </summary>
        public IEnumerator ShowMineWarning(Vector2Int position, int playerID, float delay = 0)
        {
            D.GameLog("ShowMineWarning  - position: " + position + ", playerID: " + playerID + ", delay: " + delay, null);

            yield return new WaitForSeconds(delay);

            // Check if the placer is already placed at the desired position and stop the
            // function if so
            FieldStruct field = GetField(position);
            if (field == null || field.HasMineWarning || !field.HasSomeMine)
            {
                yield break;
            }

            // Show the visual part
            TrappyTrapPlacer placer = ((TrappyPlayerManager)Trappy.PlayerManager).GetPlacer(playerID);
            placer.Position = position;
            placer.StartBlinking();
            field.MineWarning = placer;
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SCAREDFALL, Trappy.PlayerManager.GetPlayerFromIndex(playerID).AvatarInfo.AvatarID);
        }

        private bool IsInField(Vector2Int position)
        {
            // Valid ranges are 0..FieldsSize.x - 1 and 0..FieldsSize.y - 1; (9, 0) is outside a
            // 9×9 grid.
            if (position.x >= 0 && position.x < FieldsSize.x && position.y >= 0 && position.y < FieldsSize.y)
            {
                return true;
            }
            return false;
        }

        #region Spawn points
        public List<Vector2Int> GetFreeSpawnPoints()
        {
            List<Vector2Int> freeSpawnPoints = new List<Vector2Int>();
            for (int i = 0; i < TrappyFieldsManager.FieldsSize.x; i++)
            {
                for (int j = 0; j < TrappyFieldsManager.FieldsSize.y; j++)
                {
                    if (m_Fields[i][j].FieldType == FieldType.SPAWNPOINT)
                    {
                        if (m_Fields[i][j].PlayerId == null)
                        {
                            freeSpawnPoints.Add(m_Fields[i][j].Position);
                        }
                    }
                }
            }
            return freeSpawnPoints;
        }

        /// <summary>
        /// Compares squared distances; ties keep the first cell in x-then-y order since the test is
        /// strict. From (4, 4), spawns (0, 0) and (8, 8) both score 32 and (0, 0) wins. With no
        /// free spawn it returns (0, 0).
        /// </summary>
        public Vector2Int GetClosestFreeSpawnPoint(Vector2Int position)
        {
            Vector2Int closestPosition = Vector2Int.zero;
            float distance = float.PositiveInfinity;
            for (int i = 0; i < TrappyFieldsManager.FieldsSize.x; i++)
            {
                for (int j = 0; j < TrappyFieldsManager.FieldsSize.y; j++)
                {
                    if (m_Fields[i][j].FieldType == FieldType.SPAWNPOINT)
                    {
                        if (m_Fields[i][j].PlayerId == null)
                        {
                            float newDistance = (position - m_Fields[i][j].Position).SqrMagnitude;
                            if (newDistance < distance)
                            {
                                distance = newDistance;
                                closestPosition = m_Fields[i][j].Position;
                            }
                        }
                    }
                }
            }
            return closestPosition;
        }
        #endregion

        #region CLEAN
        /// <summary>
        /// Also moves the player's occupancy to the chosen cell; returns Vector2Int.invalid and
        /// changes nothing when none is free.
        /// </summary>
        public Vector2Int GetRandFreeSpawnPoint(string guid, Vector2Int oldPosition)
        {
            List<Vector2Int> freeSpawnPoints = GetFreeSpawnPoints();
            if (freeSpawnPoints.Count > 0)
            {
                Vector2Int newPosition = freeSpawnPoints.Random();
                RefreshPlayerPosition(guid, oldPosition, newPosition);
                return newPosition;
            }
            return Vector2Int.invalid;
        }
        #endregion
    }

    /// <summary>
    /// A class, so grid entries are shared references: changes made through GetField or
    /// Fields[x][y] reach the grid.
    /// </summary>
    public class FieldStruct
    {
        public FieldType FieldType;
        public string PlayerId;
        public Vector2Int Position;
        public GameObject GameObject;
        public TrappyTrapPlacer MineWarning;
        /// <summary>
        /// Placer guids in placement order; CheckTrapOnField consumes them from the front.
        /// </summary>
        public List<string> TrapsByPlayer = new List<string>();
        public List<string> SpringTrapsByPlayer = new List<string>();

        public bool HasSomeMine { get { return TrapsByPlayer.Count > 0; } }
        public bool HasMineWarning { get { return MineWarning != null; } }

        #region CLEAN
        /// <summary>
        /// Keeps OBSTACLE and SPAWNPOINT types; only spike cells go back to NORMAL. GameObject and
        /// Position are untouched.
        /// </summary>
        public void Reset()
        {
            PlayerId = null;
            TrapsByPlayer.Clear();
            SpringTrapsByPlayer.Clear();

            if (FieldType == FieldType.SPIKE_TRAP)
                FieldType = FieldType.NORMAL;

            ClearMineWarning();
        }
        #endregion

        public void ClearMineWarning()
        {
            if (HasMineWarning)
            {
                MineWarning.Hide();
                MineWarning = null;
            }
        }
    }
}
