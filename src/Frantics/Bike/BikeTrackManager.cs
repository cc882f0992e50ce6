/*
 * Follows a looped spline track, adds up how far each free-moving player has travelled around it
 * and moves a shared indicator to the frontmost player near the track, which the camera follows.
 * LoadLevel picks a spline and its start percentage, and ChangeTrack then resets progress through
 * ResetTrack and places the spawner line at the start. During ROUND and PRACTICE, Update projects
 * players onto the spline each frame, unwraps crossings of the 0/1 seam, counts laps and raises
 * the new-circle event through UpdateCircleCount. The manager also holds boost tracks off for a
 * delay and maps world positions to track percentages for other components.
 */
namespace Frantics.Bike
{
    using Dreamteck.Splines;
    using GalvoNor;
    using LansaRex.Trophies; 
    using Frantics.Core;
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.Serialization;

	//============================================================================
	public class BikeTrackManager : BaseGameObject , IBikeSceneContextInjector
    {
        //========================================================================

        public BikeServerSceneContext BikeSceneContext { get; set; }

		/// <summary>
		/// Spline percentage (0 to 1) of the indicator; written through TrackPercentage so the
		/// indicator follows, except in UpdateSpawnPercentage.
		/// </summary>
		private double m_TrackPercentage = 0f;
        [UnityEngine.SerializeField]
        public TrackSpawnPoint[] m_TrackSpawnPoints = new TrackSpawnPoint[0];
        /// <summary>
        /// Best TrackProgress among this frame's lead candidates; Update zeroes it every frame
        /// after saving the old value.
        /// </summary>
        private double m_TrackProgress = 0f;
		/// <summary>
		/// Set by ResetTrack one hundredth behind the start and wrapped into 0 to 1, e.g. a start
		/// of 0.005 gives 0.995.
		/// </summary>
		private float m_PreviousTrackPecentage;
		/// <summary>
		/// ResetTrack and Update read its Length, so a players array has to reach LoadLevel before
		/// the first track change.
		/// </summary>
		private BikePlayer[] m_Players = null;

		private BikePlayer m_LeadPlayer;

		[SerializeField]
        private SplineComputer[] m_AvailableTracks;
        [SerializeField]
        private float[] m_StartPositionsForTracks;

        private SplineComputer m_TrackSpline;

        /// <summary>
        /// Refilled in ResetTrack from every FastTrack under the scene context, inactive ones
        /// included.
        /// </summary>
        private FastTrack[] m_FastTracks = new FastTrack[0];

        [SerializeField]
        private GameObject m_FinishLine;

        // The postition of each player on the track
        private float[] m_Positions;

        private int m_CurrentTrackId;

        /// <summary>
        /// Setting moves the indicator onto the current spline at this percentage, so a spline has
        /// to be assigned first.
        /// </summary>
        public double TrackPercentage
        {
            set
            {
                m_TrackPercentage = value;
                UpdatePecentageIndicator();
            }
            get
            {
                return m_TrackPercentage;
            }
        }

        public BikePlayer GetLeadPlayer()
        {
            return m_LeadPlayer;
        }

        [SerializeField]
        private GameObject m_PercentageIndicatorPrefab;
        private GameObject m_PercentageIndicator = null;

        /// <summary>
        /// IMPORTANT: This is a cheap trick to fix a bug where the indicator was positioned at [0,0,0] for some reason
        /// </summary>
        public GameObject TrackIndicator
        {
            get
            {
                // Instantiates one indicator on first use and reuses it, so the camera, ResetTrack
                // and the setter all act on the same object.
                if (m_PercentageIndicator == null)
                {
                    m_PercentageIndicator = GameObject.Instantiate(m_PercentageIndicatorPrefab);
                }
                return m_PercentageIndicator;
            }
        }

        /// <summary>
        /// Kept so a new EnableFastTracksDelay can stop a pending one first.
        /// </summary>
        private Coroutine m_FastTrackCoroutine = null;

        /// <summary>
        /// Highest lap count reached during ROUND since the last ResetTrack; UpdateCircleCount only
        /// raises it.
        /// </summary>
        private int m_CirclesCompleted;

		public int CirclesCompleted
		{
			get
			{
				return m_CirclesCompleted;
			}
		}

        /// <summary>
        /// IMPORTANT: This should only be used on the server! Should the need arise for it to be used on the client as well it will need to be referenced from the Board Game context system
        /// </summary>
        [SerializeField]
        private SpawnInLine m_PlayerSpawner;

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            KNEvents.Instance.AddListener<Bike_RoundReset>(OnRoundReset);
        }

        /// <summary>
        /// A null players argument keeps the previous array; number has to be a valid index into
        /// both serialized track arrays.
        /// </summary>
        public void LoadLevel(int number, BikePlayer[] players = null)
        {
            if (players != null)
            {
                m_Players = players;
            }
            m_CurrentTrackId = number;
            ChangeTrack(m_AvailableTracks[number], m_StartPositionsForTracks[number]);
        }

        public double GetTrackStartPosition()
        {
            return m_StartPositionsForTracks[m_CurrentTrackId];
        }

        /// <summary>
        /// Crossing the flattened direction with up gives a horizontal sideways vector, and the
        /// spawner moves half its line length along it: direction (0,0,1) gives (-1,0,0), so
        /// LineLength 4 shifts it 2 units along -x.
        /// </summary>
        public void UpdateSpawnerPosition(double percent)
        {
            SplineResult result = EvaluateSpline(percent);
            Vector3 forward = result.direction;
            forward.y = 0;
            var perp = Vector3.Cross(forward, Vector3.up);

            var pos = result.position + perp * m_PlayerSpawner.LineLength * 0.5f;
            pos.y += 0.15f;

            //Position spawner
            m_PlayerSpawner.transform.position = pos;
            m_PlayerSpawner.transform.forward = forward;
        }

        public void ChangeTrack(SplineComputer newTrack, float start)
        {
            // The spline is assigned before ResetTrack because setting TrackPercentage evaluates
            // it.
            m_TrackSpline = newTrack;
            ResetTrack(start);
            UpdateSpawnerPosition(start);
        }

        private void OnRoundReset(Bike_RoundReset e)
        {
            //Reset player score counter

            if (m_Players != null)
            {
                for (int i = 0; i < m_Players.Length; i++)
                {
                    var player = m_Players[i];
                    // Players get the manager's count rather than zero, so everyone carries on
                    // from the highest lap reached.
                    player.CirclesCompleted = m_CirclesCompleted;
                }
            }


        }

        private void UpdatePecentageIndicator()
        {
            TrackIndicator.transform.position = m_TrackSpline.EvaluatePosition(m_TrackPercentage);
        }

        public Vector3 TrackPosition
        {
            get { return m_PercentageIndicator.transform.position; }
        }

        /// <summary>
        /// Clears lap counts and puts each player's last percentage at start, so the first counted
        /// frame measures movement from the start line.
        /// </summary>
        public void ResetTrack(float  start)
        {
            m_FastTracks = BikeSceneContext.gameObject.GetComponentsInChildren<FastTrack>(true);

            m_Positions = new float[m_Players.Length];
            m_CirclesCompleted = 0;

			TrackPercentage = start;
            m_PreviousTrackPecentage = start - 0.01f;
            if (m_PreviousTrackPecentage < 0)
            {
                m_PreviousTrackPecentage = 1 + m_PreviousTrackPecentage;
            }

            foreach (BikePlayer player in m_Players)
            {
                //Start our players at the start line
                player.LastTrackPerctentage = start;
                player.CirclesCompleted = 0;
            }

            BikeSceneContext.SpecificCameraController.SetObjectTracked(TrackIndicator, true);
		}

        public void DisableFastTracks()
        {
            foreach (var track in m_FastTracks)
            {
                track.CanBoost = false;
            }
        }

        /// <summary>
        /// Boosting goes off at once and back on after forSeconds; calling again restarts the wait,
        /// so only the latest delay counts.
        /// </summary>
        public void EnableFastTracksDelay(float forSeconds)
        {
            if (m_FastTrackCoroutine != null)
            {
                StopCoroutine(m_FastTrackCoroutine);
            }

            m_FastTrackCoroutine = StartCoroutine(StartFastTracks(forSeconds));
        }

        IEnumerator StartFastTracks(float delay)
        {
            foreach (var track in m_FastTracks)
            {
                track.CanBoost = false;
            }

            yield return new WaitForSeconds(delay);

            foreach (var track in m_FastTracks)
            {
                track.CanBoost = true;
            }
        }

        public SplineResult EvaluateSpline(double percent)
        {
            return m_TrackSpline.Evaluate(percent);
        }

		// Update is called once per frame
		void Update()
		{
			// Outside ROUND and PRACTICE nothing is tracked and players' last percentages stay as
			// they were.
			if (BikeSceneContext.GameState.CurrentState != GameStateBase.EGenericGameStates.ROUND && BikeSceneContext.GameState.CurrentState != GameStateBase.EGenericGameStates.PRACTICE)
			{
				return;
			}


            // Last frame's lead value is kept for the hand-over test; m_TrackProgress is rebuilt
            // by the second loop and stays 0 if nobody qualifies.
            double currentTrackProgress = m_TrackProgress;
            m_TrackProgress = 0;

            for (int i = 0; i < m_Players.Length; i++)
            {
                BikePlayer player = m_Players[i];
                if(player.CurrentState == BikePlayer.EPlayerState.FREE_MOVING)
                    {
                    //Calculate all the players' progress, both on their own and in a group (where it has to be larger then the largest)
                    Vector3 playerTransform = player.cachedTransform.position;
                    float preciseTrackProgress = (float)m_TrackSpline.Project(playerTransform);
                    double circleProgressedThisFrame = preciseTrackProgress - player.LastTrackPerctentage;

                    // A jump of almost a whole lap means the seam was crossed: going forward from
                    // 0.98 to 0.02 gives -0.96, corrected to +0.04; the next check turns +0.96
                    // into -0.04.
                    if (circleProgressedThisFrame < -0.95)
                    {
                        string txt = "Before: " + circleProgressedThisFrame;
                        circleProgressedThisFrame++;
                        txt += " | After: " + circleProgressedThisFrame;
						D.GameLog("BikeTrack: Diference was smaller than -0.95: " + txt);
                    }
                    if (circleProgressedThisFrame > 0.95)
                    {
                        string txt = "Before: " + circleProgressedThisFrame;
                        circleProgressedThisFrame--;
                        txt += " | After: " + circleProgressedThisFrame;
						D.GameLog("BikeTrack: Diference was bigger than 0.95: " + txt);
                    }
                    // Both take the same delta, but only TrackProgress is wrapped per lap here.
                    player.CurrentProgress += circleProgressedThisFrame;
                    player.TrackProgress += circleProgressedThisFrame;

                    // 0.98 plus 0.04 is 1.02, which becomes 0.02 and one more lap; only one lap is
                    // removed per frame.
                    if (player.TrackProgress > 1)
                    {
                        player.TrackProgress--;
                        player.CirclesCompleted++;

						D.GameLog("Circles for player with Progress tracker: " + player.AvatarInfo.name + " : " + player.CirclesCompleted);

						UpdateCircleCount(player.CirclesCompleted);
                    }

                    // AI players are held at 0, so only a human can pass the check below.
                    if (!player.PlayerData.IsControlledByAI)
                    {
                        player.FullProgress += circleProgressedThisFrame;
                    }
                    else
                    {
                        player.FullProgress = 0;
                    }
                    // FullProgress is not lowered in this method, so the trophy request repeats on
                    // later ROUND frames while it stays above 1.
                    if (player.FullProgress > 1)
                    {
						if (BikeSceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND)
						{
							D.GameLog("Completed lap without dying with Current tracker: " + player.AvatarInfo.name);
                            if (!player.PlayerData.IsControlledByAI)
                            {
                                TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.MONKEY_BIKE_FINISH_A_CIRCLE);
                            }
                        }
                    }

                    player.LastTrackPerctentage = preciseTrackProgress;
                }
            }

            for (int i = 0; i < m_Players.Length; i++)
            {
                BikePlayer player = m_Players[i];
                if (player.CurrentState == BikePlayer.EPlayerState.FREE_MOVING)
                {
                    // Players whose visuals are farther than TrackIgnoreRadius from their
                    // projected spline point cannot take the lead.
                    Vector3 currentPlayerPos = m_TrackSpline.EvaluatePosition(player.LastTrackPerctentage);

                    float sqrDistancePlayer = Vector3.Distance(currentPlayerPos, player.VisualsRoot.transform.position);
                    if (sqrDistancePlayer < BikeRules.Instance.TrackIgnoreRadius)
                    {
                        // A candidate needs at least this frame's best progress and the manager's
                        // lap count; on ties the later player in the array wins.
                        if (player.TrackProgress >= m_TrackProgress && player.CirclesCompleted >= m_CirclesCompleted)
                        {
                            // The progress has to beat last frame's lead value unless that was
                            // above 0.95, so when the leader wraps from 0.97 to 0.01 the indicator
                            // still follows across the seam.
                            if (currentTrackProgress < player.TrackProgress || currentTrackProgress > 0.95f)
                            {
                                m_TrackProgress = player.TrackProgress;
                                TrackPercentage = player.LastTrackPerctentage;
                                m_LeadPlayer = player;
                            }
                        }
                    }


                }

			}



		}

        /// <summary>
        /// Counts only during ROUND and raises the event once per new highest count, so players
        /// reaching the same count later don't raise it again.
        /// </summary>
        private void UpdateCircleCount(int count)
        {
            if (BikeSceneContext.GameState.CurrentState != GameStateBase.EGenericGameStates.ROUND)
            {
                return;
            }

            if (count > m_CirclesCompleted)
            {
                m_CirclesCompleted = count;
                D.GameLog("Updating circles to " + m_CirclesCompleted);
                KNEvents.Instance.Raise(new Bike_NewCircleStarted() { RoundCount = m_CirclesCompleted });
            }
        }

        public void UpdateSpawnPercentage()
        {
            // Snaps to the nearest spawn point behind; the field is written directly, so the
            // indicator object doesn't move here.
            m_TrackPercentage = m_TrackSpawnPoints[m_CurrentTrackId].GetClosestBehind(m_TrackPercentage);
            D.GameLog("BikeTrack: Reset track to spawn point position: " + m_TrackPercentage);
        }

        public float GetPercentageFromPosition(Vector3 pos, int trackID = 1)
        {
            // IDs at or beyond the track count fall back to the loaded spline; the default of 1
            // selects the second serialized track.
            if (trackID >= m_AvailableTracks.Length)
            {
                D.Log("TrackManager: No track ID: " + trackID + ". Using CurrentSpline instead");
                float currentPercentage = (float)m_TrackSpline.Project(pos);
                return currentPercentage;
            }

            float percentage = (float)m_AvailableTracks[trackID].Project(pos);
            return percentage;
        }

	}
}
