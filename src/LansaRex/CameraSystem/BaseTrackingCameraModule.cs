/*
 * Moves, turns and zooms a camera toward a set of tracked GameObjects each time UpdateModule runs.
 * Each object has a weight in 0..1. UpdateTrackTarget folds the positions into a weighted average
 * or a bounding-box centre, and also finds the furthest weighted offsets. The rotation,
 * translation and zoom steps then read those values, pick a target and ease toward it by a
 * deltaTime-scaled fraction. Subclasses implement UpdateTranslationValues, which runs right before
 * m_TargetPos is read for movement. Smoothly removed objects are swapped for proxy GameObjects
 * whose weight fades to zero before they are destroyed, and settings can be copied in and out as a
 * BaseTrackingCameraModuleSettings object.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace LansaRex.CameraSystem
{
    public abstract class BaseTrackingCameraModule : BaseCameraModule
    {
        /// <summary>
        /// Chooses how UpdateRotationValues derives the slerp rate: CONSTANT uses m_RotationSpeed,
        /// while CURVE scales between m_RotCurveMin and m_RotCurveMax by how far the camera faces
        /// away from the target.
        /// </summary>
        public enum LerpMode { CONSTANT, CURVE }

        /// <summary>
        /// Serialized so objects assigned in the Inspector are tracked from Awake; every non-null
        /// entry needs a matching m_TrackingWeights key because the update loops index the
        /// dictionary directly.
        /// </summary>
        [SerializeField] protected List<GameObject> m_TrackedObjects;
        /// <summary>
        /// Weight per tracked object, kept in 0..1 by the add and update methods; it scales both
        /// the object's share of the average and its offset in the furthest-distance search.
        /// </summary>
        protected Dictionary<GameObject, float> m_TrackingWeights;

        /// <summary>
        /// Weighted average position, or bounding-box centre when m_FollowCenter is set, rebuilt by
        /// UpdateTrackTarget.
        /// </summary>
        protected Vector3 m_TrackedObjectsAvgWorldPos;
        /// <summary>
        /// Vector from the camera to the average position plus m_LookAtOffset; it is not
        /// normalized.
        /// </summary>
        protected Vector3 m_TrackedObjectsAvgRelDir;

        /// <summary>
        /// Returns the live list, not a copy; adding to it directly skips the weight entry that
        /// UpdateTrackTarget and GetTrackingString look up.
        /// </summary>
        public List<GameObject> TrackedObjects
        {
            get => m_TrackedObjects;
        }

        public int TrackedObjectCount
        {
            get => m_TrackedObjects.Count;
        }

        /// <summary>
        /// Pairs an object being smoothly removed with the empty proxy that stands in for it in the
        /// tracked list while its weight fades.
        /// </summary>
        public struct UntrackObject
        {
            public GameObject originalObject;
            public GameObject tempTrackedObject;
        }

        /// <summary>
        /// Proxies still fading; each is destroyed once its weight reaches zero, or in
        /// RemoveAllTrackedObjects.
        /// </summary>
        protected List<UntrackObject> m_UntrackObjects;

        /// <summary>
        /// Weight units taken from a fading proxy per second, so a proxy starting at weight 1 with
        /// a rate of 0.5 is gone after about two seconds.
        /// </summary>
        [Header("Untracking")]
        [Tooltip("When smoothly removing a tracked object, this is how fast the untracking will happen.")]
        [SerializeField] private float m_SmoothUntrackingLerpRate;

        [Header("Rotation")]
        [SerializeField][Tooltip("Enable/Disable Rotation")] bool b_EnableRotation;
        /// <summary>
        /// When set, the look direction loses its component along the camera's local X axis, so the
        /// camera only pitches.
        /// </summary>
        [Tooltip("No rotation on the camera's local Y-axis")]
        [SerializeField] private bool b_NoLocalYRotation;
        /// <summary>
        /// Only takes effect together with b_NoLocalYRotation, and then limits the target to
        /// m_PitchMaxDeg from the forward direction captured in Start.
        /// </summary>
        [SerializeField] private bool b_ClampPitch;
        [SerializeField] private float m_PitchMaxDeg;
        [SerializeField] [Tooltip("Set the rotation interpolation mode.")] LerpMode m_RotLerpMode;
        [SerializeField] [Tooltip("The speed at which the camera will rotate towards the target rotation.")] private float m_RotationSpeed;
        [SerializeField]
        [Tooltip("The value of RotationSpeed when the curve is evaluated at 0.")]
        private float m_RotCurveMin;
        [Tooltip("The value of RotationSpeed when the curve is evaluated at 1.")]
        [SerializeField] private float m_RotCurveMax;

        [Tooltip("For finer control over the rotation speed. The curve is evaluated at 0 if looking directly in the target direction, 1 if looking directly away.")]
        [SerializeField] private AnimationCurve m_RotCurve;

        [Tooltip("World space offset of the look target.")]
        [SerializeField] private Vector3 m_LookAtOffset;

        [Tooltip("Check if you want to follow center position of tracked objects or uncheck if you want to follow avg position")]
        [SerializeField] private bool m_FollowCenter;
        
        /// <summary>
        /// Slerp rate per second, recomputed by UpdateRotationValues on each update.
        /// </summary>
        private float m_RotLerp;
        /// <summary>
        /// Kept from the previous update whenever the new direction is zero or falls outside the
        /// pitch limit.
        /// </summary>
        private Quaternion m_TargetRot;
        /// <summary>
        /// Point on the camera's forward ray, with its z replaced by the average position's z.
        /// </summary>
        private Vector3 m_LookAtPos;
        /// <summary>
        /// Weighted offset of the object furthest from m_LookAtPos; the local-axis zoom distances
        /// project it.
        /// </summary>
        private Vector3 m_FurthestRelativePosFromLookAt;
        /// <summary>
        /// Reference direction for the pitch clamp, fixed when Start runs.
        /// </summary>
        private Vector3 m_StartForward;

        [SerializeField][Tooltip("Enable/Disable Translation")][Header("Translation")]
        private bool b_EnableTranslation;

        [SerializeField]
        [Tooltip("World space offset of the target position.")]
        protected Vector3 m_TargetPosOffset;

        [SerializeField]
        [Tooltip("The speed at which the camera moves towards the target position.")]
        private float m_TranslationSpeed;

        [Tooltip("Prevent translating camera in X axis")]
        [SerializeField] private bool m_LockXAxis;
        [SerializeField] private bool b_ClampXMinMax;
        [SerializeField] private bool b_ClampZMinMax;
        /// <summary>
        /// Each range stores its minimum in x and its maximum in y.
        /// </summary>
        [SerializeField] private Vector2 m_ClampXMinMax, m_ClampZMinMax;
        [Tooltip("Prevent translating camera in Y axis")]
        [SerializeField] private bool m_LockYAxis;
        [Tooltip("Prevent translating camera in Z axis")]
        [SerializeField] private bool m_LockZAxis;
        /// <summary>
        /// Read for movement after UpdateTranslationValues runs, and by SetPosAndRotToTarget.
        /// </summary>
        protected Vector3 m_TargetPos;
        
        [Header("Zoom")]
        [Tooltip("Enable/Disable Zoom")][SerializeField] bool b_EnableZoom;
        [Tooltip("Keep all tracked objects within the camera's viewport, by automatically adjusting FOV value.")]
        [SerializeField] private bool b_KeepObjectsInView;
        [SerializeField]
        [Tooltip("How much buffer should we allow for around objects in the viewport. Higher numbers mean more space between tracked objects and the edge of the camera frame")]
        private float m_BufferSize;
        [Tooltip("Use the projected distance along the camera's X axis instead of absolute distance from the average tracked position.")]
        [SerializeField] private bool b_UseZoomDistanceAlongCameraLocalRight;
        [Tooltip("Use the projected distance along the camera's Y axis instead of absolute distance from the average tracked position.")]
        [SerializeField] private bool b_UseZoomDistanceAlongCameraLocalUp;

        [Tooltip("The speed at which the FOV tends toward the target FOV.")]
        [SerializeField] private float m_FOVLerpRate;
        /// <summary>
        /// m_DistanceAtMinFOV and m_DistanceAtMaxFOV must differ, since UpdateZoomValues divides by
        /// their difference.
        /// </summary>
        [Tooltip("The distance of a tracked object from the average tracked position at which FOV is MinFOV.")]
        [SerializeField] private float m_DistanceAtMinFOV;
        [Tooltip("The distance of a tracked object from the average tracked position at which FOV is MaxFOV.")]
        [SerializeField] private float m_DistanceAtMaxFOV;
        [Tooltip("The minimum FOV when the furthest tracked object is DistanceAtMinFOV units away from the average tracked position.")]
        [SerializeField] private float m_MinFOV;
        [Tooltip("The maximum FOV when the furthest tracked object is DistanceAtMaxFOV units away from the average tracked position.")]
        [SerializeField] private float m_MaxFOV;
        [Tooltip("The curve used to interpolate the FOV between MinFOV and MaxFOV by distance.")]
        [SerializeField] private AnimationCurve m_FOVInterpolationCurve;
        /// <summary>
        /// Largest weighted distance of any tracked object from the average position, used when
        /// neither local-axis zoom option is set.
        /// </summary>
        private float m_FurthestDistanceFromAvgPos;
        private float m_TargetFOV;

        /// <summary>
        /// Field defaults; for fields Unity serializes, deserialized values replace these. Several
        /// differ from what LoadDefaultSettings applies, such as an untracking rate of 1 here
        /// against 0.5 there.
        /// </summary>
        protected BaseTrackingCameraModule()
        {
            m_TrackedObjects = new List<GameObject>();
            m_TrackingWeights = new Dictionary<GameObject, float>();
            m_TrackedObjectsAvgWorldPos = Vector3.zero;
            m_TrackedObjectsAvgRelDir = Vector3.zero;

            m_UntrackObjects = new List<UntrackObject>();

            m_SmoothUntrackingLerpRate = 1f;
            
            b_EnableRotation = true;
            m_PitchMaxDeg = 30f;
            m_RotationSpeed = 1f;
            m_RotCurveMin = 1f;
            m_RotCurveMax = 1f;
            m_RotCurve = AnimationCurve.Linear(0, 0, 1, 1);

            m_LookAtOffset = Vector3.zero;

            m_TargetRot = Quaternion.identity;
            m_LookAtPos = Vector3.zero;
            m_FurthestRelativePosFromLookAt = Vector3.zero;
            m_StartForward = Vector3.forward;

            b_EnableTranslation = true;
            m_TargetPosOffset = Vector3.zero;
            m_TranslationSpeed = 1f;
            m_ClampXMinMax = Vector2.zero;
            m_ClampZMinMax = Vector2.zero;

            m_TargetPos = Vector3.zero;

            b_UseZoomDistanceAlongCameraLocalRight = true;
            m_FOVLerpRate = 10f;
            m_DistanceAtMinFOV = 1f;
            m_DistanceAtMaxFOV = 10f;
            m_MinFOV = 27f;
            m_MaxFOV = 100f;
            m_FOVInterpolationCurve = AnimationCurve.Linear(0, 0, 1, 1);
        }

        /// <summary>
        /// The weight dictionary is not serialized, so it is rebuilt here from the Inspector list
        /// with weight 1 for each non-null entry. A duplicate entry in the list makes Add throw,
        /// and b_Initialised is set only when the list has entries.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (m_TrackedObjects.Count > 0)
            {
                b_Initialised = true;
                foreach (var obj in m_TrackedObjects)
                {
                    if (obj != null)
                    {
                        m_TrackingWeights.Add(obj, 1);
                    }
                }
            }
        }

        protected override void Start()
        {
            base.Start();
            m_StartForward = transform.forward;
        }

        /// <summary>
        /// Adopts the caller's list itself, so later add and remove calls change that list too.
        /// Objects that already have a weight keep it, and new ones get 1.
        /// </summary>
        public void Initialise(Vector3 pos, Quaternion rot, List<GameObject> objectsToTrack)
        {
            SetPosAndRot(pos, rot);

            m_TrackedObjects = objectsToTrack;
            foreach (var obj in m_TrackedObjects)
            {
                if (!m_TrackingWeights.ContainsKey(obj))
                {
                    m_TrackingWeights.Add(obj, 1);
                }
            }

            b_Initialised = true;
        }

        /// <summary>
        /// Same as the other overload but leaves the camera's position and rotation alone.
        /// </summary>
        public void Initialise(List<GameObject> objectsToTrack)
        {
            m_TrackedObjects = objectsToTrack;

            foreach (var obj in m_TrackedObjects)
            {
                if (!m_TrackingWeights.ContainsKey(obj))
                {
                    m_TrackingWeights.Add(obj, 1);
                }
            }
            
            b_Initialised = true;
        }

        #region TrackingFunctions

        /// <summary>
        /// Ignores an object that is already tracked and leaves its weight unchanged; the weight is
        /// clamped, so 1.5 becomes 1 and -0.2 becomes 0.
        /// </summary>
        public virtual void AddTrackedObject(GameObject gameObject, float weight = 1f)
        {
            if (!m_TrackedObjects.Contains(gameObject))
            {
                m_TrackedObjects.Add(gameObject);
                m_TrackingWeights[gameObject] = Mathf.Clamp01(weight);
            }
        }

        /// <summary>
        /// Does nothing for untracked objects; the weight is clamped like in AddTrackedObject.
        /// </summary>
        public virtual void UpdateTrackedObjectWeight(GameObject gameObject, float newWeight)
        {
            if (m_TrackedObjects.Contains(gameObject))
            {
                m_TrackingWeights[gameObject] = Mathf.Clamp01(newWeight);
            }
        }

        public virtual void RemoveTrackedObject(GameObject gameObject)
        {
            if (m_TrackedObjects.Contains(gameObject))
            {
                m_TrackedObjects.Remove(gameObject);
                m_TrackingWeights.Remove(gameObject);
            }
        }


        /// <summary>
        /// The original leaves the list at once, so IsTrackingObject reports false immediately. An
        /// empty proxy with the same weight takes its place and fades out in UpdateModule.
        /// </summary>
        public virtual void SmoothRemoveTrackedObject(GameObject gameObject)
        {
            if (m_TrackedObjects.Contains(gameObject))
            {
                UntrackObject untrackObject = new UntrackObject();
                untrackObject.originalObject = gameObject;
                // The new GameObject starts at the world origin; UpdateModule copies the
                // original's pose onto it before the next average is taken.
                untrackObject.tempTrackedObject = new GameObject();

                m_TrackedObjects.Add(untrackObject.tempTrackedObject);
                // The weight must be read here, before RemoveTrackedObject deletes the original's
                // entry.
                m_TrackingWeights[untrackObject.tempTrackedObject] = m_TrackingWeights[untrackObject.originalObject];

                m_UntrackObjects.Add(untrackObject);
                RemoveTrackedObject(untrackObject.originalObject);
            }
        }

        /// <summary>
        /// Also destroys pending proxies so none are left behind in the scene.
        /// </summary>
        public void RemoveAllTrackedObjects()
        {
            m_TrackedObjects.Clear();
            m_TrackingWeights.Clear();
            foreach (var untrackObject in m_UntrackObjects)
            {
                Destroy(untrackObject.tempTrackedObject);
            }
            m_UntrackObjects.Clear();
        }

        #endregion

        #region UpdateFunctions

        /// <summary>
        /// Order matters: proxies are faded first, then UpdateTrackTarget refreshes the averages
        /// that the rotation, translation and zoom steps each read.
        /// </summary>
        public override void UpdateModule()
        {
            // Proxies count as tracked objects, so this only returns once they are gone too; while
            // it returns, the camera does not move and nothing fades.
            if (m_TrackedObjects.Count == 0)
            {
                return;
            }

            // Walks backwards so that RemoveAt does not skip the next proxy.
            for (int i = (m_UntrackObjects.Count - 1); i >= 0; i--)
            {
                // If the original has been destroyed, the proxy stays at its last copied pose
                // while it fades.
                if (m_UntrackObjects[i].originalObject != null)
                {
                    m_UntrackObjects[i].tempTrackedObject.transform.position = m_UntrackObjects[i].originalObject.transform.position;
                    m_UntrackObjects[i].tempTrackedObject.transform.rotation = m_UntrackObjects[i].originalObject.transform.rotation;
                }

                // Example: weight 1, rate 0.5 and deltaTime 0.02 lower the weight by 0.01 per
                // frame, so it reaches 0 after 100 frames.
                m_TrackingWeights[m_UntrackObjects[i].tempTrackedObject] = Mathf.MoveTowards(m_TrackingWeights[m_UntrackObjects[i].tempTrackedObject], 0, m_SmoothUntrackingLerpRate * Time.deltaTime);

                // MoveTowards lands exactly on 0, so this fires on the frame the fade completes.
                if (m_TrackingWeights[m_UntrackObjects[i].tempTrackedObject] < Mathf.Epsilon)
                {
                    RemoveTrackedObject(m_UntrackObjects[i].tempTrackedObject);

                    Destroy(m_UntrackObjects[i].tempTrackedObject);
                    m_UntrackObjects.RemoveAt(i);
                }
            }

            UpdateTrackTarget();

            if (b_EnableRotation)
            {
                UpdateRotationValues();
                // Slerp clamps its factor to 1, so a rate of 12 at a deltaTime of 0.0167 turns
                // about 20% of the remaining angle this frame.
                transform.rotation = Quaternion.Slerp(transform.rotation, m_TargetRot, m_RotLerp * Time.deltaTime);
            }

            if (b_EnableTranslation)
            {
                UpdateTranslationValues();
                // Moves a fraction of the remaining gap: speed 1 at deltaTime 0.02 covers 2% of
                // it, and the fraction caps at 1 so a long frame cannot overshoot.
                var newPos = transform.position + (m_TargetPos - transform.position) * Mathf.Clamp01(m_TranslationSpeed * Time.deltaTime);
                // Each lock restores the current component, cancelling the move on that axis.
                if (m_LockXAxis)
                {
                    newPos.x = transform.position.x;
                }
                if (m_LockYAxis)
                {
                    newPos.y = transform.position.y;
                }
                if (m_LockZAxis)
                {
                    newPos.z = transform.position.z;
                }
                // Clamps run after the locks, so they can still pull a locked axis into range.
                if (b_ClampXMinMax)
                {
                    newPos.x = Mathf.Clamp(newPos.x, m_ClampXMinMax.x, m_ClampXMinMax.y) ;
                }
                if (b_ClampZMinMax)
                {
                    newPos.z = Mathf.Clamp(newPos.z, m_ClampZMinMax.x, m_ClampZMinMax.y) ;
                }
                transform.position = newPos;
            }

            if (b_EnableZoom)
            {
                UpdateZoomValues();
                // Eases the FOV the same way as the position, by a capped fraction of the
                // remaining difference.
                PreviewCamera.fieldOfView += (m_TargetFOV - PreviewCamera.fieldOfView) * Mathf.Clamp01(m_FOVLerpRate * Time.deltaTime);
            }
        }

        private void UpdateRotationValues()
        {
            Vector3 rotTargetDir = m_TrackedObjectsAvgRelDir;
            if (b_NoLocalYRotation)
            {
                rotTargetDir = GetLookDirNoLocalYRotation(rotTargetDir);
            }

            // A zero direction keeps the previous target and avoids LookRotation on a zero vector.
            // This happens when the target sits at the camera, or lies wholly along local X while
            // local Y rotation is off.
            if (rotTargetDir != Vector3.zero)
            {
                // Both vectors are unit length here, so the dot is the cosine of the angle between
                // them. With a 30 degree limit the threshold is about 0.866, so a direction 40
                // degrees off (about 0.766) leaves the target where it was.
                if (b_ClampPitch && b_NoLocalYRotation)
                {
                    var cosMaxAngle = Mathf.Cos(m_PitchMaxDeg * Mathf.Deg2Rad);
                    var cosAngle = Vector3.Dot(rotTargetDir, m_StartForward);
                    if (cosAngle >= cosMaxAngle)
                    {
                        m_TargetRot = Quaternion.LookRotation(rotTargetDir);
                    }
                }
                else
                {
                    m_TargetRot = Quaternion.LookRotation(rotTargetDir);
                }
            }

            float rotLerp = 1;

            switch (m_RotLerpMode)
            {
                case LerpMode.CONSTANT:
                    rotLerp = m_RotationSpeed;
                    break;

                case LerpMode.CURVE:
                    // Uses the unprojected direction even when local Y rotation is off.
                    Vector3 forwardDir = m_TrackedObjectsAvgRelDir.normalized;
                    float angle = Vector3.Dot(transform.forward, forwardDir);

                    // Maps the cosine from 1..-1 onto 0..1: facing the target gives 0, side-on
                    // gives 0.5 and facing away gives 1. With min 4, max 20 and a linear curve,
                    // side-on yields a rate of 12.
                    var curveX = ((1 - (angle + 1f) / 2f));
                    var curveEvalRes = m_RotCurve.Evaluate(curveX);

                    rotLerp = m_RotCurveMin + (m_RotCurveMax - m_RotCurveMin) * curveEvalRes;
                    break;
            }

            m_RotLerp = rotLerp;
        }

        /// <summary>
        /// Sets m_TargetFOV, either from the widest angle any tracked object makes with the
        /// camera's forward axis or from a distance-to-FOV curve.
        /// </summary>
        private void UpdateZoomValues()
        {
            if (b_KeepObjectsInView)
            {
                float smallestAngleInCameraFOV = 0.0f;

                // find smallest width fov to keep all objects in viewport
                for (int i = 0; i < TrackedObjectCount; i++)
                {
                    // get perceived position of object based on our plane
                    Vector3 vec = PreviewCamera.WorldToViewportPoint(m_TrackedObjects[i].transform.position);
                    // x is moved to a -1..1 range and divided by the aspect ratio. The buffer is
                    // then added along the vector's own direction, which includes the z depth that
                    // WorldToViewportPoint returns, and x is mapped back with /2 + 0.5.
                    vec.x = (vec.x - 0.5f) * 2.0f;
                    vec.x *= 1 / PreviewCamera.aspect;
                    vec += vec.normalized * m_BufferSize * 2;
                    vec.x = (vec.x / 2.0f) + 0.5f;

                    // convert percieved position of our object on our camera in screen space back into world space
                    Vector3 projectedObject = PreviewCamera.ViewportToWorldPoint(vec);

                    // get angle between our new projected object and our camera forward vector
                    Vector3 toVec = (projectedObject - cachedTransform.position).normalized;
                    // This is the angle off the forward axis, which is half of a full field of
                    // view.
                    float angle = Mathf.Abs(Vector3.Angle(cachedTransform.forward, toVec));

                    // if angle is larger than our smallest angle then make that our new smallest angle.
                    if (angle > smallestAngleInCameraFOV)
                    {
                        smallestAngleInCameraFOV = angle;
                    }
                }

                // Doubling turns the half-angle into a full FOV: a widest angle of 20 degrees
                // gives 40, while 10 gives 20, which clamps up to the default minimum of 27. If no
                // angle is positive, the previous target stays.
                if (smallestAngleInCameraFOV > 0)
                {
                    m_TargetFOV = Mathf.Clamp(smallestAngleInCameraFOV * 2, m_MinFOV, m_MaxFOV);
                }
            }
            else
            {
                float distanceToUse = 0;
                // With neither local-axis option set, the plain furthest distance from the average
                // is used; otherwise the larger of the enabled projections of the furthest offset
                // from the look-at point.
                if (!b_UseZoomDistanceAlongCameraLocalRight && !b_UseZoomDistanceAlongCameraLocalUp)
                {
                    distanceToUse = m_FurthestDistanceFromAvgPos;
                }
                else
                {
                    if (b_UseZoomDistanceAlongCameraLocalRight)
                    {
                        var evalX = Mathf.Abs(Vector3.Dot(m_FurthestRelativePosFromLookAt, transform.right));
                        distanceToUse = Mathf.Max(evalX, distanceToUse);
                    }

                    if (b_UseZoomDistanceAlongCameraLocalUp)
                    {
                        var evalY = Mathf.Abs(Vector3.Dot(m_FurthestRelativePosFromLookAt, transform.up)) * 1.77f; // 1.77 because otherwise calculation below gives too similar fov compared to when using zoomdistancealongside
                        distanceToUse = Mathf.Max(evalY, distanceToUse);
                    }
                }

                // Example with distances 1 and 7.9, FOV 27 to 100 and a linear curve: a distance
                // of 4.45 gives (4.45 - 1) / 6.9 = 0.5 and a target of 63.5. Distances outside the
                // range clamp to the end FOVs.
                float distanceLerp = Mathf.Clamp01((distanceToUse - m_DistanceAtMinFOV) / (m_DistanceAtMaxFOV - m_DistanceAtMinFOV));

                m_TargetFOV = m_MinFOV + (m_MaxFOV - m_MinFOV) * m_FOVInterpolationCurve.Evaluate(distanceLerp);
            }
        }

        /// <summary>
        /// Drops the component along the camera's local X axis, leaving a direction in the local
        /// Y-Z plane that pitching alone can reach. A Vector3 times a Matrix4x4 becomes a Vector4
        /// with w = 0, so translation is ignored. The result is zero if the input lay entirely
        /// along local X.
        /// </summary>
        private Vector3 GetLookDirNoLocalYRotation(Vector3 lookDir)
        {
            Vector3 rotTargetDir = lookDir;
            rotTargetDir = transform.worldToLocalMatrix * rotTargetDir;
            rotTargetDir.x = 0;
            rotTargetDir = transform.localToWorldMatrix * rotTargetDir;

            rotTargetDir.Normalize();

            return rotTargetDir;
        }

        /// <summary>
        /// Snaps the camera onto its targets. Only the averages are refreshed here, so m_TargetPos
        /// and m_TargetRot are the values left by the last UpdateModule, or zero and identity
        /// before the first one.
        /// </summary>
        [ContextMenu("InstantTargetPosRot")]
        public void SetPosAndRotToTarget()
        {
            UpdateTrackTarget();

            SetPosAndRot(m_TargetPos, m_TargetRot);
        }

        /// <summary>
        /// UpdateModule calls this only when translation is enabled.
        /// </summary>
        protected abstract void UpdateTranslationValues();

        /// <summary>
        /// Refreshes the average position, the direction to it, the look-at point and the furthest
        /// weighted offsets; with an empty list it changes nothing, and the previous values stay.
        /// </summary>
        private void UpdateTrackTarget()
        {
            float totalWeight = 0;

            if (m_TrackedObjects.Count > 0)
            {
                m_TrackedObjectsAvgWorldPos = Vector3.zero;

                var maxPos = Vector3.zero;
                var minPos = Vector3.zero;

                if (m_FollowCenter)
                {
                    // Box mode starts at the first live entry, skips null entries and ignores
                    // weights.
                    int first = m_TrackedObjects.FindIndex(o => o != null);
                    // If every entry is null, first is -1, the loop below skips them all and the
                    // centre stays at the world origin.
                    if (first >= 0)
                    {
                        maxPos = new Vector3(m_TrackedObjects[first].transform.position.x, m_TrackedObjects[first].transform.position.y,
                            m_TrackedObjects[first].transform.position.z);
                        minPos = new Vector3(m_TrackedObjects[first].transform.position.x, m_TrackedObjects[first].transform.position.y,
                            m_TrackedObjects[first].transform.position.z);
                    }

                    // create box that encapsulate all tracked objects 
                    for (int i = first + 1; i < m_TrackedObjects.Count; i++)
                    {
                        if (m_TrackedObjects[i] == null)
                        {
                            continue;
                        }

                        // max
                        if (m_TrackedObjects[i].transform.position.x > maxPos.x)
                        {
                            maxPos.x = m_TrackedObjects[i].transform.position.x;
                        }
                        if (m_TrackedObjects[i].transform.position.y > maxPos.y)
                        {
                            maxPos.y = m_TrackedObjects[i].transform.position.y;
                        }
                        if (m_TrackedObjects[i].transform.position.z > maxPos.z)
                        {
                            maxPos.z = m_TrackedObjects[i].transform.position.z;
                        }

                        // min
                        if (m_TrackedObjects[i].transform.position.x < minPos.x)
                        {
                            minPos.x = m_TrackedObjects[i].transform.position.x;
                        }
                        if (m_TrackedObjects[i].transform.position.y < minPos.y)
                        {
                            minPos.y = m_TrackedObjects[i].transform.position.y;
                        }
                        if (m_TrackedObjects[i].transform.position.z < minPos.z)
                        {
                            minPos.z = m_TrackedObjects[i].transform.position.z;
                        }
                    }

                    // center of box
                    m_TrackedObjectsAvgWorldPos = new Vector3(maxPos.x + minPos.x, maxPos.y + minPos.y, maxPos.z + minPos.z) / 2;
                }
                else
                {
                    for (int i = 0; i < m_TrackedObjects.Count; i++)
                    {
                        if (m_TrackedObjects[i] != null)
                        {
                            m_TrackedObjectsAvgWorldPos += m_TrackedObjects[i].transform.position * m_TrackingWeights[m_TrackedObjects[i]];
                            totalWeight += m_TrackingWeights[m_TrackedObjects[i]];
                        }
                    }

                    // The 0.001 keeps the division finite when the weights sum to 0, which gives a
                    // zero vector. It also pulls slightly toward the origin: two weight-1 objects
                    // at x = 10 give 20 / 2.001, about 9.995.
                    m_TrackedObjectsAvgWorldPos /= totalWeight + 0.001f;
                }

                m_TrackedObjectsAvgRelDir = (m_TrackedObjectsAvgWorldPos + m_LookAtOffset - transform.position);

                // The look-at point is the first collider hit within 100 units along forward, or
                // else the point 100 units ahead; its z is then forced to the average's z.
                if (Physics.Raycast(transform.position, transform.forward, out RaycastHit raycastHit, 100))
                {
                    m_LookAtPos = raycastHit.point;
                }
                else
                {
                    m_LookAtPos = transform.position + transform.forward * 100;
                }

                m_LookAtPos.z = m_TrackedObjectsAvgWorldPos.z;

                float furthestDistanceFromAvgPos = 0;
                Vector3 furthestRelativePosFromAvgPos = Vector3.zero;

                float furthestDistanceFromLookAt = 0;
                Vector3 furthestRelativePosFromLookAt = Vector3.zero;

                for (int i = 0; i < m_TrackedObjects.Count; i++)
                {
                    if (m_TrackedObjects[i] != null)
                    {
                        // Offsets are scaled by weight, so an object 6 units away with weight 0.5
                        // counts as 3. Comparisons use squared lengths, and only the
                        // average-position distance is square-rooted at the end.
                        var relPosAvg = (m_TrackedObjectsAvgWorldPos - m_TrackedObjects[i].transform.position) * m_TrackingWeights[m_TrackedObjects[i]];
                        var sqrDistanceAvg = relPosAvg.sqrMagnitude;
                        if (sqrDistanceAvg > furthestDistanceFromAvgPos)
                        {
                            furthestDistanceFromAvgPos = sqrDistanceAvg;
                            furthestRelativePosFromAvgPos = relPosAvg;
                        }

                        var relPosLookAt = (m_LookAtPos - m_TrackedObjects[i].transform.position) * m_TrackingWeights[m_TrackedObjects[i]];
                        var sqrDistanceLookAt = relPosLookAt.sqrMagnitude;
                        if (sqrDistanceLookAt > furthestDistanceFromLookAt)
                        {
                            furthestRelativePosFromLookAt = relPosLookAt;
                            furthestDistanceFromLookAt = sqrDistanceLookAt;
                        }
                    }
                }

                m_FurthestDistanceFromAvgPos = Mathf.Sqrt(furthestDistanceFromAvgPos);
                m_FurthestRelativePosFromLookAt = furthestRelativePosFromLookAt;
            }
        }

        #endregion

        #region Utility

        public bool IsTrackingObject(GameObject obj)
        {
            return m_TrackedObjects.Contains(obj);
        }

        /// <summary>
        /// Lists each entry as name:weight with three decimals, each followed by a comma and space,
        /// e.g. Tracked objects={Ball:1.000, }.
        /// </summary>
        public string GetTrackingString()
        {
            string returnStr = "Tracked objects={";
            foreach (var targetObject in m_TrackedObjects)
            {
                returnStr += targetObject.name;
                returnStr = returnStr + ":" + m_TrackingWeights[targetObject].ToString("F3");
                returnStr += ", ";
            }

            returnStr += "}";
            return returnStr;
        }

        public void LockXAxis(bool locked)
        {
            m_LockXAxis = locked;
        }

        public void SetTargetPositionOffset(Vector3 offset)
        {
            m_TargetPosOffset = offset;
        }

        #endregion

        #region Settings

        /// <summary>
        /// The cast throws InvalidCastException for any other settings type. AnimationCurve is a
        /// class, so the curves are shared with the settings object rather than copied.
        /// </summary>
        public override void LoadSettings(BaseCameraModuleSettings settings)
        {
            var trackingSettings = (BaseTrackingCameraModuleSettings) settings;

            m_SmoothUntrackingLerpRate = trackingSettings.smoothUntrackingLerpRate;

            b_EnableRotation = trackingSettings.enableRotation;
            b_NoLocalYRotation = trackingSettings.noLocalYRotation;
            b_ClampPitch = trackingSettings.clampPitch;
            m_PitchMaxDeg = trackingSettings.pitchMaxDeg;

            m_RotLerpMode = trackingSettings.rotLerpMode;
            m_RotationSpeed = trackingSettings.rotSpeed;
            m_RotCurveMin = trackingSettings.rotCurveMin;
            m_RotCurveMax = trackingSettings.rotCurveMax;
            m_RotCurve = trackingSettings.rotCurve;

            m_LookAtOffset = trackingSettings.lookAtOffset;

            b_EnableTranslation = trackingSettings.enableTranslation;
            m_TargetPosOffset = trackingSettings.targetPosOffset;
            m_TranslationSpeed = trackingSettings.translationSpeed;
            m_LockXAxis = trackingSettings.lockXAxis;
            b_ClampXMinMax = trackingSettings.clampXAxis;
            m_ClampXMinMax = trackingSettings.clampXMinMax;
            b_ClampZMinMax = trackingSettings.clampZAxis;
            m_ClampZMinMax = trackingSettings.clampZMinMax;
            m_LockYAxis = trackingSettings.lockYAxis;
            m_LockZAxis = trackingSettings.lockZAxis;

            b_EnableZoom = trackingSettings.enableZoom;
            b_KeepObjectsInView = trackingSettings.keepObjectsInView;
            m_BufferSize = trackingSettings.viewportBuffer;
            b_UseZoomDistanceAlongCameraLocalRight = trackingSettings.useLocalXZoomDistance;
            b_UseZoomDistanceAlongCameraLocalUp = trackingSettings.useLocalYZoomDistance;
            m_FOVLerpRate = trackingSettings.fovLerpRate;
            m_DistanceAtMinFOV = trackingSettings.minFOVDistance;
            m_DistanceAtMaxFOV = trackingSettings.maxFOVDistance;
            m_MinFOV = trackingSettings.minFOV;
            m_MaxFOV = trackingSettings.maxFOV;
            m_FOVInterpolationCurve = trackingSettings.fovInterpolationCurve;
        }

        /// <summary>
        /// Snapshot of the current values; the curves are the module's own instances, not copies.
        /// </summary>
        public override BaseCameraModuleSettings GetCurrentSettings()
        {
            return new BaseTrackingCameraModuleSettings
            {
                smoothUntrackingLerpRate = m_SmoothUntrackingLerpRate,
                enableRotation = b_EnableRotation,
                noLocalYRotation = b_NoLocalYRotation,
                clampPitch = b_ClampPitch,
                pitchMaxDeg = m_PitchMaxDeg,
                rotLerpMode = m_RotLerpMode,
                rotSpeed = m_RotationSpeed,
                rotCurveMin = m_RotCurveMin,
                rotCurveMax = m_RotCurveMax,
                rotCurve = m_RotCurve,
                lookAtOffset = m_LookAtOffset,
                enableTranslation = b_EnableTranslation,
                targetPosOffset = m_TargetPosOffset,
                translationSpeed = m_TranslationSpeed,
                lockXAxis = m_LockXAxis,
                clampXAxis = b_ClampXMinMax,
                clampXMinMax = m_ClampXMinMax,
                clampZAxis = b_ClampZMinMax,
                clampZMinMax = m_ClampZMinMax,
                lockYAxis = m_LockYAxis,
                lockZAxis = m_LockZAxis,
                enableZoom = b_EnableZoom,
                keepObjectsInView = b_KeepObjectsInView,
                viewportBuffer = m_BufferSize,
                useLocalXZoomDistance = b_UseZoomDistanceAlongCameraLocalRight,
                useLocalYZoomDistance = b_UseZoomDistanceAlongCameraLocalUp,
                fovLerpRate = m_FOVLerpRate,
                minFOVDistance = m_DistanceAtMinFOV,
                maxFOVDistance = m_DistanceAtMaxFOV,
                minFOV = m_MinFOV,
                maxFOV = m_MaxFOV,
                fovInterpolationCurve = m_FOVInterpolationCurve
            };
        }
        
        [ContextMenu("LoadDefaultSettings")]
        public virtual void LoadDefaultSettings()
        {
            // Starts from the current settings, so fields not set below (pitch limit, constant
            // rotation speed and look-at offset) keep their current values.
            var settings = (BaseTrackingCameraModuleSettings) GetCurrentSettings();

            // Tracking
            settings.smoothUntrackingLerpRate = 0.5f;
            
            // Rotation
            settings.enableRotation = true;
            settings.noLocalYRotation = false;
            settings.clampPitch = false;
            settings.rotLerpMode = LerpMode.CURVE;
            settings.rotCurve = AnimationCurve.Linear(0, 0, 1, 1);
            settings.rotCurveMin = 4;
            settings.rotCurveMax = 20;
            
            // Translation
            settings.enableTranslation = true;
            settings.targetPosOffset = Vector3.zero;
            settings.translationSpeed = 1;
            settings.lockXAxis = false;
            settings.clampXAxis = false;
            settings.clampXMinMax = Vector3.zero;
            settings.clampZAxis = false;
            settings.clampZMinMax = Vector3.zero;
            settings.lockYAxis = false;
            settings.lockZAxis = false;
            
            // Zoom
            settings.enableZoom = true;
            settings.keepObjectsInView = false;
            settings.viewportBuffer = 0.0f;
            settings.useLocalXZoomDistance = false;
            settings.useLocalYZoomDistance = false;
            settings.fovLerpRate = 4;
            settings.minFOVDistance = 1;
            settings.maxFOVDistance = 7.9f;
            settings.minFOV = 27f;
            settings.maxFOV = 100f;
            settings.fovInterpolationCurve = AnimationCurve.Linear(0, 0, 1, 1);
            
            // Goes through the virtual LoadSettings, so a subclass override applies the defaults
            // as well.
            LoadSettings(settings);
        }

        #endregion
    }
}
