/*
 * Drives an AI player by switching between a launcher state and a button state through coroutine
 * FSM states registered in InitializeAI. In the button state it sets weights on its steering
 * components each frame, pulling toward the hill platform or toward a low cannon, and raises a
 * button-down event after a random delay. In the launcher state it waits a short random delay and
 * then raises a launch event with a random swipe. Both events are built once in InitializeAI and
 * then mutated and re-raised, so InitializeAI must run before either state updates. State changes
 * arrive as events and only those for this AI's own player are applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalvoNor;
using GalvoNor.AI;

namespace Frantics.Kings
{
    public class KingsAI : BaseAI, IKingsSceneContextInjector
    {
        /// <summary>
        /// Weight given to whichever steering target is active; every other target is set to 0.
        /// </summary>
        [SerializeField]
        private float m_ForceCoeff = -10f;
        /// <summary>
        /// Each Vector2 holds the min (x) and max (y) in seconds for Random.Range.
        /// </summary>
        [SerializeField]
        private Vector2 m_HitDelayMinMax, m_CannonLaunchMinMax;

        private AIGyroMovement m_AIGyroMovement;
        private AISteerToTarget m_PlatformTarget;
        private AISteerToTarget[] m_CannonTargets;
        /// <summary>
        /// Both timers hold absolute Time.time deadlines, not remaining durations.
        /// </summary>
        private float m_TimeToNextHit = 0.0f;
        private float m_TimeToNextLaunch = 0.0f;

        private KingsLauncherMessageEvent m_LauncherEvent;
        private KingsButtonDownMessageEvent m_ButtonDownEvent;

        public KingsSceneContext KingsSceneContext { get; set; }

        public KingsAI()
        {
            // set some defaults
            m_HitDelayMinMax = new Vector2(1.0f, 5.0f);
            // Values serialized in the inspector replace these defaults after construction.
            m_CannonLaunchMinMax = new Vector2(0.05f, 0.5f);
        }

        protected override void InitializeAI()
        {
            base.InitializeAI();

            // Must run before KingsSceneContext is read below.
            IKingsSceneContextInjectorExtensions.Inject(this, gameObject);

            // Create FSM States
            CreateCoroutineState(Frantics.UIClient.UIClientStates.ACTION_LAUNCHER, OnCannonUpdate, OnCannonEnter, null);
            // The launcher state has no exit callback, while the button state has one.
            CreateCoroutineState(Frantics.UIClient.UIClientStates.ACTION_BUTTON, OnMoveUpdate, OnMoveEnter, OnMoveExit);

            m_PlatformTarget = GetComponent<AISteerToTarget>();
            // Platform steering reuses the AISteerToTarget already on this object, while each
            // cannon gets a newly added one.
            m_PlatformTarget.Target = KingsSceneContext.KingsPlatform.transform;

            // add steering targets for the lower cannons

            var targetList = new List<AISteerToTarget>() ;

            foreach (KingsCannon cannon in this.KingsSceneContext.GetComponentsInChildren<KingsCannon>(true))
            {
                // Only cannons below y = 1.0 get a steering target, and inactive ones are
                // included. OnMoveUpdate reads index 0, so at least one such cannon is expected.
                if(cannon.gameObject.transform.position.y < 1.0f)
                {
                    var steerToCannon = gameObject.AddComponent<AISteerToTarget>();
                    steerToCannon.Target = cannon.transform;
                    targetList.Add(steerToCannon);
                }
            }
            m_CannonTargets = targetList.ToArray();

            KNEvents.Instance.AddListener<KingsStateUpdateMessageEvent>(OnClientStateUpdated);

            m_AIGyroMovement = GetComponent<AIGyroMovement>();
            m_AIGyroMovement.Initialize(new KingsGyroAxisMessageEvent { Message = new GyroAxisMessage() });

            // These events are reused for every raise, and their messages are mutated in place
            // before sending.
            m_ButtonDownEvent = new KingsButtonDownMessageEvent { PlayerGuid = Player.Guid , Message = new ButtonDownMessage()};
            m_LauncherEvent = new KingsLauncherMessageEvent { PlayerGuid = Player.Guid, Message = new LaunchMessage() };
            
        }

        void OnClientStateUpdated(KingsStateUpdateMessageEvent e)
        {
            // Unity's overloaded == makes a destroyed component compare equal to null, so the
            // listener unregisters itself once this AI is gone.
            if (this == null)
            {
                KNEvents.Instance.RemoveListener<KingsStateUpdateMessageEvent>(OnClientStateUpdated);
                return;
            }

            // State updates for other players are ignored.
            if (Player.Guid != e.PlayerGuid)
            {
                return;
            }

            SetClientState(e.Message);
            
        }

        IEnumerator OnMoveEnter(FSMState from)
        {
            m_AIGyroMovement.CanMove = true;
            UpdateNextHitTime();

            yield break;
        }

        void UpdateNextHitTime()
        {
            // update timer for next hit
            m_TimeToNextHit = Time.time + UnityEngine.Random.Range(m_HitDelayMinMax.x, m_HitDelayMinMax.y);
        }

        void OnMoveExit(FSMState to)
        {
            m_AIGyroMovement.CanMove = true;
        }

        void OnMoveUpdate()
        {
            // While airborne, only the platform target pulls.
            if (Player.CurrentState == KingsPlayer.EPlayerState.AIRBORNE)
            {
                for (int i = 0; i < m_CannonTargets.Length; i++)
                {
                    m_CannonTargets[i].Weight = 0.0f;
                }

                m_PlatformTarget.Weight = m_ForceCoeff;
            }
            else
            {
                for(int i = 0; i< m_CannonTargets.Length; i++)
                {
                    m_CannonTargets[i].Weight = 0.0f;
                }

                m_PlatformTarget.Weight = 0.0f;
                // On the ground, the AI stays pulled to the platform if it is already on it,
                // otherwise it heads for the first low cannon.
                if (this.KingsSceneContext.KingsHillTrigger.IsPlayerOnPlatform(this.Player))
                {
                     m_PlatformTarget.Weight = m_ForceCoeff;
                }
                else //run to cannon 
                {
                    m_CannonTargets[0].Weight = m_ForceCoeff;
                }
            }
            // hit button
            if (m_TimeToNextHit < Time.time)
            {
                // The timer is rescheduled even when the button isn't interactable, so a missed
                // chance waits a full new random delay.
                if (Player.BaseClientState.ActionButtonInteractable)
                {
                    // send message
                    KNEvents.Instance.Raise(m_ButtonDownEvent);
                }

                UpdateNextHitTime();
            }
        }

        IEnumerator OnCannonEnter(FSMState from)
        {
            // Waits one frame before resetting the launch flag and timer.
            yield return null;

            // not launched yet
            m_LauncherEvent.Message.Launch = false;

            // timeout for launch to simulate flicking
            m_TimeToNextLaunch = Time.time + UnityEngine.Random.Range(m_CannonLaunchMinMax.x, m_CannonLaunchMinMax.y);
        }

        void OnCannonUpdate()
        {
            // Once the deadline passes, this raises a launch every frame while the launcher stays
            // interactable. The swipe is a random point inside the unit circle, so its length is 0
            // to 1.
            if (Player.BaseClientState.ActionLauncherInteractable)
            {
                // time to launch!
                if (Time.time > m_TimeToNextLaunch)
                {
                    // set some random force vector
                    m_LauncherEvent.Message.NormalisedSwipe = UnityEngine.Random.insideUnitCircle;

                    // set launch true
                    m_LauncherEvent.Message.Launch = true;

                    // send message
                    KNEvents.Instance.Raise(m_LauncherEvent);
                }
            }
        }
    }
}
