/*
 * Moves the frame that carries the players downward each tick until it passes a fixed ground
 * height, then snaps it to that height, stops level items, raises a ground event and hides the
 * ground warning. At a time scale of 1 the frame moves in FixedUpdate with the fixed step, and
 * otherwise in Update with the frame delta; debug mode can pick the loop instead. Speed follows a
 * curve over the time since the round started or since the switch to fast speed. A warning appears
 * once the normalised height falls below a rule threshold.
 */
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Chu
{
    public class ChuPlayerMovementFrame : BaseGameObject, IChuSceneContextInjector
    {
        public bool HasReachedGround
        {
            get
            {
                return b_GroundReached;
            }
        }
        /// <summary>
        /// Returns 1 at the start height and 0 at the ground, clamped between the two. For example,
        /// start 100, ground 10 and y 55 give 45/90 = 0.5. Until StartRound runs, the start height
        /// is 1.
        /// </summary>
        public float NormalisedHeightFromGround
        {
            get
            {
                return b_GroundReached ? 0 : Mathf.Clamp01((transform.position.y - ChuRules.Instance.MovementFrameGroundHeight) / (m_CurrentStartHeight - ChuRules.Instance.MovementFrameGroundHeight));
            }
        }
        public float CurrentSpeed
        {
            get
            {
                return (b_FastSpeed ? ChuRules.Instance.MovementFrameQuickSpeed : ChuRules.Instance.MovementFrameNormalSpeed);
            }
        }
        public ChuServerSceneContext ChuSceneContext
        {
            get;
            set;
        }


        float m_CurrentStartHeight = 1f;
        [SerializeField]
        bool b_DebugNoMovement = false;
        bool b_GroundReached;
        [SerializeField]
        AnimationCurve m_SpeedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        bool b_FastSpeed;
        bool b_RoundStarted;


        float m_Timer;

        //warning flags
        bool m_FoxPlayedLookUp;
        bool m_WarringShowed;

        [SerializeField]
        bool m_UseDebug = false;
        [SerializeField]
        UpdateState m_DebugState = UpdateState.FixedUpdate;
        [SerializeField]
        bool m_DebugUseFixedDeltaTime = false;


        protected override void Awake()
        {
            base.Awake();
            this.Inject(this.gameObject);
        }
        protected override void Start()
        {
            // The inspector value for no movement is cleared here, so it takes effect only if it
            // is set again after start.
            base.Start();
            b_DebugNoMovement = false;
        }
        /// <summary>
        /// Must follow Reset each round: movement waits for b_RoundStarted, and the height used for
        /// normalising is read from the current position.
        /// </summary>
        public void StartRound()
        {
            m_CurrentStartHeight = transform.position.y;
            
            b_RoundStarted = true;
            m_Timer = 0;
            m_FoxPlayedLookUp = false;
        }
        void LateUpdate()
        {
            if (!m_UseDebug)
            {
                return;
            }
            if (m_DebugState == UpdateState.LateUpdate)
            {
                UpdateFrame(m_DebugUseFixedDeltaTime ? Time.fixedDeltaTime : Time.deltaTime);
            }
        }
        /// <summary>
        /// In normal play the frame moves here only while the time scale is exactly 1; at any other
        /// scale Update moves it instead.
        /// </summary>
        void FixedUpdate()
        {
            if (m_UseDebug && m_DebugState == UpdateState.FixedUpdate)
            {
                UpdateFrame(m_DebugUseFixedDeltaTime ? Time.fixedDeltaTime : Time.deltaTime);
            }
            else if (Time.timeScale == 1f)
            {
                UpdateFrame(Time.fixedDeltaTime);
            }
        }
        void Update()
        {
            if (m_UseDebug && m_DebugState == UpdateState.Update)
            {
                UpdateFrame(m_DebugUseFixedDeltaTime ? Time.fixedDeltaTime : Time.deltaTime);
            }
            else if (Time.timeScale != 1f)
            {
                UpdateFrame(Time.deltaTime);
            }
        }
        void UpdateFrame(float time)
        {
            if (b_DebugNoMovement)
            {
                return;
            }
            if (b_GroundReached)
            {
                return;
            }

            if (!b_RoundStarted)
            {
                return;
            }

            // The timer drives the speed curve. With the default ease-in-out curve, speed ramps
            // from 0 to full over the first second.
            m_Timer += time;

            float speed = 0;
            if (b_FastSpeed)
            {
                // Fast speed blends from normal to quick by the curve value. For example, normal
                // 2, quick 10 and a curve value of 0.5 give 2 + 8 × 0.5 = 6.
                speed = ChuRules.Instance.MovementFrameNormalSpeed + (ChuRules.Instance.MovementFrameQuickSpeed - ChuRules.Instance.MovementFrameNormalSpeed) * m_SpeedCurve.Evaluate(m_Timer);
            }
            else
            {
                speed = (m_SpeedCurve.Evaluate(m_Timer) * ChuRules.Instance.MovementFrameNormalSpeed);
            }
            this.cachedTransform.position += Vector3.down * speed * time;

            // After this, the grounded flag makes every later call return at once.
            if (cachedTransform.position.y < ChuRules.Instance.MovementFrameGroundHeight)
            {
                ReachedGround();
            }

            // The warning shows once per Reset, and never during fast descent.
            if (!b_FastSpeed && !m_WarringShowed && NormalisedHeightFromGround < ChuRules.Instance.ShowGroundWarningHeight)
            {
                m_WarringShowed = true;
                ChuSceneContext.SpecificServerUI.ShowGroundWarning(true);
            }
        }
        [ContextMenu("DebugFrameReachedGround")]
        void ReachedGround()
        {
            ChuSceneContext.LevelManager.SetItemsMoving(false);
            // The event is raised before the grounded flag is set, so handlers still see
            // HasReachedGround as false.
            KNEvents.Instance.Raise(new MovementFrameReachedGround());
            b_GroundReached = true;
            Vector3 pos = transform.position;
            pos.y = ChuRules.Instance.MovementFrameGroundHeight;
            transform.position = pos;
            ChuSceneContext.SpecificServerUI.ShowGroundWarning(false);
        }
        /// <summary>
        /// Draws the normal bounds in cyan and the wide bounds in yellow as rectangles around the
        /// frame, using the X and Y bounds as half-extents.
        /// </summary>
        void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            var a = transform.position + new Vector3(-1 * ChuRules.Instance.PlayerLocalXBound, 1 * ChuRules.Instance.PlayerLocalYBound, 0);
            var b = transform.position + new Vector3(1 * ChuRules.Instance.PlayerLocalXBound, 1 * ChuRules.Instance.PlayerLocalYBound, 0);
            var c = transform.position + new Vector3(-1 * ChuRules.Instance.PlayerLocalXBound, -1 * ChuRules.Instance.PlayerLocalYBound, 0);
            var d = transform.position + new Vector3(1 * ChuRules.Instance.PlayerLocalXBound, -1 * ChuRules.Instance.PlayerLocalYBound, 0);
            Gizmos.DrawLine(a, b);
            Gizmos.DrawLine(b, d);
            Gizmos.DrawLine(c, d);
            Gizmos.DrawLine(a, c);
            Gizmos.color = Color.yellow;
            var a1 = transform.position + new Vector3(-1 * ChuRules.Instance.PlayerLocalXBoundWide, 1 * ChuRules.Instance.PlayerLocalYBoundWide, 0);
            var b1 = transform.position + new Vector3(1 * ChuRules.Instance.PlayerLocalXBoundWide, 1 * ChuRules.Instance.PlayerLocalYBoundWide, 0);
            var c1 = transform.position + new Vector3(-1 * ChuRules.Instance.PlayerLocalXBoundWide, -1 * ChuRules.Instance.PlayerLocalYBoundWide, 0);
            var d1 = transform.position + new Vector3(1 * ChuRules.Instance.PlayerLocalXBoundWide, -1 * ChuRules.Instance.PlayerLocalYBoundWide, 0);
            Gizmos.DrawLine(a1, b1);
            Gizmos.DrawLine(b1, d1);
            Gizmos.DrawLine(c1, d1);
            Gizmos.DrawLine(a1, c1);
        }
        public void Reset()
        {
            transform.localPosition = Vector3.zero;
            b_RoundStarted = false;
            m_Timer = 0;
            b_GroundReached = false;
            b_FastSpeed = false;
            m_FoxPlayedLookUp = false;
            m_WarringShowed = false;
        }
        /// <summary>
        /// Ignored once the frame is on the ground. Otherwise the timer restarts so speed ramps
        /// from normal to quick along the curve, and the ground warning is hidden.
        /// </summary>
        public void SetFastSpeed()
        {
            if (!b_GroundReached)
            {
                global::D.GameLog("Frame fast speed triggered.");
                b_FastSpeed = true;
                m_Timer = 0f;
                ChuSceneContext.SpecificServerUI.ShowGroundWarning(false);
            }
            else
            {
                global::D.GameLog("Frame fast speed ignored, already on ground.");
            }
            
        }
        public enum UpdateState
        {
            Update,
            FixedUpdate,
            LateUpdate
        }
        public class MovementFrameReachedGround : KNBaseEvent
        {
        }
    }
}
