/*
 * Moves the bomb through a falling phase, a held phase, a thrown phase and an exploded phase, each
 * driven by flags that Update checks every frame. StartFalling resets it and moves it from its
 * start point to the first player. On landing it starts either the tutorial flow or StartFlow,
 * which starts the ticking sound and calls Attach. While the bomb is held, the explosion timer
 * runs; Throw detaches it, rolls a shorter fuse and arcs it to the target, and arrival calls
 * Attach again. When the fuse runs out, Explode plays effects, raises PassBombExplodedEvent and
 * hides the bomb back at its start. The coin spawner runs only while the bomb is attached.
 */
using DG.Tweening;
using GalvoNor;
using GalvoNor.Audio;
using UnityEngine;
using System.Collections;

namespace Frantics.Pass
{
    public class PassBomb : MonoBehaviour, IPassSceneContextInjector
    {
        [Header("Asset references")]
        [SerializeField]
        private GameObject m_VisualRoot;

        public PassPlayer CurrentPlayer
        {
            get { return m_CurrentPlayer; }
        }

        /// <summary>
        /// Taken from the visual root's x scale in Awake, before the root is shrunk to zero.
        /// StartFalling later tweens it back to this value.
        /// </summary>
        private float m_StartScale;

        private AudioClipHandle m_TickingNoise;

        /// <summary>
        /// Counts seconds only while the bomb is held, and is compared with m_TimeBeforeExplosion.
        /// It is reset by StartFalling and when a throw lands.
        /// </summary>
        private float m_ExplosionTimer;

        private float m_ThrowTimer;

        private float m_FallingTimer;

        private PassPlayer m_CurrentPlayer;

        private bool m_IsBeingHeld;

        private bool m_IsBeingThrown;

        private bool m_IsFalling;

        private bool m_HasExploded;

        private bool m_CanPlaySound;

        [SerializeField] private Transform m_HandleRightPoint;
        [SerializeField] private Transform m_HandleLeftPoint;

        private int m_PassCount;

        private Transform m_DefaultParent;

        private Vector3 m_StartBombPosition = new Vector3();
        private Vector3 m_StartThrowPosition = new Vector3();
        private Vector3 m_EndThrowPosition = new Vector3();

        /// <summary>
        /// Makes the catch animation fire only once per fall or throw; it is set back to true when
        /// the bomb lands.
        /// </summary>
        private bool m_CanCatch = true;
        private Vector3 m_HandOffset = new Vector3();

        public PassServerSceneContext PassSceneContext { get; set; }

        /// <summary>
        /// These defaults are overwritten in Start from PassRules.
        /// </summary>
        private float m_TimeBeforeExplosion = 10f;
        private float m_ThrowDuration = 2f;
        private float m_FallDuration = 2f;
        private float m_MaxHeight = 5f;

        private AnimationCurve m_XAxisCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        private AnimationCurve m_YAxisCurve = AnimationCurve.EaseInOut(0, 0, 1, 0);
        private AnimationCurve m_RandSoundCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        /// <summary>
        /// Unity calls Awake before Start, whatever their order in the file. The fuse rolled here
        /// is rolled again in StartFalling.
        /// </summary>
        private void Start()
        {
            var rules = PassRules.Instance;

            m_StartBombPosition = transform.position;
            m_TimeBeforeExplosion = Random.Range(rules.BombExplosionTimerMin, rules.BombExplosionTimerMax);

            D.GameLog("Remaining time = " + m_TimeBeforeExplosion + " chosen in the interval [" + rules.BombExplosionTimerMin + ", " + rules.BombExplosionTimerMax + "].");

            m_ThrowDuration = rules.ThrowDuration;
            m_FallDuration = rules.FallDuration;
            m_MaxHeight = rules.MaxHeight;

            m_XAxisCurve = rules.X_AxisCurve;
            m_YAxisCurve = rules.Y_AxisCurve;

            // The sound curve is chosen once for the bomb's lifetime. Integer Random.Range
            // excludes the upper bound, so rand is a valid index for a non-empty array.
            int rand = Random.Range(0, rules.SoundSpeedCurves.Length);
            var randomSoundSpeedCurve = rules.SoundSpeedCurves[rand];

            m_RandSoundCurve = randomSoundSpeedCurve;
        }


        private void Awake()
        {
            this.Inject(gameObject);

            m_DefaultParent = transform.parent;
            m_HandOffset = PassRules.Instance.HandOffset;

            m_StartScale = m_VisualRoot.transform.localScale.x;
            // The bomb stays invisible until StartFalling scales it up.
            m_VisualRoot.transform.localScale = Vector3.zero;
        }

        private void OnDestroy()
        {
            // The handle is stopped before release so a looping tick does not keep playing after
            // the bomb is gone.
            if (m_TickingNoise != null)
            {
                m_TickingNoise.Stop();
                m_TickingNoise = AudioClipHandle.ReleaseHandle(m_TickingNoise);
            }
        }

        private void Update()
        {
            if(m_IsFalling)
            {
                m_FallingTimer += Time.deltaTime;

                // All three axes share one clamped fraction. With a 2 s fall, after 0.5 s the
                // fraction is 0.25, a quarter of the way from the start point to the point set in
                // StartFalling.
                float x = Mathf.Lerp(m_StartBombPosition.x, m_StartThrowPosition.x, Mathf.Clamp01(m_FallingTimer / m_FallDuration));
                float y = Mathf.Lerp(m_StartBombPosition.y, m_StartThrowPosition.y, Mathf.Clamp01(m_FallingTimer / m_FallDuration));
                float z = Mathf.Lerp(m_StartBombPosition.z, m_StartThrowPosition.z, Mathf.Clamp01(m_FallingTimer / m_FallDuration));
                transform.position = new Vector3(x,y,z);

                // The catch animation starts CatchForeSightTime before landing, so it lines up
                // with the arrival. For example, a 2 s fall with 0.3 s foresight triggers it at
                // 1.7 s.
                if (m_CanCatch && m_FallingTimer >= m_FallDuration - PassRules.Instance.CatchForeSightTime)
                {
                    m_CanCatch = false;
                    if (m_CurrentPlayer != null)
                    {
                        m_CurrentPlayer.CatchBombAnimation();
                    }
                }
                
                if (m_FallingTimer >= m_FallDuration)
                {
                    // Snaps to the player's position plus one HandOffset, while the fall aimed at
                    // twice that offset.
                    transform.position = m_CurrentPlayer.transform.position + PassRules.Instance.HandOffset;
                    // In the tutorial, control passes to the tutorial coroutine instead of
                    // StartFlow.
                    if (PassSceneContext.Config.IsTutorial)
                    {
                        StartCoroutine(PassSceneContext.SpecificTutorial.StartTutorialFlow());
                    }
                    else
                    {
                        StartFlow();
                    }
                    m_IsFalling = false;
                    m_CanCatch = true;
                    // This enables the easing toward the hand in the held block, timed from
                    // m_IsBeingHeldTimer, which Attach sets.
                    m_HandAdjustment = true;
                }
            }

            if (m_IsBeingHeld) 
            {
                m_ExplosionTimer += Time.deltaTime;

                // For AdjustmentTime seconds after Attach, the bomb moves each frame by 2 ×
                // deltaTime of its remaining gap to the hand point. At 60 fps that is about 3.3 %
                // per frame, an exponential ease.
                if (m_IsBeingHeldTimer + PassRules.Instance.AdjustmentTime > Time.time && m_HandAdjustment)
                {
                    Vector3 dir = transform.position;
                    dir -= (dir - (m_CurrentPlayer.transform.position + PassRules.Instance.HandOffset)) * Time.deltaTime * 2.0f;
                    transform.position = dir;
                }
                if (m_IsBeingHeldTimer + PassRules.Instance.AdjustmentTime < Time.time && m_HandAdjustment)
                {
                    m_HandAdjustment = false;
                }

                // m_IsBeingHeld is cleared first, so Explode is started only once.
                if (m_ExplosionTimer >= m_TimeBeforeExplosion)
                {
                    m_IsBeingHeld = false;
                    StartCoroutine(Explode());
                }
            }

            if (m_IsBeingThrown)
            {
                m_ThrowTimer += Time.deltaTime;

                // x follows the X curve as a progress fraction. y adds MaxHeight times the Y curve
                // to a linear rise between start and end heights, and z is linear. If the Y curve
                // gives 1 at half time, with MaxHeight 5 and the end 2 units higher, y is start +
                // 5 + 1.
                float newX = (m_EndThrowPosition.x - m_StartThrowPosition.x) * m_XAxisCurve.Evaluate(Mathf.Clamp01(m_ThrowTimer / m_ThrowDuration));
                float x = m_StartThrowPosition.x + newX;
                float jumpCurve = m_MaxHeight * m_YAxisCurve.Evaluate(Mathf.Clamp01(m_ThrowTimer / m_ThrowDuration)) + Mathf.Lerp(0, (m_EndThrowPosition.y - m_StartThrowPosition.y), Mathf.Clamp01(m_ThrowTimer / m_ThrowDuration));
                float y = m_StartThrowPosition.y + jumpCurve;
                float z = Mathf.Lerp(m_StartThrowPosition.z, m_EndThrowPosition.z, Mathf.Clamp01(m_ThrowTimer / m_ThrowDuration));
                transform.position = new Vector3(x,y,z);

                if (m_CanCatch && m_ThrowTimer >= m_ThrowDuration - PassRules.Instance.CatchForeSightTime)
                {
                    if(m_CurrentPlayer != null)
                    {
                        m_CurrentPlayer.CatchBombAnimation();
                    }
                    m_CanCatch = false;
                }

                // When a throw lands, the explosion timer resets, so the catcher faces a new fuse
                // rolled in Throw.
                if (m_ThrowTimer >= m_ThrowDuration)
                {
                    m_ThrowTimer = 0.0f;
                    m_IsBeingThrown = false;
                    m_CanCatch = true;
                    m_ExplosionTimer = 0.0f;
                    Attach();
                }
            }

            if (!m_HasExploded && m_TickingNoise != null && m_CanPlaySound)
            {
                // Pitch follows the remaining fraction of the fuse. With a 10 s fuse and 7.5 s
                // held, the curve is read at 0.25.
                float curveValue = m_RandSoundCurve.Evaluate(Mathf.Clamp01((m_TimeBeforeExplosion - m_ExplosionTimer) / m_TimeBeforeExplosion));
                m_TickingNoise.Pitch = curveValue;
            }
        }

        /// <summary>
        /// Stops the fuse and coin spawning while the bomb is in flight, and ends any hand easing.
        /// </summary>
        public void Detach()
        {
            m_IsBeingHeld = false;
            PassSceneContext.CoinSpawner.StopSpawning(false);
            m_HandAdjustment = false;
        }

        /// <summary>
        /// Starts the held phase: the fuse runs, coins spawn, and the bomb is placed at a fixed
        /// local offset in the player's socket, with the hands aimed at the two handle points.
        /// </summary>
        public void Attach()
        {
            m_IsBeingHeld = true;
            m_IsBeingHeldTimer = Time.time;
            PassSceneContext.CoinSpawner.StartSpawning();

            if(m_CurrentPlayer != null)
            {
                transform.SetParent(m_CurrentPlayer.Socket, true);

                transform.localPosition = new Vector3(-0.115f, -0.267f, -0.037f);
                transform.rotation = Quaternion.Euler(0, 0, 0);
                m_CurrentPlayer.CatchBomb();

                m_CurrentPlayer.AvatarView.HandOrganizer.SetHandTargets(m_HandleLeftPoint, m_HandleRightPoint);
            }
        }

        /// <summary>
        /// Ignored once the bomb has exploded. The thrower's hand targets are cleared before the
        /// target becomes the current player.
        /// </summary>
        public void Throw(PassPlayer previous, PassPlayer target)
        {
            if(m_HasExploded)
            {
                return;
            }

            Detach();
            
            transform.SetParent(m_DefaultParent);
            m_StartThrowPosition = transform.position;

            previous.AvatarView.HandOrganizer.SetHandTargets(null, null);
            previous.IsThrowing = false;

            m_CurrentPlayer = target;
            m_EndThrowPosition = m_CurrentPlayer.transform.position + PassRules.Instance.HandOffset;

            m_IsBeingThrown = true;
            
            m_PassCount++;

            float min = PassSceneContext.PassRules.BombExplosionTimerMin;
            // The upper bound shrinks by the decrease for each pass. If it reaches the lower
            // bound, the lower bound becomes one decrease below it, and a negative lower bound
            // forces [0, 1]. Take min 5, max 15 and a decrease of 2: pass 1 gives [5, 13], pass 5
            // gives [3, 5], and pass 8 gives [0, 1].
            float max = PassSceneContext.PassRules.BombExplosionTimerMax - PassSceneContext.PassRules.BombExplosionTimerMaxDecreaseOnPass * m_PassCount;
            if (max <= min)
            {
                min = max - PassSceneContext.PassRules.BombExplosionTimerMaxDecreaseOnPass;
            }
            if (min < 0)
            {
                min = 0;
                max = 1;
            }
            m_TimeBeforeExplosion = Random.Range(min, max);

            D.GameLog("Remaining time = " + m_TimeBeforeExplosion + " chosen in the interval [" + min + ", " + max + "].");
        }

        /// <summary>
        /// m_HasExploded is set first, so any later Throw does nothing. The 0.2 s wait lets the
        /// effects start before the bomb is hidden and moved back to its start point.
        /// </summary>
        private IEnumerator Explode()
        {
            D.GameLog("Explode bomb - player: " + m_CurrentPlayer.PlayerID);
            m_HasExploded = true;
            m_CanPlaySound = false;
            PassSceneContext.CoinSpawner.StopSpawning(true);

            if (m_TickingNoise != null)
            {
                m_TickingNoise.Stop();
                m_TickingNoise = AudioClipHandle.ReleaseHandle(m_TickingNoise);
            }

            ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_OMNI_EXPLOSION_TOONY, transform.position, Vector3.up, -1, false);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_BOMB_EXPLOSION);

            m_CurrentPlayer.AvatarView.HandOrganizer.SetHandTargets(null, null);
            KNEvents.Instance.Raise(new PassBombExplodedEvent 
            {
                PlayerGuid = m_CurrentPlayer.Guid
            });
            
            yield return new WaitForSeconds(0.2f);
            
            m_VisualRoot.transform.localScale = Vector3.zero;
            m_VisualRoot.SetActive(false);
            
            transform.SetParent(m_DefaultParent);
            transform.rotation = Quaternion.identity;
            transform.position = m_StartBombPosition;
        }

        /// <summary>
        /// Resets everything for a new round. It aims at the first player's position plus twice
        /// HandOffset, rolls the fuse from the full interval and sets the pass count to zero, so
        /// the fuse shrinking starts over.
        /// </summary>
        public void StartFalling(PassPlayer firstPlayer)
        {
            transform.SetParent(m_DefaultParent);
            transform.rotation = Quaternion.identity;
            transform.position = m_StartBombPosition;

            m_CurrentPlayer = firstPlayer;
            m_StartThrowPosition = firstPlayer.transform.position + PassRules.Instance.HandOffset * 2;

            m_VisualRoot.SetActive(true);
            // A DOTween scale from zero, as left by Awake or Explode, up to the original scale
            // over one second.
            m_VisualRoot.transform.DOScale(m_StartScale, 1.0f);

            m_TimeBeforeExplosion = Random.Range(PassSceneContext.PassRules.BombExplosionTimerMin, PassSceneContext.PassRules.BombExplosionTimerMax);
            m_HasExploded = false;
            m_IsFalling = true;
            m_CanPlaySound = true;
            
            m_FallingTimer = 0.0f;
            m_ExplosionTimer = 0.0f;
            m_PassCount = 0;

        }

        /// <summary>
        /// The returned handle is kept so Update can change the pitch and Explode or OnDestroy can
        /// stop the sound.
        /// </summary>
        public void StartSound()
        {
            m_TickingNoise = AudioHelper.PlayAudio(
                new GlobalAudioManager.PlayConfig
                {
                    SoundID =  AudioList.Get(AudioList.Sounds.TRAPPY_MINEWARNING),
                    Loop = true
                });
        }

        /// <summary>
        /// Called when the fall lands outside the tutorial. It starts the tick, attaches the bomb
        /// to the current player and turns on coin counters for the remaining players.
        /// </summary>
        public void StartFlow()
        {
            D.GameLog("Start Throw Flow.");
            StartSound();
            Attach();
            foreach (PassPlayer player in PassSceneContext.SpecificPlayerManager.RemainingPlayers)
            {
                player.EnableCoinCounter(true);
            }
        }
        #region Debug
        /// <summary>
        /// Debug values for the ContextMenu throw, which uses a DOTween jump between two set
        /// transforms.
        /// </summary>
        [Header("Debug")]
        [SerializeField] private Transform StartPosition;
        [SerializeField] private Transform EndPosition;
        [SerializeField] private float Strenght = 20;
        [SerializeField] private int JumpTimes = 1;
        [SerializeField] private float Duration = 0.5f;

        [SerializeField] private float ForesightCatchDuration = 0.2f;

        [ContextMenu("Throw")]
        public void StartThrow()
        {
            StartCoroutine(ThrowingTransition());
        }

        private IEnumerator ThrowingTransition()
        {
            transform.position = StartPosition.position;
            // Jumps to EndPosition with the given power, jump count and duration, then waits for
            // the tween to finish.
            yield return transform.DOJump(EndPosition.position, Strenght, JumpTimes, Duration).WaitForCompletion();
        }

        private IEnumerator FallingTransition()
        {
            Sequence falling = transform.DOJump(EndPosition.position, Strenght, 0, Duration);
            yield return new WaitForSeconds(Duration - ForesightCatchDuration);

            yield return falling.WaitForCompletion();
        }
        #endregion

        /// <summary>
        /// Set true only when the first fall lands, and cleared by Detach or when the adjustment
        /// window ends. So throws that land never ease toward the hand.
        /// </summary>
        private bool m_HandAdjustment;
        /// <summary>
        /// Holds Time.time at the last Attach and marks the start of the adjustment window.
        /// </summary>
        private float m_IsBeingHeldTimer;
    }
}
