namespace Frantics.Bike
{
    using GalvoNor;
    using GalvoNor.Audio;
    using Frantics.PlayerComponents;
    using Frantics.UIClient;
    using UnityEngine;

    public class BikeTutorialTrigger : MonoBehaviour, IBikeSceneContextInjector
    {
        [SerializeField]
        private TutorialStage m_Stage;

        /// <summary>
        /// Will forcebly trigger this trigger when first entered
        /// </summary>
        [SerializeField]
        private bool m_TriggerAtFirst;

		/// <summary>
		/// Whether the bike should respawn at the trigger when forcing the tutorial
		/// </summary>
		[SerializeField]
		private bool m_ForceRespawn = true;

        /// <summary>
        /// Sets the ActionButton of the given player to interactable false. This is done to make sure the player does not zoom ahead of the tutorial
        /// </summary>
        [SerializeField]
        private bool m_DisableButton = true;

        /// <summary>
        /// Where this trigger lies on track 0, used as the respawn point when the step is forced.
        /// </summary>
        private float m_TrackPercentage;

        private bool m_ForcedTutorial;
        private bool m_FirstReached;

        private float m_Timer = 0.0f;
        private float m_TimeSnap = 0.0f;

        private bool m_StartedCountdown;

        #region Unity Native Functions
        /// <summary>
        /// Each stage takes its own time before a step is forced once the first rider arrives.
        /// </summary>
        private void Awake()
        {
            this.Inject(gameObject);

            switch (m_Stage)
            {
                case TutorialStage.First:
                    m_TimeSnap = BikeRules.Instance.SnapTime_First;
                    break;
                case TutorialStage.Second:
                    m_TimeSnap = BikeRules.Instance.SnapTime_Second;
                    break;
                case TutorialStage.Third:
                    m_TimeSnap = BikeRules.Instance.SnapTime_Third;
                    break;
                case TutorialStage.Fourth:
                    m_TimeSnap = BikeRules.Instance.SnapTime_Fourth;
                    break;
            }

            m_TrackPercentage = BikeSceneContext.TrackManager.GetPercentageFromPosition(this.transform.position, trackID: 0);
        }
        #endregion

        private void Update()
        {
            // Once the first rider arrives, the others have m_TimeSnap seconds before the step is
            // forced for everyone.
            if (m_FirstReached && !m_ForcedTutorial)
            {
                this.m_Timer += Time.deltaTime;

                if (m_Timer >= m_TimeSnap)
                {
                    // Force next tutorial step
                    m_ForcedTutorial = true;

                    // This event is handled in BikeTutorial.cs, will not do anything on any other context (board game included)
                    KNEvents.Instance.Raise(new Bike_ForceTutorial() { ForceRespawn = m_ForceRespawn, TrackPercentage = m_TrackPercentage });
                }

            }
        }

        // When a player enters the trigger towards the start
        public void OnTriggerEnter(Collider other)
        {
            var player = other.gameObject.GetComponent<BikePlayer>();
            // After forcing, further riders entering are ignored.
            if (player != null && !m_ForcedTutorial)
            {
                BikeSceneContext.SpecificCameraController.RemoveTutorialTrackedObject(player.gameObject);

                if (m_DisableButton)
                {
                    player.BaseClientState.ActionButtonInteractable = false;
                    player.BikeButtonUp();
                }

                if (m_TriggerAtFirst)
                {
                    // Trigger global tutorial event, which will be handled by BikeTutorial.cs.
                    KNEvents.Instance.Raise(new Bike_ForceTutorial() { ForceRespawn = m_ForceRespawn, TrackPercentage = m_TrackPercentage });
                    // Only the first entry forces; later riders are ignored by the check above.
                    m_ForcedTutorial = true;
                }
                else
                {
                    // Normal path: counts this rider toward everyone reaching the trigger.
                    KNEvents.Instance.Raise(new Bike_TutorialTriggered() { PlayerGuid = player.PlayerData.Guid });
                }

                m_FirstReached = true;
            }
        }

        /// <summary>
        /// The server UI timeout forces the step with respawn if players are too slow.
        /// </summary>
        public void StartGlobalCounter()
        {
            m_StartedCountdown = true;
            this.BikeSceneContext.ServerUI.StartActionTimeout(() =>
            {
                KNEvents.Instance.Raise(new Bike_ForceTutorial() { ForceRespawn = true, TrackPercentage = m_TrackPercentage });
            });
        }

        private void OnDisable()
        {
            // Cancels only a timeout this trigger started, so disabling an unused trigger leaves
            // other timeouts alone.
            if (m_StartedCountdown)
            {
                this.BikeSceneContext.ServerUI.CancelActionTimeout();
            }
        }

        public BikeServerSceneContext BikeSceneContext { get; set; }
    }
}
