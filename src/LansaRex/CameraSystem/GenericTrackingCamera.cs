/*
 * Moves, turns and zooms a Unity camera each frame to keep a set of tracked objects in view,
 * driven by events received through KNEvents.Instance. Update first refreshes the tracked centre,
 * the raycast look point and how far the objects spread. It then applies camera shake, and either
 * runs a point-of-interest sequence or eases rotation, position and field of view toward targets
 * built from that data. Settings change through the public setters or through follow events, which
 * push six of them onto a history stack that the matching stop event pops. A stunning shake or an
 * active point of interest ends the frame's normal tracking early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalvoNor;

namespace LansaRex.CameraSystem
{
    /// <summary>
    /// RequireComponent makes Unity add a Camera when one is missing, so the GetComponent call in
    /// Awake always has a component to find.
    /// </summary>
    [System.Serializable]
    [RequireComponent(typeof(Camera))]
    public class GenericTrackingCamera : BaseGameObject
    {
        #region m_Vars

        // Camera Component
        private Camera m_Camera = null;

        // Rotation variables
        [Header("Rotation")]
        [Tooltip("Enable/Disable Rotation")]
        [SerializeField]
        private bool b_EnableRotation = true;

        /// <summary>
        /// When set, the look direction loses its component along the camera's local right before
        /// the target rotation is built, so the camera pitches toward targets but does not yaw.
        /// </summary>
        [SerializeField]
        [Tooltip("No rotation on the camera's local Y-axis")]
        private bool b_NoLocalYRotation = false;

        [Tooltip("The speed at which the camera will rotate towards the target rotation.")]
        [SerializeField]
        private float m_RotationSpeed = 1f;

        /// <summary>
        /// CONSTANT uses RotationSpeed as the rate; CURVE feeds how far the tracked centre is from
        /// straight ahead through RotCurve and maps the result between RotCurveMin and RotCurveMax.
        /// </summary>
        [Tooltip("Set the rotation interpolation mode.")]
        [SerializeField]
        private LerpMode m_RotLerpMode = LerpMode.CONSTANT;

        [Tooltip("The value of RotationSpeed when the curve is evaluated at 0.")]
        [SerializeField]
        private float m_RotCurveMin = 1f;

        [Tooltip("The value of RotationSpeed when the curve is evaluated at 1.")]
        [SerializeField]
        private float m_RotCurveMax = 1f;

        /// <summary>
        /// Because RotCurveMin and RotCurveMax both default to 1, curve mode yields a rate of 1 for
        /// every angle until those two are set apart.
        /// </summary>
        [Tooltip("For finer control over the rotation speed. The curve is evaluated at 0 if looking directly in the target direction, 1 if looking directly away.")]
        [SerializeField]
        private AnimationCurve m_RotCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [Tooltip("World space offset of the look target.")]
        [SerializeField]
        private Vector3 m_LookAtOffset = Vector3.zero;

        /// <summary>
        /// Rotation the camera slerps toward; it keeps its previous value whenever the computed
        /// look direction is zero.
        /// </summary>
        private Quaternion m_TargetRot = Quaternion.identity;
        /// <summary>
        /// World point that the camera's forward ray hits within 100 units, or the point 100 units
        /// ahead; it is used only to measure the spread of tracked objects for zoom.
        /// </summary>
        private Vector3 m_LookAtPos = Vector3.zero;
        /// <summary>
        /// Vector from the tracked object furthest from the look point to that point; by default
        /// its sideways part drives the zoom.
        /// </summary>
        private Vector3 m_FurthestRelativePosFromLookAt = Vector3.zero;
        /// <summary>
        /// Rate chosen by UpdateRotationValues; Update multiplies it by frame time to get the slerp
        /// fraction.
        /// </summary>
        private float m_RotLerp = 0f;

        // Translation variables
        [Header("Translation")]
        [SerializeField]
        [Tooltip("Enable/Disable Translation")]
        private bool b_EnableTranslation = true;

        [SerializeField]
        [Tooltip("World space offset of the target position.")]
        private Vector3 m_TargetPosOffset = Vector3.zero;

        [SerializeField]
        [Tooltip("The speed at which the camera moves towards the target position.")]
        private float m_TranslationSpeed = 1f;

        [Tooltip("The world space direction that the camera will be offset from the LookAt position.")]
        [SerializeField]
        private Vector3 m_OffsetDirWorld = Vector3.left;

        [SerializeField]
        [Tooltip("The distance that the camera will be offset from the LookAt position in the OffsetDirWorld direction.")]
        private float m_OffsetDistance = 3f;

        [Tooltip("FollowTransform: The camera's target position will be the position of Follow Transform. TrackedRelative: The target position will be the LookAt position offset by OffsetDistance in the OffsetDirWorld direction.")]
        [SerializeField]
        private TranslationMode m_TranslationMode = TranslationMode.FOLLOW_TRANSFORM;

        [Tooltip("The transform position that is used to set the target position.")]
        [SerializeField]
        private Transform m_FollowTransform = null;
        /// <summary>
        /// When set, the tracked centre is the midpoint of the axis-aligned box around all live
        /// tracked objects instead of their mean position.
        /// </summary>
        [SerializeField]
        private bool m_FollowCenter = false;

        /// <summary>
        /// World position the camera eases toward; it is kept unchanged when the current
        /// translation mode has no usable source.
        /// </summary>
        private Vector3 m_TargetPos = Vector3.zero;


        // Camera shake variables
        [Tooltip("Whether being shaken prevents translation and rotation updating.")]
        [SerializeField]
        private bool b_ShakeStunsCamera = false;

        /// <summary>
        /// Evaluated at elapsed time divided by duration, so its input runs from 0 to 1; the
        /// default falls linearly from 1 to 0, fading the shake out.
        /// </summary>
        [Tooltip("The curve used to to diminish the intensity over the duration of the shake.")]
        [SerializeField]
        private AnimationCurve m_DampingCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);

        /// <summary>
        /// The shake timer counts up toward the duration. The start position is the local position
        /// captured when a shake began from rest, and the additive offset is the offset most
        /// recently computed.
        /// </summary>
        private bool b_CameraShaking = false;
        private float m_CameraShakeTimer = 0f;
        private float m_CameraShakeDuration = 0f;
        private float m_CameraShakeIntensity = 0f;
        private Vector3 m_CameraShakeStartPosition = Vector3.zero;
        private Vector3 m_AdditiveCameraShakePosition = Vector3.zero;


        // Zoom variables
        [Tooltip("Enable/Disable Zoom")]
        [Header("Zoom")]
        [SerializeField]
        private bool b_EnableZoom = true;

        [SerializeField]
        [Tooltip("Use the projected distance along the camera's X axis instead of absolute distance from the average tracked position.")]
        private bool b_UseZoomDistanceAlongCameraLocalRight = true;

        /// <summary>
        /// At 10 and 60 frames per second, about a sixth of the gap between current and target
        /// field of view closes each frame.
        /// </summary>
        [SerializeField]
        [Tooltip("The speed at which the FOV tends toward the target FOV.")]
        private float m_FOVLerpRate = 10f;

        [Tooltip("The distance of a tracked object from the average tracked position at which FOV is MinFOV.")]
        [SerializeField]
        private float m_DistanceAtMinFOV = 1f;

        [Tooltip("The distance of a tracked object from the average tracked position at which FOV is MaxFOV.")]
        [SerializeField]
        private float m_DistanceAtMaxFOV = 10f;

        [Tooltip("The minimum FOV when the furthest tracked object is DistanceAtMinFOV units away from the average tracked position.")]
        [SerializeField]
        private float m_MinFOV = 27f;

        [Tooltip("The maximum FOV when the furthest tracked object is DistanceAtMaxFOV units away from the average tracked position.")]
        [SerializeField]
        private float m_MaxFOV = 100f;

        /// <summary>
        /// Its input is the clamped 0-to-1 zoom fraction, and its output scales the span from
        /// MinFOV to MaxFOV.
        /// </summary>
        [Tooltip("The curve used to interpolate the FOV between MinFOV and MaxFOV by distance.")]
        [SerializeField]
        private AnimationCurve m_FOVInterpolationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [Tooltip("FOV/TRANSLATE/BOTH zoom modes.")]
        [SerializeField]
        private ZoomMode m_ZoomMode = ZoomMode.FOV;

        /// <summary>
        /// Largest distance from the tracked centre to any live tracked object; zoom uses it when
        /// the local-right option is off.
        /// </summary>
        private float m_FurthestDistanceFromAvgPos = 0f;
        private float m_TargetFOV = 0f;

        /// <summary>
        /// Parameters for a two-phase sequence: look at interestLookAt while moving to
        /// interestMoveTo for interestDuration, then head back to the starting pose for
        /// returnDuration at the return rates.
        /// </summary>
        public struct PointOfInterestVars
        {
            public float interestDuration;
            public float returnDuration;
            public Vector3 interestMoveTo;
            public float translationRate;
            public float returnTranslationRate;
            public Transform interestLookAt;
            public float rotationRate;
            public float returnRotationRate;
        }

        /// <summary>
        /// b_POIReturning marks the second phase. The timer counts down within each phase, and the
        /// start pose is where StopPOI finally places the camera.
        /// </summary>
        private bool b_POIActive = false;
        private bool b_POIReturning = false;
        private float m_POITimer = 0f;
        private float m_POITranslationRate = 0f;
        private float m_POIRotationRate = 0f;
        private PointOfInterestVars m_CurrentPOIVars;
        private Quaternion m_POITargetRotation = Quaternion.identity;
        private Vector3 m_POITargetPosition = Vector3.zero;

        private Quaternion m_POIStartRotation = Quaternion.identity;
        private Vector3 m_POIStartPosition = Vector3.zero;

        //Track GameObjects
        private List<GameObject> m_TrackedObjects = new List<GameObject>();

        // The average position in world space of all the tracked objects
        private Vector3 m_TrackedObjectsAvgWorldPos = Vector3.zero;

        // The average direction in worldspace of all of the tracked objects from the camera.
        private Vector3 m_TrackedObjectsAvgRelDir = Vector3.zero;

        /// <summary>
        /// Snapshot of the six settings that a follow event overrides, saved and restored as one
        /// unit through the history stack.
        /// </summary>
        public struct CameraValues
        {
            public float m_RotationSpeed;
            public Vector3 m_LookAtOffset;
            public Vector3 m_TargetPosOffset;
            public float m_TranslationSpeed;
            public TranslationMode m_TranslationMode;
            public Transform m_FollowTransform;
        }

        // Value history bank
        private Stack<CameraValues> m_HistoryValues = new Stack<CameraValues>();
        #endregion

        #region Functions
        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();

            m_Camera = GetComponent<Camera>();

            // Seven listeners are registered here and the same seven are removed in OnDestroy, so
            // a new subscription needs a matching removal there.
            KNEvents.Instance.AddListener<CameraEvents.TrackGameObject>(OnTrackObject);
            KNEvents.Instance.AddListener<CameraEvents.UntrackGameObject>(OnUntrackObject);
            KNEvents.Instance.AddListener<CameraEvents.CameraShake>(OnCameraShakeEvent);
            KNEvents.Instance.AddListener<CameraEvents.PointOfInterestEvent>(OnPointOfInterest);
            KNEvents.Instance.AddListener<CameraEvents.StopPointOfInterestEvent>(OnStopPointOfInterest);
            KNEvents.Instance.AddListener<CameraEvents.FollowSingleGameObject>(OnFollowSingleGameObject);
            KNEvents.Instance.AddListener<CameraEvents.StopFollowSingleGameObject>(OnStopFollowSingleGameObject);

            // Announces this camera's GameObject once its own subscriptions are in place.
            KNEvents.Instance.Raise(new CameraEvents.TrackingCameraCreated()
            {
                GameObject = this.gameObject
            });

            // Initialize target values:
            m_TargetPos = transform.position;
            // Position and rotation targets start at the current pose, so with no follow transform
            // and no tracked data, the easing in Update holds the camera still.
            m_TargetFOV = m_Camera.fieldOfView;
            m_TargetRot = transform.rotation;
        }

        private void OnCameraShakeEvent(CameraEvents.CameraShake e)
        {
            StartShake(e.Intensity, e.Duration);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<CameraEvents.TrackGameObject>(OnTrackObject);
            KNEvents.Instance.RemoveListener<CameraEvents.UntrackGameObject>(OnUntrackObject);
            KNEvents.Instance.RemoveListener<CameraEvents.CameraShake>(OnCameraShakeEvent);
            KNEvents.Instance.RemoveListener<CameraEvents.PointOfInterestEvent>(OnPointOfInterest);
            KNEvents.Instance.RemoveListener<CameraEvents.StopPointOfInterestEvent>(OnStopPointOfInterest);
            KNEvents.Instance.RemoveListener<CameraEvents.FollowSingleGameObject>(OnFollowSingleGameObject);
            KNEvents.Instance.RemoveListener<CameraEvents.StopFollowSingleGameObject>(OnStopFollowSingleGameObject);
        }

        private void OnTrackObject(CameraEvents.TrackGameObject e)
        {
            AddToTrackedObjects(e.ObjectToTrack);
        }

        private void OnUntrackObject(CameraEvents.UntrackGameObject e)
        {
            RemoveFromTrackedObjects(e.ObjectToTrack);
        }

        #region Interface
        public void SetRotationEnabled(bool enabled)
        {
            b_EnableRotation = enabled;
        }

        public void SetNoLocalYRotation(bool noLocalY)
        {
            b_NoLocalYRotation = noLocalY;
        }

        public void SetLookatOffset(Vector3 lookatOffset)
        {
            m_LookAtOffset = lookatOffset;
        }

        public void SetRotationSpeed(float rotSpeed)
        {
            m_RotationSpeed = rotSpeed;
        }

        public void SetRotationLerpMode(LerpMode mode)
        {
            m_RotLerpMode = mode;
        }

        public void SetRotationCurve(AnimationCurve rotCurve)
        {
            m_RotCurve = rotCurve;
        }

        public void SetRotationCurveMin(float min)
        {
            m_RotCurveMin = min;
        }

        public void SetRotationCurveMax(float max)
        {
            m_RotCurveMax = max;
        }

        public void SetTranslationEnabled(bool enable)
        {
            b_EnableTranslation = enable;
        }

        public void SetTargetPositionOffset(Vector3 offset)
        {
            m_TargetPosOffset = offset;
        }

        public void SetTranslationSpeed(float speed)
        {
            m_TranslationSpeed = speed;
        }

        public void SetTranslationMode(TranslationMode mode)
        {
            m_TranslationMode = mode;
        }

        public void SetFollowTransform(Transform followTransform)
        {
            m_FollowTransform = followTransform;
        }

        public void SetPosOffsetDirection(Vector3 worldspaceDirection)
        {
            m_OffsetDirWorld = worldspaceDirection;
        }

        public void SetOffsetDistance(float distance)
        {
            m_OffsetDistance = distance;
        }

        public void SetZoomEnabled(bool enable)
        {
            b_EnableZoom = enable;
        }

        public void SetZoomMode(ZoomMode mode)
        {
            m_ZoomMode = mode;
        }

        public void SetUseLocalXDistance(bool local)
        {
            b_UseZoomDistanceAlongCameraLocalRight = local;
        }

        public void SetFOVSpeed(float speed)
        {
            m_FOVLerpRate = speed;
        }

        public void SetDistanceAtMinFOV(float dist)
        {
            m_DistanceAtMinFOV = dist;
        }

        public void SetDistanceAtMaxFOV(float dist)
        {
            m_DistanceAtMaxFOV = dist;
        }

        public void SetMinFOV(float minFOV)
        {
            m_MinFOV = minFOV;
        }

        public void SetMaxFOV(float maxFOV)
        {
            m_MaxFOV = maxFOV;
        }

        public void SetShakeDampingCurve(AnimationCurve newCurve)
        {
            m_DampingCurve = newCurve;
        }

        public void SetShakeStunsCamera(bool stunCamera)
        {
            b_ShakeStunsCamera = stunCamera;
        }

        /// <summary>
        /// A shake that arrives mid-shake restarts the timer and replaces intensity and duration.
        /// It keeps the rest position captured by the first shake, so stacked shakes still settle
        /// where shaking began.
        /// </summary>
        public void StartShake(float intensity, float duration)
        {
            if (!b_CameraShaking)
            {
                m_CameraShakeStartPosition = transform.localPosition;
                // The offset is zeroed because the last offset computed by a finished shake is
                // never applied, while the non-stun path subtracts the stored offset on its first
                // frame.
                m_AdditiveCameraShakePosition = Vector3.zero;
            }

            b_CameraShaking = true;
            m_CameraShakeIntensity = intensity;
            m_CameraShakeTimer = 0f;
            m_CameraShakeDuration = duration;
        }
        #endregion

        private void Update()
        {
            // Tracking data is refreshed before any early return, so it stays current during
            // shakes and points of interest.
            UpdateTrackTarget();

            if (b_CameraShaking)
            {
                UpdateCameraShake();

                // Returning here pauses points of interest, rotation, translation and zoom until
                // the stunning shake ends.
                if (b_ShakeStunsCamera)
                {
                    //Disable translation and rotation updating while shaking
                    return;
                }
            }

            // An active point of interest takes over motion entirely, so normal rotation,
            // translation and zoom are skipped for the frame.
            if (b_POIActive)
            {
                UpdatePOI();
                return;
            }

            if (b_EnableRotation)
            {
                UpdateRotationValues();
                // Quaternion.Slerp clamps its fraction at 1. For example, a rate of 10 at 60
                // frames per second turns about a sixth of the remaining angle each frame.
                transform.rotation = Quaternion.Slerp(transform.rotation, m_TargetRot, m_RotLerp * Time.deltaTime);
            }

            if (b_EnableTranslation)
            {
                UpdateTranslationValues();
                // The camera moves a clamped fraction of the remaining gap each frame. With speed
                // 1 and a 0.02 s frame it closes 2% of the distance, so it approaches the target
                // and does not pass it.
                transform.position += (m_TargetPos - transform.position) * Mathf.Clamp01(m_TranslationSpeed * Time.deltaTime);
            }

            if (b_EnableZoom)
            {
                UpdateZoomValues();

                switch (m_ZoomMode)
                {
                    case ZoomMode.FOV:
                        // Only FOV mode writes the camera's field of view here; the other cases
                        // leave it unchanged.
                        m_Camera.fieldOfView += (m_TargetFOV - m_Camera.fieldOfView) * Mathf.Clamp01(m_FOVLerpRate * Time.deltaTime);
                        break;
                    case ZoomMode.TRANSLATION:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// During the interest phase the camera turns toward interestLookAt and moves toward
        /// interestMoveTo. When that timer runs out, the return phase heads back to the saved start
        /// pose. When the return timer also runs out, StopPOI snaps the camera to that pose.
        /// </summary>
        private void UpdatePOI()
        {
            // The countdown uses TimeManager's PlatypusDeltaTime, while the motion below uses
            // Time.deltaTime.
            m_POITimer -= global::Frantics.Core.TimeManager.Instance.PlatypusDeltaTime;

            if (m_POITimer <= 0f)
            {
                // For example, an interestDuration of 2 and a returnDuration of 1 give two seconds
                // of interest, then one second of return, then the snap.
                if (!b_POIReturning)
                {
                    D.CoreLog("Generic camera POI returning.");
                    b_POIReturning = true;
                    m_POITargetRotation = m_POIStartRotation;
                    m_POITargetPosition = m_POIStartPosition;
                    m_POIRotationRate = m_CurrentPOIVars.returnRotationRate;
                    m_POITranslationRate = m_CurrentPOIVars.returnTranslationRate;
                    m_POITimer = m_CurrentPOIVars.returnDuration;
                }
                else
                {
                    StopPOI();
                    return;
                }
            }

            // The look rotation is recomputed each interest frame from the current position, so
            // the camera keeps facing the target while it moves. The return phase uses the fixed
            // start rotation instead.
            if (!b_POIReturning)
            {
                m_POITargetRotation = Quaternion.LookRotation((m_CurrentPOIVars.interestLookAt.position - transform.position).normalized);
            }

            transform.rotation = Quaternion.Slerp(transform.rotation, m_POITargetRotation, m_POIRotationRate * Time.deltaTime);
            // Each frame covers rate times frame time of the remaining gap, with no clamp applied
            // to that fraction.
            transform.position += (m_POITargetPosition - transform.position) * m_POITranslationRate * Time.deltaTime;
        }

        private void OnStopPointOfInterest(CameraEvents.StopPointOfInterestEvent e)
        {
            if (b_POIActive)
            {
                StopPOI();
            }
        }

        /// <summary>
        /// Ends a sequence by placing the camera exactly at the pose recorded when it began,
        /// whether the timer or a stop event ended it.
        /// </summary>
        private void StopPOI()
        {
            transform.rotation = m_POIStartRotation;
            transform.position = m_POIStartPosition;
            D.CoreLog("POI ended");
            b_POIActive = false;
        }

        /// <summary>
        /// Records the six follow-related settings so that a later PopValues can restore them.
        /// </summary>
        private void PushValues()
        {
            CameraValues v = new CameraValues();
            v.m_FollowTransform = m_FollowTransform;
            v.m_LookAtOffset = m_LookAtOffset;
            v.m_RotationSpeed = m_RotationSpeed;
            v.m_TargetPosOffset = m_TargetPosOffset;
            v.m_TranslationMode = m_TranslationMode;
            v.m_TranslationSpeed = m_TranslationSpeed;
            m_HistoryValues.Push(v);
        }

        private CameraValues PopValues()
        {
            // Stack.Pop throws InvalidOperationException on an empty stack, so each stop-follow
            // event must follow its own follow event.
            CameraValues v = m_HistoryValues.Pop();
            SetValues(v);
            return v;
        }

        private void SetValues(CameraValues v)
        {
            m_FollowTransform = v.m_FollowTransform;
            m_LookAtOffset = v.m_LookAtOffset;
            m_RotationSpeed = v.m_RotationSpeed;
            m_TargetPosOffset = v.m_TargetPosOffset;
            m_TranslationMode = v.m_TranslationMode;
            m_TranslationSpeed = v.m_TranslationSpeed;
        }

        /// <summary>
        /// The current settings are saved before being overridden, so the matching stop event
        /// restores what was in effect. Nested follows unwind in reverse order.
        /// </summary>
        private void OnFollowSingleGameObject(CameraEvents.FollowSingleGameObject e)
        {
            PushValues();

            SetFollowTransform(e.ObjectToTrack);
            SetTranslationMode(TranslationMode.FOLLOW_TRANSFORM);
            SetLookatOffset(e.LookAtOffset);
            SetRotationSpeed(10f);
            SetTranslationSpeed(10f);
        }

        private void OnStopFollowSingleGameObject(CameraEvents.StopFollowSingleGameObject e)
        {
            // The instant stop snaps to the restored setup. The other branch only restores the
            // values and lets the normal easing move the camera.
            if (e.Instant)
            {
                CameraValues v = PopValues();
                // With speed 10000, Clamp01 of speed times frame time reaches 1 for any frame of
                // 0.0001 s or longer, and Slerp clamps the same way, so each Update snaps position
                // and rotation to their targets.
                float high = 10000f;
                m_RotationSpeed = high;
                m_TranslationSpeed = high;
                // Two passes are needed because Update derives the look direction from the
                // position before moving; the second pass aims from the already snapped position.
                // Neither pass moves the camera if a point of interest or a stunning shake makes
                // Update return early.
                Update();
                Update();
                // Puts back the popped speeds that the snap replaced for these two passes.
                m_RotationSpeed = v.m_RotationSpeed;
                m_TranslationSpeed = v.m_TranslationSpeed;
            }
            else
            {
                PopValues();
            }
        }

        #region Update Values

        /// <summary>
        /// An empty list leaves the last centre, look direction, look point and spread unchanged.
        /// </summary>
        private void UpdateTrackTarget()
        {
            if (m_TrackedObjects.Count > 0)
            {
                m_TrackedObjectsAvgWorldPos = Vector3.zero;

                Vector3 maxs = Vector3.zero, mins = Vector3.zero;

                if (m_FollowCenter)
                {
                    // Bounds start at the first live entry; null entries are skipped in the loop
                    // below.
                    int first = m_TrackedObjects.FindIndex(o => o != null);
                    // If every entry is null, first is -1. The loop from index 0 then skips every
                    // entry, so the centre comes out at the origin.
                    if (first >= 0)
                    {
                        maxs = new Vector3(m_TrackedObjects[first].transform.position.x, m_TrackedObjects[first].transform.position.y, m_TrackedObjects[first].transform.position.z);
                        mins = new Vector3(m_TrackedObjects[first].transform.position.x, m_TrackedObjects[first].transform.position.y, m_TrackedObjects[first].transform.position.z);
                    }

                    for (int i = first + 1; i < m_TrackedObjects.Count; ++i)
                    {
                        if (m_TrackedObjects[i] == null)
                        {
                            continue;
                        }

                        if (m_TrackedObjects[i].transform.position.x > maxs.x)
                        {
                            maxs.x = m_TrackedObjects[i].transform.position.x;
                        }
                        if (m_TrackedObjects[i].transform.position.y > maxs.y)
                        {
                            maxs.y = m_TrackedObjects[i].transform.position.y;
                        }
                        if (m_TrackedObjects[i].transform.position.z > maxs.z)
                        {
                            maxs.z = m_TrackedObjects[i].transform.position.z;
                        }

                        if (m_TrackedObjects[i].transform.position.x < mins.x)
                        {
                            mins.x = m_TrackedObjects[i].transform.position.x;
                        }
                        if (m_TrackedObjects[i].transform.position.y < mins.y)
                        {
                            mins.y = m_TrackedObjects[i].transform.position.y;
                        }
                        if (m_TrackedObjects[i].transform.position.z < mins.z)
                        {
                            mins.z = m_TrackedObjects[i].transform.position.z;
                        }
                    }

                    // Example: objects at (0,0,0), (2,0,0) and (10,4,0) give a box midpoint of
                    // (5,2,0), where their mean would be about (4,1.33,0).
                    m_TrackedObjectsAvgWorldPos = new Vector3(maxs.x + mins.x, maxs.y + mins.y, maxs.z + mins.z) / 2f;
                }
                else
                {
                    int validCount = 0;
                    for (int i = 0; i < m_TrackedObjects.Count; ++i)
                    {
                        if (m_TrackedObjects[i] == null)
                        {
                            continue;
                        }

                        m_TrackedObjectsAvgWorldPos += m_TrackedObjects[i].transform.position;
                        ++validCount;
                    }

                    // Divides by the count of non-null entries, so a destroyed object still in
                    // the list does not affect the average. Example: objects at (4,0,0), (6,0,0)
                    // and one null give (5,0,0).
                    if (validCount > 0)
                    {
                        m_TrackedObjectsAvgWorldPos /= validCount;
                    }
                }

                // Direction from the camera to the offset centre. It becomes the rotation target
                // and, in curve mode, the input to the speed curve.
                m_TrackedObjectsAvgRelDir = (m_TrackedObjectsAvgWorldPos + m_LookAtOffset) - transform.position;

                RaycastHit hit;
                // The look position is the first hit along forward within 100 units, or the point
                // 100 units ahead.
                if (Physics.Raycast(transform.position, transform.forward, out hit, 100f))
                {
                    m_LookAtPos = hit.point;
                }
                else
                {
                    m_LookAtPos = transform.position + transform.forward * 100f;
                }

                // Both searches compare squared lengths, which keeps the same ordering without a
                // square root per object; only the winning length is rooted afterwards.
                float furthestDistFromAvgPos = 0f;
                Vector3 furthestDisplacementFromAvgPos = Vector3.zero;

                float furthestDistFromLookPos = 0f;
                Vector3 furthestDisplacementFromLookPos = Vector3.zero;

                for (int i = 0; i < m_TrackedObjects.Count; ++i)
                {
                    if (m_TrackedObjects[i] == null)
                    {
                        continue;
                    }

                    Vector3 diff = m_TrackedObjectsAvgWorldPos - m_TrackedObjects[i].transform.position;
                    float d = diff.sqrMagnitude;

                    if (d > furthestDistFromAvgPos)
                    {
                        furthestDistFromAvgPos = d;
                        furthestDisplacementFromAvgPos = diff;
                    }


                    // The vector points from the object to the look point; zoom uses only the
                    // absolute size of its projection, so the sign has no effect.
                    Vector3 lookDiff = m_LookAtPos - m_TrackedObjects[i].transform.position;
                    float lookD = lookDiff.sqrMagnitude;

                    if (lookD > furthestDistFromLookPos)
                    {
                        furthestDisplacementFromLookPos = lookDiff;
                        furthestDistFromLookPos = lookD;
                    }
                }
                m_FurthestDistanceFromAvgPos = Mathf.Sqrt(furthestDistFromAvgPos);
                m_FurthestRelativePosFromLookAt = furthestDisplacementFromLookPos;
            }
        }

        /// <summary>
        /// In the non-stun path the old offset is removed before the new one is added, so the
        /// camera is displaced by only the current offset. In stun mode the position is rebuilt
        /// from the stored start each frame.
        /// </summary>
        private void UpdateCameraShake()
        {
            m_CameraShakeTimer += global::Frantics.Core.TimeManager.Instance.PlatypusDeltaTime;

            if (!b_ShakeStunsCamera)
            {
                //If shakes don't stun the camera, remove the previous offset so the position doesn't continually drift away.
                transform.localPosition -= m_AdditiveCameraShakePosition;
            }

            //Set the new position offset.
            m_AdditiveCameraShakePosition = Vector3.one * m_CameraShakeIntensity * (UnityEngine.Random.value * 2f - 1f) * m_DampingCurve.Evaluate(m_CameraShakeTimer / m_CameraShakeDuration);

            // The offset computed above moves all three axes by the same random amount within plus
            // or minus the intensity, scaled by the damping curve. With intensity 0.05 halfway
            // through a shake and the default curve, the factor is 0.5, so each axis shifts by up
            // to 0.025.
            if (m_CameraShakeTimer >= m_CameraShakeDuration)
            {
                // On the last frame the non-stun path has already removed the old offset and does
                // not add the new one, leaving the camera without shake.
                b_CameraShaking = false;

                if (b_ShakeStunsCamera)
                {
                    //We were stunning the camera, make sure we are back where we started.
                    transform.localPosition = m_CameraShakeStartPosition;
                }
            }
            else if (b_ShakeStunsCamera)
            {
                //While camera shaking, put the offset from the proper location, so that translation won't apply it to the stored "real location".
                transform.localPosition = m_CameraShakeStartPosition + m_AdditiveCameraShakePosition;

            }
            else
            {
                transform.localPosition += m_AdditiveCameraShakePosition;
            }
        }

        /// <summary>
        /// Turns the spread of tracked objects into a target field of view. Update then eases the
        /// camera toward it.
        /// </summary>
        private void UpdateZoomValues()
        {
            float dist = 0f;

            if (!b_UseZoomDistanceAlongCameraLocalRight)
            {
                dist = m_FurthestDistanceFromAvgPos;
            }
            else
            {
                // Projecting onto the camera's right axis counts only sideways spread relative to
                // the camera; the absolute value ignores which side.
                dist = Mathf.Abs(Vector3.Dot(m_FurthestRelativePosFromLookAt, transform.right));
            }

            // Example: with distance 5.5, DistanceAtMinFOV 1 and DistanceAtMaxFOV 10, the fraction
            // is 4.5 / 9 = 0.5, and the linear curve gives 27 + 73 × 0.5 = 63.5 degrees. Distances
            // outside the range clamp to MinFOV or MaxFOV.
            float zoomInterp = Mathf.Clamp01((dist - m_DistanceAtMinFOV) / (m_DistanceAtMaxFOV - m_DistanceAtMinFOV));
            switch (m_ZoomMode)
            {
                case ZoomMode.FOV:
                    m_TargetFOV = m_MinFOV + ((m_MaxFOV - m_MinFOV) * m_FOVInterpolationCurve.Evaluate(zoomInterp));
                    break;
                case ZoomMode.TRANSLATION:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the target rotation from the direction to the tracked centre and picks the rate
        /// at which Update turns toward it.
        /// </summary>
        private void UpdateRotationValues()
        {
            Vector3 lookDir = m_TrackedObjectsAvgRelDir;

            if (b_NoLocalYRotation)
            {
                lookDir = GetLookDirNoLocalYRotation(lookDir);
            }

            // A zero direction keeps the previous target rotation. This happens when the camera
            // sits on the centre, or when a purely sideways direction is flattened with local Y
            // rotation off.
            if (lookDir != Vector3.zero)
            {
                m_TargetRot = Quaternion.LookRotation(lookDir);
            }

            //Set lerp time to updated rotation speed, or val from curve based on looking direction
            float newRotationSpeed = 1f;
            switch (m_RotLerpMode)
            {
                case LerpMode.CONSTANT:
                    newRotationSpeed = m_RotationSpeed;
                    break;
                case LerpMode.CURVE:

                    Vector3 dir = m_TrackedObjectsAvgRelDir.normalized;
                    float d = Vector3.Dot(transform.forward, dir);
                    //If a --> b are opposite directions (aka the tracked object is right behind us), we want to be ready to snap around. Make time return curve at 1.
                    d = 1f - (d + 1f) / 2f;

                    // Example: a target 90 degrees to the side gives a dot of 0 and a curve input
                    // of 0.5. With the default linear curve, a minimum of 1 and a maximum of 5,
                    // the rate is 3.
                    float newRotRateFactor = m_RotCurve.Evaluate(d);
                    newRotationSpeed = m_RotCurveMin + ((m_RotCurveMax - m_RotCurveMin) * newRotRateFactor);
                    break;
            }

            m_RotLerp = newRotationSpeed;
        }

        /// <summary>
        /// Sets the position target for the current mode. A null follow transform or a zero offset
        /// direction leaves the previous target in place.
        /// </summary>
        private void UpdateTranslationValues()
        {
            switch (m_TranslationMode)
            {
                case TranslationMode.FOLLOW_TRANSFORM:
                    if (m_FollowTransform != null)
                    {
                        m_TargetPos = m_FollowTransform.position + m_TargetPosOffset;
                    }
                    break;
                case TranslationMode.TRACKED_RELATIVE:
                    if (m_OffsetDirWorld != Vector3.zero)
                    {
                        // Example: with the centre at (0,0,0), the default left direction and
                        // distance 3, the target is (-3,0,0) plus the target offset.
                        m_TargetPos = m_TrackedObjectsAvgWorldPos + m_OffsetDirWorld.normalized * m_OffsetDistance + m_TargetPosOffset;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Duplicates are refused, so each object counts once in the average, the bounds and the
        /// spread search.
        /// </summary>
        private void AddToTrackedObjects(GameObject obj)
        {
            if (m_TrackedObjects.Contains(obj))
            {
                D.CoreWarning(gameObject.name + " already tracking " + obj.name);
            }
            else
            {
                m_TrackedObjects.Add(obj);
                D.CoreLog(gameObject.name + " Tracking: " + obj.name, obj);
            }
        }

        /// <summary>
        /// List.Remove drops the first match; because duplicates are refused on add, there is at
        /// most one match.
        /// </summary>
        private void RemoveFromTrackedObjects(GameObject obj)
        {
            if (m_TrackedObjects.Contains(obj))
            {
                m_TrackedObjects.Remove(obj);
                D.CoreLog(gameObject.name + " Stopped tracking: " + obj.name, obj);
            }
            else
            {
                D.CoreWarning(gameObject.name + " not tracking " + obj.name);
            }
        }

        /// <summary>
        /// For debugging purposes, shakes at 0.05 intensity for 0.3 seconds
        /// </summary>
        [ContextMenu("DebugCameraShake")]
        private void DebugStartShake()
        {
            StartShake(0.05f, 0.3f);
        }

        /// <summary>
        /// Gets the direction in world space the camera will look along given a certain lookDir (also in world space), with 
        /// no local rotation about the Y axis. Local rotation is calculated first - so result will not point directly at the
        /// target.
        /// </summary>
        private Vector3 GetLookDirNoLocalYRotation(Vector3 lookDir)
        {
            Vector3 ret = lookDir;
            // The Vector3 converts to a Vector4 with w of 0, so the matrices rotate and scale the
            // direction without applying translation.
            ret = transform.worldToLocalMatrix * ret;
            // Dropping local x removes the sideways part and keeps forward and up, so the
            // resulting rotation only pitches. A purely sideways input becomes zero, and Normalize
            // leaves it zero.
            ret.x = 0;
            ret = transform.localToWorldMatrix * ret;
            ret.Normalize();
            return ret;
        }

        /// <summary>
        /// Records the current pose as the return pose. An event during a running sequence restarts
        /// it and takes the present pose, not the earlier start, as the new return point.
        /// </summary>
        private void OnPointOfInterest(CameraEvents.PointOfInterestEvent e)
        {
            b_POIActive = true;
            b_POIReturning = false;
            m_POIRotationRate = e.poiVars.rotationRate;
            m_POITranslationRate = e.poiVars.translationRate;
            m_POITargetPosition = e.poiVars.interestMoveTo;
            m_POITimer = e.poiVars.interestDuration;
            m_CurrentPOIVars = e.poiVars;
            m_POIStartRotation = transform.rotation;
            m_POIStartPosition = transform.position;
        }
        #endregion

        public enum ZoomMode
        {
            FOV, TRANSLATION
        }

        public enum TranslationMode
        {
            FOLLOW_TRANSFORM, TRACKED_RELATIVE
        }

        /// <summary>
        /// Selects how UpdateRotationValues picks the turn rate: a fixed RotationSpeed, or a value
        /// from RotCurve based on how far the target is from forward.
        /// </summary>
        public enum LerpMode
        {
            CONSTANT, CURVE
        }
        #endregion
    }
}
