/*
 * Runs the server side of the Heavy players. It picks per-round spawners for players, player zones
 * and balls, creates the balls and each player's zone, and drives round start, round end, stomping
 * and practice balls. Awake sets provisional entry-0 spawners and subscribes to gyro and button
 * events. OnPlayersCreated then initializes every spawner with the real player count, creates
 * balls and zones, and sets m_PlayersInitialized. ResetPlayers re-selects spawners for the current
 * round before the base reset and, once players exist, re-anchors balls and moves zones. Balls
 * stay kinematic from AnchorBalls until ActivateBalls releases them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;

using UnityEngine;

using GalvoNor;


using Random = UnityEngine.Random;

using SceneContext = Frantics.Heavy.HeavySceneContext;

namespace Frantics.Heavy
{
    /// <summary>
    /// Gets its scene context through Inject in Awake. The HeavyPlayer casts below assume that the
    /// base class's Players list holds HeavyPlayer instances.
    /// </summary>
    public class HeavyPlayerManager : ServerPlayerManager, IHeavySceneContextInjector
    {
        #region Data - Interface - Properties

        public HeavySceneContext HeavySceneContext { get; set; }

        #endregion // Data - Interface - Properties


        #region Data - Inspector

        [SerializeField]
        [Tooltip( "Prefab used to spawn player zones. Player zones are objects responsible for spawning items for one particular player." )]
        private HeavyPlayerZone m_PlayerZonePrefab;

        /// <summary>
        /// Pairs the spawner used for three or fewer players with the one used for four or more.
        /// Callers choose between them with PlayerCount &lt;= 3.
        /// </summary>
        [Serializable]
        public struct SpawnManagerOptions
        {
            public SpawnManager m_3PlayerSpawnManager;
            public SpawnManager m_4PlayerSpawnManager;
        }

        [SerializeField]
        [Tooltip( "List of player spawners for each round. List is 0-based, so round 1 is entry 0. If there's not enough items in the list to match the round number, the last entry in the list will be used." )]
        private SpawnManagerOptions[] m_RoundSpecificPlayerSpawners;

        [Tooltip( "List of player zone spawners for each round. List is 0-based, so round 1 is entry 0. If there's not enough items in the list to match the round number, the last entry in the list will be used." )]
        [SerializeField]
        private SpawnManagerOptions[] m_RoundSpecificPlayerZonesSpawners;

        /// <summary>
        /// Entry 0 also serves as the ball fallback when a round index runs past this array,
        /// because Awake stores it as m_SingleBallSpawner or m_MultipleBallsSpawner.
        /// </summary>
        [SerializeField]
        [Tooltip( "List of ball spawners for each round. List is 0-based, so round 1 is entry 0. If there's not enough items in the list to match the round number, the last entry in the list will be used." )]
        private SpawnManager[] m_RoundSpecificBallSpawners;
        /// <summary>
        /// Source of positions for SpawnPracticeBalls only.
        /// </summary>
        [SerializeField]
        private SpawnManager m_PracticeBallSpawner;

        /// <summary>
        /// Optional. ActivateBalls and RoundEnded skip the Open and Close triggers when it is not
        /// assigned.
        /// </summary>
        [SerializeField]
        [Header( "Ball" )]
        private Animator m_BallClawAnimator;

        #endregion // Data - Inspector


        #region Data - Private

        /// <summary>
        /// Zone spawner for the current round. It is re-selected in OnPlayersCreated and
        /// ResetPlayers in step with PlayerSpawnManager.
        /// </summary>
        private SpawnManager m_PlayerZonesSpawner;

        /// <summary>
        /// Awake sets only one of these two, from ball entry 0, depending on HeavyRules.SingleBall.
        /// The other stays null.
        /// </summary>
        private SpawnManager m_SingleBallSpawner;
        private SpawnManager m_MultipleBallsSpawner;
        /// <summary>
        /// Spawner that AnchorBalls and ResetBalls draw from. ResetPlayers updates it each round.
        /// </summary>
        private SpawnManager m_CurrentBallSpawner;

        /// <summary>
        /// False until OnPlayersCreated finishes. ResetPlayers uses it to decide whether it must
        /// initialize spawners itself and whether balls and zones exist yet to reset.
        /// </summary>
        private bool m_PlayersInitialized = false;

        /// <summary>
        /// Parent that player zones are moved under after placement. Awake creates it below the
        /// scene context's transform.
        /// </summary>
        private Transform m_PlayerZoneParent;

        /// <summary>
        /// In single-ball mode this holds the one shared ball. Otherwise it holds one ball per
        /// player, in the order players were visited.
        /// </summary>
        private List<HeavyBall> m_Balls = new List<HeavyBall>();
        private List<GameObject> m_PracticeBalls = new List<GameObject>();

        #endregion // Data - Private


        #region Methods - Overrides

        protected override void Awake()
        {
            base.Awake();

            // Inject must run first, because the lines below read
            // HeavySceneContext.cachedTransform.
            this.Inject( cachedGameObject );

            GameObject playerZoneParent = new GameObject( "PlayerZoneParent" );
            m_PlayerZoneParent = playerZoneParent.transform;
            m_PlayerZoneParent.parent = HeavySceneContext.cachedTransform;

            // The four-player entries are a provisional choice, since the player count is not
            // known yet. OnPlayersCreated chooses again.
            PlayerSpawnManager = m_RoundSpecificPlayerSpawners[0].m_4PlayerSpawnManager;
            m_PlayerZonesSpawner = m_RoundSpecificPlayerZonesSpawners[0].m_4PlayerSpawnManager;

            // With no ball spawners configured, both ball spawner fields and m_CurrentBallSpawner
            // stay null.
            if( m_RoundSpecificBallSpawners.Length > 0 )
            {
                if( HeavyRules.Instance.SingleBall )
                {
                    m_SingleBallSpawner = m_RoundSpecificBallSpawners[0];
                    m_CurrentBallSpawner = m_SingleBallSpawner;
                }
                else
                {
                    m_MultipleBallsSpawner = m_RoundSpecificBallSpawners[0];
                    m_CurrentBallSpawner = m_MultipleBallsSpawner;
                }
            }

            // OnDestroy removes these subscriptions. Gyro input goes to UpdateMovementForID and
            // button presses go to OnButtonDown.
            KNEvents.Instance.AddListener<HeavyGyroAxisMessageEvent>( OnGyroAxisMessage );
            KNEvents.Instance.AddListener<HeavyButtonDownMessageEvent>( OnButtonDown );
        }

        private void OnGyroAxisMessage( HeavyGyroAxisMessageEvent e )
        {
            UpdateMovementForID( e.PlayerGuid, e.Message );
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<HeavyGyroAxisMessageEvent>( OnGyroAxisMessage );
            KNEvents.Instance.RemoveListener<HeavyButtonDownMessageEvent>( OnButtonDown );
        }

        /// <summary>
        /// Puts every player in FREE_MOVING and switches each client's UI to the action button.
        /// RoundStarted calls this.
        /// </summary>
        public void SetPlayersMoving()
        {
            ChangeAllPlayerState( HeavyPlayer.EPlayerState.FREE_MOVING );
            for( int i = 0; i < Players.Count; ++i )
            {
                Players[i].BaseClientState.UIState = UIClientStates.ACTION_BUTTON;
            }
        }

        protected override void OnPlayersCreated()
        {
            base.OnPlayersCreated();

            // Initialize all spawner managers. By initializing maximum for all difrent rounds we ensure enough positions for all players.
            for( int i = 0; i < m_RoundSpecificPlayerSpawners.Length; ++i )
            {
                m_RoundSpecificPlayerSpawners[i].m_3PlayerSpawnManager.Init( PlayerCount );
                m_RoundSpecificPlayerSpawners[i].m_4PlayerSpawnManager.Init( PlayerCount );
            }
            // Now that the count is known, round 0's variant is chosen. For example, 3 players get
            // m_3PlayerSpawnManager and 4 players get m_4PlayerSpawnManager.
            PlayerSpawnManager = PlayerCount <= 3 ? m_RoundSpecificPlayerSpawners[0].m_3PlayerSpawnManager : m_RoundSpecificPlayerSpawners[0].m_4PlayerSpawnManager;

            for( int i = 0; i < m_RoundSpecificPlayerZonesSpawners.Length; ++i )
            {
                m_RoundSpecificPlayerZonesSpawners[i].m_3PlayerSpawnManager.Init( PlayerCount );
                m_RoundSpecificPlayerZonesSpawners[i].m_4PlayerSpawnManager.Init( PlayerCount );
            }
            m_PlayerZonesSpawner = PlayerCount <= 3 ? m_RoundSpecificPlayerZonesSpawners[0].m_3PlayerSpawnManager : m_RoundSpecificPlayerZonesSpawners[0].m_4PlayerSpawnManager;

            // Every ball spawner is initialized here, so ResetPlayers can switch to any round's
            // entry without initializing it.
            for( int i = 0; i < m_RoundSpecificBallSpawners.Length; ++i )
            {
                m_RoundSpecificBallSpawners[i].Init( PlayerCount );
            }

            // CreateBall depends on the ball spawners initialized just above.
            CreateBall();

            // The flag is false in a tutorial and true otherwise.
            SpawnPlayerZonesForAllPlayers( !HeavySceneContext.Config.IsTutorial );

            m_PlayersInitialized = true;
            // Raised after the flag is set and after balls and zones exist.
            KNEvents.Instance.Raise( new Heavy_PlayersInitialized() );
        }

        /// <summary>
        /// In single-ball mode, one ball is spawned and every player is connected to it. Otherwise
        /// SpawnBallForPlayer adds one ball per player. AnchorBalls then makes all balls kinematic
        /// and moves them to points from m_CurrentBallSpawner, which replaces the positions set
        /// here.
        /// </summary>
        private void CreateBall()
        {
            if( HeavyRules.Instance.SingleBall )
            {
                var spawnPoint = m_SingleBallSpawner.GetNextSpawnPoint();
                HeavyBall ball = Instantiate( ((HeavyServerSpecificAssets)SceneContext.ServerSpecificAssets).BallPrefab, cachedTransform.parent );
                ball.cachedTransform.position = spawnPoint.position;
                ball.cachedTransform.rotation = spawnPoint.rotation;

                m_Balls.Add( ball );
                this.UpdateAllPlayers<HeavyPlayer>( ( HeavyPlayer p ) => {
                    p.SetConnectedBall( ball );
                } );
            }
            else
            {
                this.UpdateAllPlayers<HeavyPlayer>( ( HeavyPlayer p ) => {
                    SpawnBallForPlayer( p );
                    // SpawnBallForPlayer has just appended this player's ball, so the last list
                    // entry is that ball.
                    p.SetConnectedBall( m_Balls[m_Balls.Count-1] );
                } );
            }

            AnchorBalls();
        }

        /// <summary>
        /// Freezes each ball's physics by making its rigidbody kinematic, then places it at the
        /// next point of m_CurrentBallSpawner, one draw per ball. ActivateBalls undoes the freeze.
        /// </summary>
        public void AnchorBalls()
        {
            for( int i = 0; i < m_Balls.Count; ++i )
            {
                m_Balls[i].cachedRigidbody.isKinematic = true;
                m_Balls[i].cachedTransform.position = m_CurrentBallSpawner.GetNextSpawnPoint().position;
            }
        }

        /// <summary>
        /// Turns each ball on, hands it back to physics and wakes its rigidbody, so it starts
        /// moving without waiting for a contact.
        /// </summary>
        public void ActivateBalls()
        {
            for( int i = 0; i < m_Balls.Count; ++i )
            {
                m_Balls[i].cachedGameObject.SetActive( true );
                m_Balls[i].cachedRigidbody.isKinematic = false;
                m_Balls[i].cachedRigidbody.WakeUp();

                // The claw trigger and its sound are inside the loop, so with several balls they
                // fire once per ball.
                if( m_BallClawAnimator != null )
                {
                    m_BallClawAnimator.SetTrigger( "Open" );
                    AudioHelper.PlayAudio( AudioList.Sounds.HEAVY_CLAW );
                }

                ParticleHelper.PlayParticleSystem( ParticleList.ParticleSystems.PRT_IMP_SPARKS, m_Balls[i].cachedTransform.position, Vector3.up, 3.0f );
            }
        }

        /// <summary>
        /// Creates PracticeBallsCount practice balls at successive points of m_PracticeBallSpawner
        /// and tracks them for RemovePracticeBalls.
        /// </summary>
        public void SpawnPracticeBalls()
        {
            for( int i = 0; i < HeavyRules.Instance.PracticeBallsCount; ++i )
            {
                Transform spawnPoint = m_PracticeBallSpawner.GetNextSpawnPoint();
                GameObject ball = Instantiate( ((HeavyServerSpecificAssets)SceneContext.ServerSpecificAssets).PracticeBallPrefab, cachedTransform.parent );
                ball.transform.position = spawnPoint.position;
                ball.transform.rotation = spawnPoint.rotation;

                m_PracticeBalls.Add( ball );
            }
        }

        /// <summary>
        /// Destroys each practice ball created by SpawnPracticeBalls.
        /// </summary>
        public void RemovePracticeBalls()
        {
            for( int i = 0; i < m_PracticeBalls.Count; ++i )
            {
                Destroy( m_PracticeBalls[i] );
            }
        }

        /// <summary>
        /// Respawns every player at its spawn position, in the order GetOrderedPlayerData returns
        /// their data.
        /// </summary>
        public void ResetPlayerPosition()
        {
            List<PlayerData> playerData = GetOrderedPlayerData( Players.Select( ( ServerPlayer p ) => { return p.PlayerData; } ).ToList() );
            playerData.ForEach( ( PlayerData p ) => { SpawnPlayerToPosition( p.Guid ); } );
        }

        /// <summary>
        /// Order matters here. The round's player, zone and ball spawners are chosen, and the
        /// offsets randomized, before base.ResetPlayers runs. Balls and zones are repositioned only
        /// afterwards. When the round index is past an array's end, the player and zone spawners
        /// keep their previous choice, while the ball spawner falls back to entry 0 through
        /// m_SingleBallSpawner or m_MultipleBallsSpawner.
        /// </summary>
        public override void ResetPlayers()
        {
            // CurrentRound is used directly as the array index, so round 0 reads entry 0.
            int currentRound = HeavySceneContext.GameState.CurrentRound;
            if( currentRound < m_RoundSpecificPlayerSpawners.Length )
            {
                PlayerSpawnManager = PlayerCount <= 3 ? m_RoundSpecificPlayerSpawners[currentRound].m_3PlayerSpawnManager : m_RoundSpecificPlayerSpawners[currentRound].m_4PlayerSpawnManager;
            }

            if( currentRound < m_RoundSpecificPlayerZonesSpawners.Length )
            {
                m_PlayerZonesSpawner = PlayerCount <= 3 ? m_RoundSpecificPlayerZonesSpawners[currentRound].m_3PlayerSpawnManager : m_RoundSpecificPlayerZonesSpawners[currentRound].m_4PlayerSpawnManager;
            }

            // Before OnPlayersCreated has run, only the two selected spawners are initialized, not
            // every round's.
            if( !m_PlayersInitialized )
            {
                PlayerSpawnManager.Init( PlayerCount );
                m_PlayerZonesSpawner.Init( PlayerCount );
            }

            if( HeavyRules.Instance.RandomizePlayerPositions  )
            {
                // Randomize orientation so players are at different places from round to round
                float offsetOfStep = 2.0f / PlayerCount;  // character circle from -1 to 1
                // Integer Random.Range excludes its upper bound. With 4 players the step is 0.5
                // and the multiplier is 1 or 2, giving an offset of 0.5 or 1.0. With 3 players the
                // step is about 0.667 and the multiplier is always 1.
                float newOffset = offsetOfStep * Random.Range( 1, PlayerCount -  1 );

                // The same offset goes to the player spawner and the zone spawner. A spawner that
                // is not a SpawnInCircle is left unchanged.
                var spawnCircle =  PlayerSpawnManager as SpawnInCircle;
                if( spawnCircle != null )
                {
                    spawnCircle.ChangeOffset( newOffset );
                }

                spawnCircle = m_PlayerZonesSpawner as SpawnInCircle;
                if( spawnCircle != null )
                {
                    spawnCircle.ChangeOffset( newOffset );
                }
            }

            if( currentRound < m_RoundSpecificBallSpawners.Length )
            {
                m_CurrentBallSpawner = m_RoundSpecificBallSpawners[currentRound];
            }
            else if( HeavyRules.Instance.SingleBall )
            {
                m_CurrentBallSpawner = m_SingleBallSpawner;
            }
            else
            {
                m_CurrentBallSpawner = m_MultipleBallsSpawner;
            }

            base.ResetPlayers();

            // Before initialization there are no balls or zones to reset, so this is skipped.
            // OnPlayersCreated creates them instead.
            if( m_PlayersInitialized )
            {
                ResetBalls();

                // The zones already exist here, so SpawnPlayerZoneForPlayer only moves them and
                // re-initializes them.
                this.UpdateAllPlayers<HeavyPlayer>( ( HeavyPlayer p ) => {
                    SpawnPlayerZoneForPlayer( p );
                } );
            }
        }

        /// <summary>
        /// In single-ball mode the shared ball is read from Players[0], since every player is
        /// connected to it. Otherwise each player's own ball gets one spawn point, in Players
        /// order. AnchorBalls then draws a further point per ball from the same spawner and moves
        /// the ball there.
        /// </summary>
        public void ResetBalls()
        {
            if( HeavyRules.Instance.SingleBall )
            {
                Transform spawnPoint = m_CurrentBallSpawner.GetNextSpawnPoint();
                HeavyBall ball = ((HeavyPlayer)Players[0]).GetConnectedBall();
                ball.ResetBall( spawnPoint.position, spawnPoint.rotation );
            }
            else
            {
                for( int i = 0; i < PlayerCount; ++i )
                {
                    Transform spawnPoint = m_CurrentBallSpawner.GetNextSpawnPoint();
                    HeavyBall ball = ((HeavyPlayer)Players[i]).GetConnectedBall();
                    ball.ResetBall( spawnPoint.position, spawnPoint.rotation );
                }
            }
            AnchorBalls();
        }

        public void FreezeAllPlayers()
        {
            this.UpdateAllPlayers<HeavyPlayer>( ( HeavyPlayer p ) => {
                p.FreezePlayer();
            } );
        }

        public void UnfreezeAllPlayers()
        {
            this.UpdateAllPlayers<HeavyPlayer>( (HeavyPlayer p ) => {
                p.UnfreezePlayer();
            } );
        }

        public void SpawnPlayerZonesForAllPlayers( bool spawnPickupsAndValuables = true )
        {
            this.UpdateAllPlayers<HeavyPlayer>( ( HeavyPlayer p ) => {
                SpawnPlayerZoneForPlayer( p, spawnPickupsAndValuables );
            } );
        }

        /// <summary>
        /// Instantiates a zone only the first time a player needs one and reuses it after that. It
        /// then places the zone at the next zone spawn point, moves it under m_PlayerZoneParent and
        /// binds it to the player with Initialize.
        /// </summary>
        private void SpawnPlayerZoneForPlayer( HeavyPlayer player, bool spawnPickupsAndValuables = true )
        {
            HeavyPlayerZone playerZone;

            if( player.PlayerZone == null )
            {
                playerZone = Instantiate( m_PlayerZonePrefab, cachedTransform.parent );
                player.PlayerZone = playerZone;
            }
            else
            {
                playerZone = player.PlayerZone;
            }

            Transform playerZoneTransform = m_PlayerZonesSpawner.GetNextSpawnPoint();
            playerZone.cachedTransform.position = playerZoneTransform.position;
            playerZone.cachedTransform.rotation = playerZoneTransform.rotation;
            playerZone.cachedTransform.parent = m_PlayerZoneParent;

            playerZone.Initialize( player );
        }

        /// <summary>
        /// Always draws from m_MultipleBallsSpawner. Every color setter in the new ball is tinted
        /// with the player's avatar color. The caller reads the new ball from the end of m_Balls.
        /// </summary>
        private void SpawnBallForPlayer( HeavyPlayer player )
        {
            var spawnPoint = m_MultipleBallsSpawner.GetNextSpawnPoint();
            HeavyBall ball = Instantiate( ((HeavyServerSpecificAssets)SceneContext.ServerSpecificAssets).BallPrefab, cachedTransform.parent );
            m_Balls.Add( ball );
            ball.cachedTransform.position = spawnPoint.position;
            ball.cachedTransform.rotation = spawnPoint.rotation;

            HeavySetRenderersPlayerColor[] colorSetters = ball.GetComponentsInChildren<HeavySetRenderersPlayerColor>();
            for( int i = 0; i < colorSetters.Length; ++i )
            {
                colorSetters[i].SetColor( player.PlayerData.AvatarColor );
            }
        }

        /// <summary>
        /// Looks up the player by the message's Guid. A stomp happens only when the rules enable
        /// stomping.
        /// </summary>
        private void OnButtonDown( HeavyButtonDownMessageEvent e )
        {
            HeavyPlayer player = (HeavyPlayer)GetPlayerFromGuid( e.PlayerGuid );

            if( HeavyRules.Instance.EnableStomping )
            {
                player.Stomp();
            }
        }

        /// <summary>
        /// Closes the claw if there is one and blanks every client UI. For each player it then
        /// shows the score hearts, hides the zone's hearts and applies double score. It uses
        /// PlayerZone, so the zones must already exist.
        /// </summary>
        public void RoundEnded()
        {
            if( m_BallClawAnimator != null )
            {
                m_BallClawAnimator.SetTrigger( "Close" );
            }

            UpdateAllClientStatesUI( UIClientStates.EMPTY );

            this.UpdateAllPlayers<HeavyPlayer>( ( HeavyPlayer p ) => { p.ShowScoreHearts( true ); p.PlayerZone.HideHearts(); p.ApplyDoubleScore(); } );
        }

        /// <summary>
        /// Lets players move first, then opens each zone's gate and shows its hearts.
        /// </summary>
        public void RoundStarted()
        {
            SetPlayersMoving();
            this.UpdateAllPlayers<HeavyPlayer>( ( HeavyPlayer p ) => { p.PlayerZone.OpenGate(); p.PlayerZone.ShowHearts(); } );
        }

        /// <summary>
        /// Among zones with negative z and an enabled goalkeeper, the last one found in Players
        /// order marks goalkeeperPlayer. Every player whose zone has z of zero or more is a swap
        /// candidate. Zones below zero without a goalkeeper belong to neither group. One candidate
        /// is picked at random, the two players swap position and rotation, and then their zones
        /// swap too.
        /// </summary>
        public void MoveGoalkeeperPlayersToTop()
        {
            List<HeavyPlayer> nonGoalkeepers = new List<HeavyPlayer>();
            HeavyPlayer goalkeeperPlayer = null;

            // Find goalkeepers
            for( int i = 0; i < PlayerCount; ++i )
            {
                HeavyPlayer player = (HeavyPlayer)Players[i];
                if( player.PlayerZone.cachedTransform.position.z < 0 )
                {
                    if( player.PlayerZone.IsGoalKeeperEnabled() )
                    {
                        goalkeeperPlayer = player;
                    }
                }
                else
                {
                    nonGoalkeepers.Add( player );
                }
            }

            // Swap places between one goalkeeper and one defender
            if( goalkeeperPlayer != null )
            {
                // Integer Random.Range excludes its upper bound, so the index stays inside
                // nonGoalkeepers.
                int goalkeeperSwapIndex = Random.Range( 0, nonGoalkeepers.Count );
                HeavyPlayer swapWithPlayer = nonGoalkeepers[goalkeeperSwapIndex];

                // Swap the player positions
                Vector3 tempPos = swapWithPlayer.cachedTransform.position;
                Quaternion tempRot = swapWithPlayer.cachedTransform.rotation;

                swapWithPlayer.cachedTransform.position = goalkeeperPlayer.cachedTransform.position;
                swapWithPlayer.cachedTransform.rotation = goalkeeperPlayer.cachedTransform.rotation;

                goalkeeperPlayer.cachedTransform.position = tempPos;
                goalkeeperPlayer.cachedTransform.rotation = tempRot;

                // Swap the player zones
                tempPos = swapWithPlayer.PlayerZone.cachedTransform.position;
                tempRot = swapWithPlayer.PlayerZone.cachedTransform.rotation;

                swapWithPlayer.PlayerZone.cachedTransform.position = goalkeeperPlayer.PlayerZone.cachedTransform.position;
                swapWithPlayer.PlayerZone.cachedTransform.rotation = goalkeeperPlayer.PlayerZone.cachedTransform.rotation;

                goalkeeperPlayer.PlayerZone.cachedTransform.position = tempPos;
                goalkeeperPlayer.PlayerZone.cachedTransform.rotation = tempRot;
            }
        }

        #endregion // Methods - Overrides
    }
}
