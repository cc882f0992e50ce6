/*
 * Draws a projector-based aiming arrow on the ground for a player. It has a tail whose length
 * follows the aim force, an arrow head at the tail's tip, their outlines, a circle, and a ring
 * that fades in near full force. Callers set a target rotation and a normalized force. Each
 * LateUpdate blends the current aim vector toward that target, with a blend factor that restarts
 * at 0 on every target change and then resizes and repositions the tail and head. Awake gives the
 * projectors their own material copies, OnDestroy destroys those copies, and a downward raycast
 * onto GameplayGround can clip the head's projection just past the ground.
 */
using Frantics.Core;
using UnityEngine;
using UnityDBG;

namespace Frantics.UI
{
    public class GenericAimingArrow : GalvoNor.BaseGameObject
    {
        #region Fields

        [SerializeField, Header("Textures")]
        private Texture2D m_ArrowTexture;

        [SerializeField]
        private Texture2D m_ArrowOutlineTexture;

        [SerializeField]
        private Texture2D m_ArrowTailTexture;

        [SerializeField]
        private Texture2D m_ArrowTailOutlineTexture;

        [SerializeField]
        private Texture2D m_CircleTexture;

        [SerializeField]
        private Texture2D m_CircleOutlineTexture;

        [SerializeField]
        private Texture2D m_NoGyroTexture;

        [SerializeField]
        private Texture2D m_NoGyroOutlineTexture;

        [Header("Projectors")]
        [SerializeField]
        private Projector m_ArrowProjector;

        [SerializeField]
        private Projector m_ArrowOutlineProjector;

        [SerializeField]
        private Projector m_ArrowTailProjector;

        [SerializeField]
        private Projector m_ArrowTailOutlineProjector;

        [SerializeField]
        private Projector m_CircleProjector;

        [SerializeField]
        private Projector m_CircleOutlineProjector;

        [SerializeField]
        private Projector m_NoGyroProjector;

        [SerializeField]
        private Projector m_NoGyroOutlineProjector;

        [SerializeField]
        private Projector m_RingProjector;

        [SerializeField]
        private Transform m_TrackedTransform;

        /// <summary>
        /// When true, LateUpdate limits the far clip plane of the head and its outline to just past
        /// the ground hit.
        /// </summary>
        private bool m_FarClipPlaneAtFirstHit;
        private bool m_RotationSetManually;

        [Header("Misc")]
        [SerializeField]
        private Color m_DefaultColor = Color.magenta;

        [SerializeField]
        private Color m_NoGyroFillColor = Color.red;

        [SerializeField]
        private float m_MinScale = 0.25f;

        [SerializeField]
        private float m_MaxScale = 10f;

        [SerializeField]
        private float m_RingProjectorScale = 3.6f;

        /// <summary>
        /// Tail half-width in world units. SetAllProjectorOrthoScale divides it by the tail size to
        /// get the projector aspect ratio.
        /// </summary>
        [SerializeField]
        private float m_TailAspectRatio = 1f;

        /// <summary>
        /// Maps normalized force to a 0..1 fraction of the range from MinScale to MaxScale.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_ScaleCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

        [SerializeField]
        private float m_MaxDistanceToGround = 10f;

        /// <summary>
        /// Added to the head's local position beyond the tail's tip. The PositionOffset setter and
        /// the debug mode replace it.
        /// </summary>
        private Vector3 m_PositionOffset = new Vector3(0f, 0f, 0.77f);

        [SerializeField]
        private Vector3 m_TailPositionOffset = Vector3.zero;

        private bool m_GyroAvailable = true;

        /// <summary>
        /// Multiplied by frame time to give the lerp factor for the tail size. At 20 and 60 fps
        /// about a third of the gap closes each frame, and the size snaps once the product reaches
        /// 1.
        /// </summary>
        [SerializeField]
        private float m_ScaleRate = 20f;

        [SerializeField]
        private float m_CurrentForce = 0f;

        [SerializeField]
        private float m_TargetForce = 0f;

        [SerializeField]
        private Quaternion m_CurrentRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 m_CurrentDirection;
        [SerializeField]
        private Quaternion m_TargetRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 m_TargetDirection;
        [SerializeField]
        private float m_LerpScale;
        /// <summary>
        /// Blend factor from current to target aim. It is reset to 0 when a target changes and
        /// rises by m_TransitionSpeed per second up to 1.
        /// </summary>
        [Range(0f, 1f)]
        private float m_lerpValue;

        [SerializeField]
        private Quaternion m_LerpRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 m_LerpDirection;
        private float m_TransitionSpeed = 2f;

        /// <summary>
        /// Length of the blended aim vector. It drives the tail size and the ring alpha.
        /// </summary>
        [SerializeField]
        private float m_NormalizedForce;
        public bool DontShowCircleIndicator;

        private Color m_PlayerColor;

        [SerializeField, Header("DEBUGGING")]
        private bool DBG_EnableDebugging = false;

        [SerializeField, Range(0f, 360f)]
        private float DBG_Angle = 0f;

        [SerializeField, Range(0f, 1f)]
        private float DBG_Force = 0f;

        [SerializeField, Range(0f, 5f)]
        private float DBG_PositionZOffset = 0f;

        #endregion

        #region Properties

        public float MinScale
        {
            get { return m_MinScale; }
            set { m_MinScale = value; }
        }
        public float MaxScale
        {
            get { return m_MaxScale; }
            set { m_MaxScale = value; }
        }
        public float RingProjectorScale
        {
            get { return m_RingProjectorScale; }
            // The setter pushes the value into the ring projector's size, which is why Awake
            // assigns the property to itself.
            set
            {
                m_RingProjectorScale = value;
                m_RingProjector.orthographicSize = m_RingProjectorScale;
            }
        }
        public float ArrowScale
        {
            get { return m_ArrowProjector.orthographicSize; }
            set
            {
                m_ArrowProjector.orthographicSize = value;
                m_ArrowOutlineProjector.orthographicSize = value;
            }
        }
        public float TailAspectRatio
        {
            get { return m_TailAspectRatio; }
            set { m_TailAspectRatio = value; }
        }

        /// <summary>
        /// When false, SetManualRotationAndForce always hides the arrow.
        /// </summary>
        public bool AutoEnableOnGyroInput = true;

        public Vector3 PositionOffset
        {
            set
            {
                m_PositionOffset = value;
            }
        }

        #endregion

        #region Unity Method Overrides

        protected override void Awake()
        {
            base.Awake();

            // Head and tail start hidden until a force above zero arrives.
            EnableArrow(false);

            // Colors are set to white before SetProjectorTexture copies each material, so every
            // copy starts white. SetDefaultColor below then tints the head, tail and circle, while
            // the outlines stay white.
            m_ArrowProjector.material.color = Color.white;
            m_ArrowOutlineProjector.material.color = Color.white;
            SetProjectorTexture(m_ArrowProjector, m_ArrowTexture);
            SetProjectorTexture(m_ArrowOutlineProjector, m_ArrowOutlineTexture);

            m_ArrowTailProjector.material.color = Color.white;
            m_ArrowTailOutlineProjector.material.color = Color.white;
            SetProjectorTexture(m_ArrowTailProjector, m_ArrowTailTexture);
            SetProjectorTexture(m_ArrowTailOutlineProjector, m_ArrowTailOutlineTexture);

            m_CircleProjector.material.color = Color.white;
            m_CircleOutlineProjector.material.color = Color.white;
            SetProjectorTexture(m_CircleProjector, m_CircleTexture);
            SetProjectorTexture(m_CircleOutlineProjector, m_CircleOutlineTexture);

            // The ring keeps its texture but gets its own copy, because LateUpdate writes _Color
            // and _MaskAngle on it every frame.
            m_RingProjector.material = new Material(m_RingProjector.material);

            SetDefaultColor(m_DefaultColor);

            m_TransitionSpeed = FranticsSettings.FlowConfig.AimingArrowLerpMultiplier;
            RingProjectorScale = m_RingProjectorScale;

            m_NoGyroProjector.gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Destroys the seven materials that Awake replaced with copies. The no-gyro projectors
            // keep the materials they were given.
            if (m_ArrowProjector != null && m_ArrowProjector.material != null)
            {
                Destroy(m_ArrowProjector.material);
                m_ArrowProjector.material = null;
            }
            if (m_ArrowOutlineProjector != null && m_ArrowOutlineProjector.material != null)
            {
                Destroy(m_ArrowOutlineProjector.material);
                m_ArrowOutlineProjector.material = null;
            }
            if (m_ArrowTailProjector != null && m_ArrowTailProjector.material != null)
            {
                Destroy(m_ArrowTailProjector.material);
                m_ArrowTailProjector.material = null;
            }
            if (m_ArrowTailOutlineProjector != null && m_ArrowTailOutlineProjector.material != null)
            {
                Destroy(m_ArrowTailOutlineProjector.material);
                m_ArrowTailOutlineProjector.material = null;
            }
            if (m_CircleProjector != null && m_CircleProjector.material != null)
            {
                Destroy(m_CircleProjector.material);
                m_CircleProjector.material = null;
            }
            if (m_CircleOutlineProjector != null && m_CircleOutlineProjector.material != null)
            {
                Destroy(m_CircleOutlineProjector.material);
                m_CircleOutlineProjector.material = null;
            }
            if (m_RingProjector != null && m_RingProjector.material != null)
            {
                Destroy(m_RingProjector.material);
                m_RingProjector.material = null;
            }
        }

        private void LateUpdate()
        {
            // Debug mode forces the arrow on and feeds the inspector angle, force and offset every
            // frame, which overrides input from callers. The yaw is negated.
            if (DBG_EnableDebugging)
            {
                EnableArrow(true);
                m_PositionOffset = new Vector3(0f, 0f, DBG_PositionZOffset);
                SetManualRotationAndForce(Quaternion.Euler(0f, -DBG_Angle, 0f), DBG_Force);
            }

            // Example: a speed of 2 brings the factor from 0 to 1 in half a second after a reset.
            m_lerpValue = Mathf.Clamp01(m_lerpValue + m_TransitionSpeed * Time.deltaTime);

            if (m_RotationSetManually)
            {
                // The aim vectors carry force as their length, so blending them mixes direction
                // and force in one step. Blending toward zero force shrinks the vector instead of
                // turning it.
                m_CurrentDirection = (m_CurrentRotation * Vector3.forward).normalized * m_CurrentForce;
                m_TargetDirection = (m_TargetRotation * Vector3.forward).normalized * m_TargetForce;

                m_LerpDirection = Vector3.Lerp(
                    m_CurrentDirection,
                    m_TargetDirection,
                    m_lerpValue);

                // When both forces are zero the blended vector is zero and LookRotation has no
                // direction, so the previous rotation and force are kept.
                if (m_LerpDirection != Vector3.zero)
                {
                    m_LerpRotation = Quaternion.LookRotation(m_LerpDirection, Vector3.up);

                    m_LerpScale = Mathf.Lerp(
                        m_CurrentForce,
                        m_TargetForce,
                        m_lerpValue);

                    // Writing the blend back into the current values while m_lerpValue keeps
                    // rising compounds the step. The remaining gap shrinks at least as fast as a
                    // plain lerp and closes when the factor reaches 1.
                    m_CurrentForce = m_LerpScale;
                    cachedTransform.rotation = m_CurrentRotation = m_LerpRotation;
                    // Blending two equal-length vectors 90 degrees apart at 0.5 gives a length of
                    // about 0.71, so the tail shortens briefly during turns.
                    m_NormalizedForce = m_LerpDirection.magnitude;
                }
            }

            // The circle shows only with a gyro and only when DontShowCircleIndicator is off.
            if (m_GyroAvailable)
            {
                m_CircleProjector.gameObject.SetActive(!DontShowCircleIndicator);
            }
            else
            {
                m_CircleProjector.gameObject.SetActive(false);
            }

            if (m_TrackedTransform != null)
            {
                RaycastHit hit;
                int mask = LayerMask.GetMask("GameplayGround");
                if (Physics.Raycast(m_TrackedTransform.position + 0.1f * Vector3.up, Vector3.down, out hit, m_MaxDistanceToGround, mask))
                {
                    if (m_FarClipPlaneAtFirstHit)
                    {
                        // The far clip plane goes 0.1 past the distance to the hit, so the head
                        // projects onto the first ground surface but not onto geometry further
                        // below. The tail projectors are not clipped.
                        float dist = (m_ArrowProjector.transform.position - hit.point).magnitude;
                        m_ArrowProjector.farClipPlane = dist + 0.1f;

                        dist = (m_ArrowOutlineProjector.transform.position - hit.point).magnitude;
                        m_ArrowOutlineProjector.farClipPlane = dist + 0.1f;
                    }
                }

                // Sizing and placement run only while a transform is tracked.
                SetAllProjectorOrthoScale();
            }

            Color ringColour = m_PlayerColor;
            // Ring alpha is 0 at force 0.75 and 1 at force 1. For example 0.875 gives 0.5, and
            // below 0.75 the value goes negative.
            ringColour.a = (m_NormalizedForce - 0.75f) * 4f;
            m_RingProjector.material.SetColor("_Color", ringColour);
            // Uses the target yaw, not the blended one, negated and in radians.
            m_RingProjector.material.SetFloat("_MaskAngle", -m_TargetRotation.eulerAngles.y * Mathf.Deg2Rad);
            // A fixed world rotation facing straight down, whatever this transform's rotation is.
            m_RingProjector.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        }

        public void SetManualRotationAndForce(Quaternion rotation, float normalizedForce)
        {
            m_RotationSetManually = true;

            // Restarting the blend only on a real change stops repeated identical calls each frame
            // from holding the factor at 0.
            if (m_TargetRotation != rotation || m_TargetForce != normalizedForce)
            {
                m_lerpValue = 0f;
            }

            m_TargetRotation = rotation;
            m_TargetForce = normalizedForce;

            // Any force of zero or less hides the head and tail.
            EnableArrow(AutoEnableOnGyroInput && normalizedForce > 0f);
        }

        public void SetManualRotation(Quaternion rotation)
        {
            m_RotationSetManually = true;

            if (m_TargetRotation != rotation)
            {
                m_lerpValue = 0f;
            }

            m_TargetRotation = rotation;
        }

        public void SetForce(float normalizedForce)
        {
            // Sets the length directly without resetting the blend. While a manual rotation is
            // active, LateUpdate replaces m_NormalizedForce with the blended length.
            m_NormalizedForce = normalizedForce;
            m_TargetForce = normalizedForce;
        }

        #endregion

        private void AssignProjectorMaterialInstance(Projector proj)
        {
            Material mat = new Material(proj.material);
            proj.material = mat;
        }

        private void SetProjectorTexture(Projector proj, Texture2D tex)
        {
            // Each call builds a new material from the projector's current one and swaps it in.
            // OnDestroy destroys these copies.
            Material mat = new Material(proj.material);
            mat.SetTexture("_ShadowTex", tex);
            proj.material = mat;
        }

        private void SetDefaultColor(Color defaultColor, bool setAllToDefault = true)
        {
            m_DefaultColor = defaultColor;
            SetColorForProjector(m_DefaultColor, m_ArrowProjector);
            SetColorForProjector(m_DefaultColor, m_ArrowTailProjector);
            SetColorForProjector(m_DefaultColor, m_CircleProjector);
        }

        public void SetGyroState(bool gyroAvailable)
        {
            m_GyroAvailable = gyroAvailable;
        }

        private void SetAllProjectorOrthoScale()
        {
            // Example: MinScale 0.25, MaxScale 10 and force 0.5 with a linear 0-to-1 curve give
            // 0.25 + 0.5 * 9.75 = 5.125.
            float newScale = m_MinScale + (m_ScaleCurve.Evaluate(m_NormalizedForce) * (m_MaxScale - m_MinScale));
            // Smooths from the tail's current size, so that size is the state carried between
            // frames.
            newScale = Mathf.Lerp(m_ArrowTailProjector.orthographicSize, newScale, m_ScaleRate * Time.deltaTime);

            m_ArrowTailProjector.orthographicSize = newScale;
            m_ArrowTailOutlineProjector.orthographicSize = newScale;

            // A projector's half-width is its size times its aspect ratio. Dividing by newScale
            // keeps the tail half-width at m_TailAspectRatio while only its length grows.
            m_ArrowTailProjector.aspectRatio = m_TailAspectRatio * 1f / newScale;
            m_ArrowTailOutlineProjector.aspectRatio = m_TailAspectRatio * 1f / newScale; 

            if (m_TrackedTransform != null)
            {
                // Pins this object one unit above its parent every frame.
                cachedTransform.localPosition = Vector3.up;
                // The tail is centered at newScale, so it spans 0 to 2 * newScale. The head sits
                // at 2 * newScale plus the offset, at the tail's tip.
                m_ArrowTailProjector.transform.localPosition = new Vector3(0f, 0f, newScale) + m_TailPositionOffset;
                m_ArrowProjector.transform.localPosition = new Vector3(0f, 0f, newScale * 2f) + m_PositionOffset;
            }
        }

        public void SetPlayer(PlayerData playerData, Transform playerTransform)
        {
            m_TrackedTransform = playerTransform;
            // Snaps one unit above the player at once, so the first frame draws in place.
            cachedTransform.position = playerTransform.position + Vector3.up;
            // With null playerData only the tracking changes, and the colors and m_PlayerColor
            // keep their earlier values.
            if(playerData != null)
            {
                m_PlayerColor = playerData.AvatarColor;
                SetColorForProjector(playerData.AvatarColor, m_ArrowProjector);
                SetColorForProjector(playerData.AvatarColor, m_ArrowTailProjector);
                SetColorForProjector(playerData.AvatarColor, m_CircleProjector);
            }
        }

        public void SetAllProjectorsYOffset(float yOffset)
        {
            // Changes only direct children. While tracking, SetAllProjectorOrthoScale rewrites the
            // head and tail local positions every frame, y included.
            for(int i = 0; i < cachedTransform.childCount; i++)
            {
                Transform child = cachedTransform.GetChild(i);
                child.localPosition = new Vector3(child.localPosition.x, yOffset, child.localPosition.z);
            }
        }

        public void ToggleSetFarClipPlaneAtFirstHit(bool on)
        {
            m_FarClipPlaneAtFirstHit = on;
        }

        public void SetForwardDirection(Vector3 forward)
        {
            m_RotationSetManually = true;
            // Unlike SetManualRotation, this does not reset m_lerpValue, so the blend continues
            // from its current progress.
            m_TargetRotation = Quaternion.LookRotation(forward);
        }

        public void SetTrackObject(Transform obj)
        {
            m_TrackedTransform = obj;
            cachedTransform.position = obj.position + Vector3.up;
            // Switching to a non-player object hides the head and tail.
            EnableArrow(false);
        }

        public void SetTrackedTransform(Transform trans)
        {
            m_TrackedTransform = trans;
            cachedTransform.position = trans.position + Vector3.up;
        }

        public void EnableArrow(bool enable)
        {
            m_ArrowProjector.gameObject.SetActive(enable);
            m_ArrowTailProjector.gameObject.SetActive(enable);
        }

        public void EnableMaxForceRing(bool enable)
        {
            m_RingProjector.gameObject.SetActive(enable);
        }

        #region Helper Methods

        private void SetColorForProjector(Color col, Projector projector)
        {
            projector.material.color = col;
        }

        #endregion
    }
}
