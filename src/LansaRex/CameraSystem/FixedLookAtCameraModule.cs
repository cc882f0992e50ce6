/*
 * Keeps the camera in place and turns it to face the average position of a list of GameObjects.
 * Each update, UpdateTrackTarget averages the non-null objects and forms the direction from the
 * camera to that point plus m_LookAtOffset. UpdateRotationValues turns that direction into a
 * target rotation and a rotation rate. The transform is then slerped toward the target by that
 * rate times frame time. The rate is either a constant or read from a curve indexed by how far the
 * camera currently faces from the target.
 */
using System.Collections.Generic;
using Frantics.Core;
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public class FixedLookAtCameraModuleSettings : BaseCameraModuleSettings
    {
        public bool noLocalYRotation;
        public FixedLookAtCameraModule.LerpMode rotLerpMode;
        public float rotSpeed;
        public float rotCurveMin;
        public float rotCurveMax;
        public AnimationCurve rotCurve;
        public Vector3 lookAtOffset;
    }
    
    public class FixedLookAtCameraModule : BaseCameraModule
    {
        /// <summary>
        /// CONSTANT uses m_RotationSpeed as the rate. CURVE maps m_RotCurve's output between
        /// m_RotCurveMin and m_RotCurveMax.
        /// </summary>
        public enum LerpMode
        {
            CONSTANT,
            CURVE
        }

        #region Members

        [SerializeField]
        [Header("Rotation")]
        [Tooltip("No rotation on the camera's local Y-axis")]
        private bool b_NoLocalYRotation;
        [SerializeField]
        [Tooltip("Set the rotation interpolation mode.")]
        private LerpMode m_RotLerpMode;
        /// <summary>
        /// This rate is recomputed on every update and multiplied by Time.deltaTime to form the
        /// Slerp factor.
        /// </summary>
        private float m_RotLerp;
        [SerializeField]
        private List<GameObject> m_TrackedObjects = new List<GameObject>();

        private Vector3 m_TrackedObjectsAvgWorldPos = Vector3.zero;
        /// <summary>
        /// This is the vector from the camera to the averaged target plus the offset. It is not
        /// normalised, so its length grows with distance.
        /// </summary>
        private Vector3 m_TrackedObjectsAvgRelDir = Vector3.zero;

        [Tooltip("The speed at which the camera will rotate towards the target rotation.")]
        [SerializeField] 
        private float m_RotationSpeed = 1.0f;
        [SerializeField]
        [Tooltip("The value of RotationSpeed when the curve is evaluated at 0.")]
        private float m_RotCurveMin = 1.0f;
        [Tooltip("The value of RotationSpeed when the curve is evaluated at 1.")]
        [SerializeField] 
        private float m_RotCurveMax = 1.0f;
        [SerializeField]
        [Tooltip("For finer control over the rotation speed. The curve is evaluated at 0 if looking directly in the target direction, 1 if looking directly away.")]
        private AnimationCurve m_RotCurve =
            AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

        [SerializeField] 
        [Tooltip("World space offset of the look target.")]
        private Vector3 m_LookAtOffset = Vector3.zero;

        private Quaternion m_TargetRot = Quaternion.identity;

        /// <summary>
        /// This is where the camera's forward ray hits within 100 units, or the point 100 units
        /// ahead if nothing is hit.
        /// </summary>
        private Vector3 m_LookAtPos = Vector3.zero;

        #endregion

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();
            // A list filled in the inspector is enough for the module to count as initialised.
            if (m_TrackedObjects.Count != 0) { b_Initialised = true; }
        }

        protected override void Start()
        {
            base.Start();
        }

        #endregion

        public void Initialise(Vector3 pos, Quaternion rot, 
                               List<GameObject> objectsToTrack)
        {
            SetPosAndRot(pos, rot);
            
            // The list is kept by reference, so later additions or removals by the caller are seen
            // by the next update.
            m_TrackedObjects = objectsToTrack;

            b_Initialised = true;
        }

        public void Initialise(List<GameObject> objectsToTrack)
        {
            m_TrackedObjects = objectsToTrack;
            
            b_Initialised = true;
        }

        public override void UpdateModule()
        {
            UpdateTrackTarget();
            UpdateRotationValues();

            // Each frame covers a fraction of the remaining angle, so the turn slows as it nears
            // the target. With rate 2 at 60 fps the factor is about 0.033, or about 3.3% per
            // frame.
            transform.rotation = Quaternion.Slerp(transform.rotation, m_TargetRot,
                                                  m_RotLerp * Time.deltaTime);
        }

        private void UpdateRotationValues()
        {
            Vector3 lookDir = m_TrackedObjectsAvgRelDir;
            if (b_NoLocalYRotation)
            {
                lookDir = GetLookDirNoLocalYRotation(lookDir);
            }

            // A zero direction has no defined look rotation, so the previous target rotation is
            // kept. This happens when the target is at the camera, or when the direction is
            // flattened to nothing.
            if (lookDir != Vector3.zero)
            {
                m_TargetRot = Quaternion.LookRotation(lookDir);
            }

            float newLerp = 1.0f;
            switch (m_RotLerpMode)
            {
                case LerpMode.CONSTANT:
                    newLerp = m_RotationSpeed;
                    
                    break;
                case LerpMode.CURVE:
                    // t is 0 when the camera faces the target, 0.5 when the target is
                    // perpendicular, and 1 when it faces away. With min 1, max 5 and a linear
                    // curve, perpendicular gives a rate of 3.
                    var normDir = m_TrackedObjectsAvgRelDir.normalized;
                    var dot = Vector3.Dot(transform.forward, normDir);
                    var t = 1.0f - ((dot + 1.0f) / 2.0f);
                    var evaledCurve = m_RotCurve.Evaluate(t);
                    newLerp = m_RotCurveMin + 
                              (m_RotCurveMax - m_RotCurveMin) * evaledCurve;
                    
                    break;
            }

            m_RotLerp = newLerp;
        }

        /// <summary>
        /// Removes the direction's component along the camera's local X axis, so turning toward it
        /// changes pitch but not yaw. The Vector3 becomes a Vector4 with w 0, so the matrices
        /// rotate and scale it without translating. For example, local (1,0,1) becomes (0,0,1),
        /// straight ahead.
        /// </summary>
        private Vector3 GetLookDirNoLocalYRotation(Vector3 lookDir)
        {
            Vector3 newLookDir = lookDir;
            newLookDir = transform.worldToLocalMatrix * newLookDir;
            newLookDir.x = 0.0f;
            newLookDir = transform.localToWorldMatrix * newLookDir;
            newLookDir.Normalize();
            return newLookDir;
        }

        private void UpdateTrackTarget()
        {
            // With an empty list, the average, direction and look-at point all keep their values
            // from the previous update.
            if (m_TrackedObjects.Count <= 0) { return; }

            m_TrackedObjectsAvgWorldPos = Vector3.zero;
            int validCount = 0;
            for (int i = 0; i < m_TrackedObjects.Count; i++)
            {
                if (m_TrackedObjects[i] != null)
                {
                    m_TrackedObjectsAvgWorldPos += m_TrackedObjects[i].transform.position;
                    validCount++;
                }
            }

            // The division uses only the non-null entries. With two objects, one null and one at
            // (4,0,0), the average is (4,0,0).
            m_TrackedObjectsAvgWorldPos /= Mathf.Max(validCount, 1);

            m_TrackedObjectsAvgRelDir = (m_TrackedObjectsAvgWorldPos + m_LookAtOffset) -
                                         transform.position;

            // Only rays up to 100 units are cast. If nothing is hit, m_LookAtPos is the point 100
            // units ahead.
            if (Physics.Raycast(transform.position,
                                transform.forward, 
                                out var hitInfo,
                                100.0f))
            {
                m_LookAtPos = hitInfo.point;
            }
            else
            {
                m_LookAtPos = transform.position + transform.forward * 100.0f;
            }

            // Among the non-null objects, this finds the one farthest from the average and the one
            // farthest from m_LookAtPos. It compares squared distances, so no square roots are
            // needed.
            float furthestDist = 0.0f;
            Vector3 tempTrack = Vector3.zero;
            float furthestLookAtDist = 0.0f;
            Vector3 tempLookAt = Vector3.zero;
            for (int i = 0; i < m_TrackedObjects.Count; i++)
            {
                if (m_TrackedObjects[i] != null)
                {
                    Vector3 track = m_TrackedObjectsAvgWorldPos -
                                     m_TrackedObjects[i].transform.position;
                    float sqrMag = track.sqrMagnitude;
                    if ( sqrMag > furthestDist)
                    {
                        furthestDist = sqrMag;
                        tempTrack = track;
                    }
                    
                    Vector3 lookAt = m_LookAtPos -
                             m_TrackedObjects[i].transform.position;

                    float lookAtSqrMag = lookAt.sqrMagnitude;
                    if (lookAtSqrMag > furthestLookAtDist)
                    {
                        tempLookAt = lookAt;
                        furthestLookAtDist = lookAtSqrMag;
                    }
                }
            }
        }

        #region Settings
        /// <summary>
        /// The cast throws InvalidCastException for any other settings type. The tracked objects
        /// are not part of the settings, so they are left unchanged.
        /// </summary>
        public override void LoadSettings(BaseCameraModuleSettings settings)
        {
            var settings_ = (FixedLookAtCameraModuleSettings)settings;

            b_NoLocalYRotation = settings_.noLocalYRotation;
            m_RotLerpMode = settings_.rotLerpMode;
            m_RotationSpeed = settings_.rotSpeed;
            m_RotCurveMin = settings_.rotCurveMin;
            m_RotCurveMax = settings_.rotCurveMax;
            m_RotCurve = settings_.rotCurve;
            m_LookAtOffset = settings_.lookAtOffset;
        }

        public override BaseCameraModuleSettings GetCurrentSettings()
        {
            return new FixedLookAtCameraModuleSettings()
            {
                noLocalYRotation = b_NoLocalYRotation,
                rotLerpMode = m_RotLerpMode,
                rotSpeed = m_RotationSpeed,
                rotCurveMin = m_RotCurveMin,
                rotCurveMax = m_RotCurveMax,
                rotCurve = m_RotCurve,
                lookAtOffset = m_LookAtOffset
            };
        }

        #endregion
    }
}
