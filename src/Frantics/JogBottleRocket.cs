/*
 * Runs a bottle rocket attached to a jog player through ignition, flight and explosion. Ignite
 * starts a countdown. When the countdown ends, Update switches to flight: it starts slow motion
 * through the scene context, plays exhaust particles and asks the grid manager to move the
 * attached player vertically by the rule height. When the flight time ends, the rocket plays the
 * explosion and destroys itself. OnDestroy then stops the slow motion and unlinks the player.
 * AttachPlayer and DetachPlayer keep the rocket's parent and the player's back-reference in step.
 */
using UnityEngine;

namespace Frantics
{
    namespace Jog
    {
        public class JogBottleRocket : GalvoNor.BaseGameObject, IJogSceneContextInjector
        {
            public enum BottleRocketState
            {
                Idle,
                Ignited,
                Flying,
                Exploded
            }

            private BottleRocketState m_State = BottleRocketState.Idle;
            private float m_IgniteCountDown = 0.0f;
            private float m_CurrentLifeTime = 0.0f;

            [SerializeField]
            private Transform m_ExhaustTransform;
            [SerializeField]
            private Transform m_ExplosionTransform;

            [SerializeField]
            private ParticleList.ParticleSystems m_ExhaustParticleSystem = ParticleList.ParticleSystems.PRT_DIR_SPARKLER_EXHAUST;

            [SerializeField]
            private float m_ExplosionDuration = 2.0f;
            [SerializeField]
            private ParticleList.ParticleSystems m_ExplosionParticleSystem = ParticleList.ParticleSystems.PRT_OMNI_FIREWORKS_RED;

            private JogPlayer m_Player;

            public JogSceneContext JogSceneContext { get; set; }
            public bool IsCurrentState(BottleRocketState state)
            {
                return m_State == state;
            }

            protected override void Awake()
            {
                base.Awake();

                this.Inject(gameObject);
            }
            
            protected override void OnDestroy()
            {
                // Stops the slow motion started at flight, passing the same final argument given
                // to StartSlowMo. It runs on every destroy, even when the rocket never flew.
                JogSceneContext.StopSlowMo(100);
                //Unbind player refereence if it exists
                if (m_Player != null)
                {
                    // The field is cleared before RemoveBottleRocket runs, so a call back into
                    // DetachPlayer from there finds no player and does not repeat the removal.
                    var player = m_Player;
                    m_Player = null;
                    player.RemoveBottleRocket(this);
                }
                base.OnDestroy();
            }

            // Update is called once per frame
            void Update()
            {
                switch (m_State)
                {
                    case BottleRocketState.Ignited:
                        // Flight starts on the first frame after the countdown has dropped to zero
                        // or below.
                        if (m_IgniteCountDown > 0)
                        {
                            m_IgniteCountDown -= Time.deltaTime;
                        }
                        else
                        {
                            m_State = BottleRocketState.Flying;
                            // Flight time is the rule lifetime times the slow-motion factor; e.g.
                            // 3 with a factor of 0.5 gives 1.5.
                            m_CurrentLifeTime = JogRules.Instance.SabotageBottleRocketLifeTime * JogRules.Instance.TrampolineSlowMoFactor;
                            JogSceneContext.StartSlowMo(JogRules.Instance.TrampolineSlowMoFactor, 999, 100);

                            // The enum's default value serves as no particle system, and a missing
                            // transform also skips the effect.
                            if (m_ExhaustTransform != null && m_ExhaustParticleSystem != default(ParticleList.ParticleSystems)) 
                            {
                                // Parented to the exhaust transform for the flight duration, so
                                // the trail follows the rocket.
                                ParticleHelper.PlayParticleSystem(m_ExhaustParticleSystem, Vector3.zero, Vector3.up, m_CurrentLifeTime, false, m_ExhaustTransform);
                            }

                            if(m_Player != null)
                            {
                                JogSceneContext.GridManager.MovePlayerVertical(m_Player.PlayerID, JogRules.Instance.SabotageBottleRocketHeight);
                            }
                        }
                        break;
                    case BottleRocketState.Flying:
                        if (m_CurrentLifeTime > 0)
                        {
                            m_CurrentLifeTime -= Time.deltaTime;
                        }
                        else
                        {
                            AudioHelper.PlayAudio( AudioList.Sounds.ICE_BOTTLE_EXPLODE);
                            m_State = BottleRocketState.Exploded;

                            if (m_ExplosionTransform != null && m_ExplosionParticleSystem != default(ParticleList.ParticleSystems))
                            {
                                // No parent is given, so the explosion effect outlives the rocket
                                // destroyed just below.
                                ParticleHelper.PlayParticleSystem(m_ExplosionParticleSystem, m_ExplosionTransform.position, Vector3.up, m_ExplosionDuration, false, null);
                            }

                            Destroy(gameObject);
                        }
                        break;
                    case BottleRocketState.Exploded:
                        break;
                    default:
                        break;
                }
            }

            public void AttachPlayer(JogPlayer jogPlayer)
            {
                // Detaching first unlinks any previous player before the new one is stored.
                DetachPlayer();
                m_Player = jogPlayer;
                cachedTransform.SetParent(jogPlayer.VisualsRoot, true);
                // The world pose kept by SetParent is then replaced with the rule offset and no
                // local rotation.
                cachedTransform.localPosition = JogRules.Instance.SabotageBottleRocketOffset;
                cachedTransform.localRotation = Quaternion.identity;
            }

            public void DetachPlayer()
            {
                if (m_Player != null)
                {
                    var player = m_Player;
                    m_Player = null;
                    player.RemoveBottleRocket(this);
                }

                cachedTransform.SetParent(null);
            }

            [ContextMenu("Reset")]
            public void Reset()
            {
                // Only the state is reset. Update does nothing in Idle, and Ignite sets the
                // countdown again.
                m_State = BottleRocketState.Idle;
            }

            [ContextMenu("Ignite")]
            public void Ignite()
            {
                AudioHelper.PlayAudio(AudioList.Sounds.ICE_BOTTLE_IGNITE);
                m_IgniteCountDown = JogRules.Instance.SabotageBottleRocketIgnitionTime;
                m_State = BottleRocketState.Ignited;
            }
        }
    }
}
