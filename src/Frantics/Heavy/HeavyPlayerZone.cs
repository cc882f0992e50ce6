/*
 * Manages one player's zone in the arena. It binds a HeavyPlayer to the zone's goal, to a hearts
 * widget on the server UI canvas and to its color renderers, and drives the gate animation.
 * Initialize must run before ShowHearts has a player to show. Closing the gate also removes coins
 * inside the zone half a second later. Gate animation events play sounds only after Unmute. When a
 * Heavy_PlayerScoredAgainst event names this zone's player, the hearts are shown.
 */
using UnityEngine;

using GalvoNor;

namespace Frantics.Heavy
{
    public class HeavyPlayerZone : BaseGameObject, IHeavySceneContextInjector
    {
        #region Data - Interface - Properties

        public HeavySceneContext HeavySceneContext { get; set; }
        #endregion // Data - Interface - Properties


        #region Data - Inspector

        [SerializeField]
        [Header( "Pickups" )]
        private SpawnManager m_PickupsSpawnManager = null;

        [Header( "Valuables" )]
        [SerializeField]
        private SpawnManager m_ValuablesSpawnManager = null;

        [SerializeField]
        [Header( "Goal" )]
        private Animator m_GateAnimator = null;

        /// <summary>
        /// The widget instance is created under the server UI canvas rather than under this zone,
        /// so OnDestroy destroys it explicitly.
        /// </summary>
        [SerializeField]
        private Frantics.UIServer.UIServerPlayerHearts m_HeartsPrefab = null;
        private Frantics.UIServer.UIServerPlayerHearts m_Hearts = null;

        [SerializeField]
        private Transform m_HeartsAttachmentPoint = null;

        /// <summary>
        /// Its world position, rotation and size define the box searched for coins after the gate
        /// closes.
        /// </summary>
        [SerializeField]
        private BoxCollider m_CoinDetector = null;

        [Header( "Goal Keeper" )]
        [SerializeField]
        private GameObject m_GoalKeeperObject = null;

        #endregion // Data - Inspector


        #region Data - Private

        private HeavyPlayer m_Player;
        private HeavySetRenderersPlayerColor[] m_PlayerColorRenderers;
        /// <summary>
        /// Starts muted, so gate animation sounds stay silent until Unmute is called.
        /// </summary>
        private bool m_Muted = true;

        #endregion // Data - Private


        #region Methods - Overrides

        protected override void Awake()
        {
            base.Awake();

            this.Inject( cachedGameObject );

            // The goalkeeper starts hidden until SetGoalKeeperEnabled turns it on.
            SetGoalKeeperEnabled( false );

            KNEvents.Instance.AddListener<Heavy_PlayerScoredAgainst>( OnPlayerScoredAgainst );

            // Expects the gate animator's object to carry an AnimTrigger, whose integer events
            // drive the gate sounds.
            m_GateAnimator.GetComponent<AnimTrigger>().AnimTriggeredEventInt += OnGateAnimTriggeredEventInt;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if( m_Hearts != null )
            {
                Destroy( m_Hearts.cachedGameObject );
                m_Hearts = null;
            }
        }

        /// <summary>
        /// Can run again for the same zone. The hearts widget is created once and reused, while the
        /// goal and the color renderers are bound again to the given player each time.
        /// </summary>
        public void Initialize( HeavyPlayer player )
        {
            m_Player = player;

            HeavyGoal goal = cachedGameObject.GetComponentInChildren<HeavyGoal>( true );
            goal.Initialize( m_Player );

            if( m_Hearts == null )
            {
                m_Hearts = Instantiate( m_HeartsPrefab, HeavySceneContext.ServerUI.Canvas.transform );
                Vector2 heartsOffset = new Vector2( 0, 0 );
                // With three players or fewer, the hearts sit 150 units lower.
                if( HeavySceneContext.PlayerManager.PlayerCount <= 3 )
                {
                    heartsOffset.y = -150;
                }
                m_Hearts.Initialize( m_HeartsAttachmentPoint, heartsOffset, m_Player.PlayerData.UIColor );
            }
            m_Hearts.HideHearts();

            m_PlayerColorRenderers = cachedGameObject.GetComponentsInChildren<HeavySetRenderersPlayerColor>();
            for( int i = 0; i < m_PlayerColorRenderers.Length; ++i )
            {
                m_PlayerColorRenderers[i].SetColor( m_Player );
            }
        }

        private void OnPlayerScoredAgainst( Heavy_PlayerScoredAgainst e )
        {
            if( e.Player == m_Player )
            {
                ShowHearts();
            }
        }

        public void CloseGate()
        {
            if( m_GateAnimator != null )
            {
                // Clearing the opposite trigger first stops a pending Open from firing after
                // Close.
                m_GateAnimator.ResetTrigger( "Open" );
                m_GateAnimator.SetTrigger( "Close" );

                AudioHelper.PlayAvatarAudio( AudioList.Sounds.CHS_DUMMY_EXPLODEDELIMINATION, m_Player.AvatarInfo.AvatarID );
            }

            StartCoroutine( DestroyCoinsDelayed() );
        }

        private System.Collections.IEnumerator DestroyCoinsDelayed()
        {
            yield return new WaitForSeconds( 0.5f ); ;

            // OverlapBox takes half extents, hence the size times 0.5.
            Collider[] cols = Physics.OverlapBox( m_CoinDetector.transform.position, m_CoinDetector.size * 0.5f, m_CoinDetector.transform.rotation );
            for( int i = 0; i < cols.Length; ++i )
            {
                Frantics.MiteMex.PickupCoin coin = cols[i].GetComponent<Frantics.MiteMex.PickupCoin>();
                if( coin != null )
                {
                    coin.DestroyCoin();
                }
            }
        }

        public void OpenGate()
        {
            if( m_GateAnimator != null )
            {
                m_GateAnimator.ResetTrigger( "Close" );
                m_GateAnimator.SetTrigger( "Open" );
            }
        }

        public void ShowHearts()
        {
            // Does nothing before Initialize has bound a player. Otherwise it shows the player's
            // persistent points for the current round.
            if( m_Player != null )
            {
                m_Hearts.ShowHearts( m_Player.PlayerData.GetPersistantPointsForRound( HeavySceneContext.GameState.CurrentRound ) );
            }
        }

        public void HideHearts()
        {
            m_Hearts.HideHearts();
        }

        public void SetGoalKeeperEnabled( bool enabled )
        {
            if( m_GoalKeeperObject != null )
            {
                m_GoalKeeperObject.SetActive( enabled );
            }
        }

        public bool IsGoalKeeperEnabled()
        {
            if( m_GoalKeeperObject != null )
            {
                return m_GoalKeeperObject.activeSelf;
            }
            return false;
        }

        #region Sound Triggers

        public void Mute()
        {
            m_Muted = true;
        }

        public void Unmute()
        {
            m_Muted = false;
        }


        /// <summary>
        /// Param 0 plays the gate-open sound and param 1 the gate-close sound. Other values, and
        /// any event while muted, are ignored.
        /// </summary>
        private void OnGateAnimTriggeredEventInt( int param )
        {
            if( m_Muted == true )
                return;

            if( param == 0 ) // open gate
            {
                AudioHelper.PlayAudio( AudioList.Sounds.HEAVY_TUT_GOAL_OPEN );
            }
            else if( param == 1 ) // close gate
            {
                AudioHelper.PlayAudio( AudioList.Sounds.HEAVY_TUT_GOAL_CLOSE );
            }
        }

        #endregion // Sound Triggers

        #endregion // Methods - Overrides
    }
}
