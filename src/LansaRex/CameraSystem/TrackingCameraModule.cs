/*
 * A camera module that frames a list of tracked objects on each update. UpdateModule first
 * recomputes shared values: a tracked point (bounding-box centre or mean position, skipping
 * nulls), the direction to it, a look-at point from a forward raycast, and the furthest-object
 * offsets. Rotation, translation and FOV zoom then each ease toward targets built from those
 * values, scaled by frame time. The module counts as initialised once it has a tracked list.
 * LoadSettings and GetCurrentSettings copy the same tuning fields to and from a settings object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public class TrackingCameraModule : BaseCameraModule
    {
        // Rotation

        public enum LerpMode
        {
            /// <summary>
            /// CONSTANT uses m_RotationSpeed as the slerp rate; CURVE picks a rate between
            /// m_RotCurveMin and m_RotCurveMax from how far the camera currently faces away from
            /// the target.
            /// </summary>
            CONSTANT,
            CURVE
        }

        [HeaderAttribute("Rotation")]
        [TooltipAttribute("Enable/Disable Rotation")]
        [SerializeField]
        bool b_EnableRotation = true;
        /// <summary>
        /// When set, the look direction has its local X component zeroed before the target rotation
        /// is built, so the target stays in the camera's local Y-Z plane and the camera does not
        /// turn about its local Y axis.
        /// </summary>
        [TooltipAttribute("No rotation on the camera's local Y-axis")]
        [SerializeField]
        bool b_NoLocalYRotation;
        [TooltipAttribute("Set the rotation interpolation mode.")]
        [SerializeField]
        LerpMode m_RotLerpMode = LerpMode.CONSTANT;
        [TooltipAttribute("The speed at which the camera will rotate towards the target rotation.")]
        [SerializeField]
        float m_RotationSpeed = 1.0f;
        [TooltipAttribute("The value of RotationSpeed when the curve is evaluated at 0.")]
        [SerializeField]
        float m_RotCurveMin = 1.0f;
        [SerializeField]
        [TooltipAttribute("The value of RotationSpeed when the curve is evaluated at 1.")]
        float m_RotCurveMax = 1.0f;
        [TooltipAttribute("For finer control over the rotation speed. The curve is evaluated at 0 if looking directly in the target direction, 1 if looking directly away.")]
        [SerializeField]
        AnimationCurve m_RotCurve = AnimationCurve.Linear(0, 0, 1, 1);
        [TooltipAttribute("World space offset of the look target.")]
        [SerializeField]
        Vector3 m_LookAtOffset = Vector3.zero;
        [TooltipAttribute("Check if you want to follow center position of tracked objects or uncheck if you want to follow avg position")]
        [SerializeField]
        bool m_FollowCenter = false;

        /// <summary>
        /// Per-frame working values: UpdateTrackTarget writes the look-at point and furthest
        /// offset, UpdateRotationValues writes the target rotation and rate, and UpdateModule and
        /// UpdateZoomValues read them.
        /// </summary>
        Quaternion m_TargetRot = Quaternion.identity;
        Vector3 m_LookAtPos = Vector3.zero;
        Vector3 m_FurthestRelativePosFromLookAt = Vector3.zero;
        /// <summary>
        /// Rate per second; UpdateModule multiplies it by deltaTime, and Slerp clamps that product
        /// to 1.
        /// </summary>
        float m_RotLerp = 0;

        // Translation

        public enum TranslationMode
        {
            FOLLOW_TRANSFORM,
            TRACKED_RELATIVE
        }

        [HeaderAttribute("Translation")]
        [TooltipAttribute("Enable/Disable Translation")]
        [SerializeField]
        bool b_EnableTranslation = true;
        [TooltipAttribute("World space offset of the target position.")]
        [SerializeField]
        Vector3 m_TargetPosOffset = Vector3.zero;
        [TooltipAttribute("The speed at which the camera moves towards the target position.")]
        [SerializeField]
        float m_TranslationSpeed = 1.0f;
        [TooltipAttribute("The world space direction that the camera will be offset from the LookAt position.")]
        [SerializeField]
        Vector3 m_OffsetDirWorld = Vector3.left;
        [TooltipAttribute("The distance that the camera will be offset from the LookAt position in the OffsetDirWorld direction.")]
        [SerializeField]
        float m_OffsetDistance = 3.0f;
        [TooltipAttribute("FollowTransform: The camera's target position will be the position of Follow Transform. TrackedRelative: The target position will be the LookAt position offset by OffsetDistance in the OffsetDirWorld direction.")]
        [SerializeField]
        TranslationMode m_TranslationMode = TranslationMode.TRACKED_RELATIVE;
        [TooltipAttribute("The transform position that is used to set the target position.")]
        [SerializeField]
        Transform m_FollowTransform;

        /// <summary>
        /// Kept from the last update that set it, so a null follow transform or a zero offset
        /// direction leaves the camera easing toward the previous target.
        /// </summary>
        Vector3 m_TargetPos = Vector3.zero;

        // Zoom

        public enum ZoomMode
        {
            FOV,
            TRANSLATION
        }

        [HeaderAttribute("Zoom")]
        [TooltipAttribute("Enable/Disable Zoom")]
        [SerializeField]
        bool b_EnableZoom = true;
        [TooltipAttribute("Use the projected distance along the camera's X axis instead of absolute distance from the average tracked position.")]
        [SerializeField]
        bool b_UseZoomDistanceAlongCameraLocalRight = true;
        [TooltipAttribute("FOV/TRANSLATE/BOTH zoom modes.")]
        [SerializeField]
        ZoomMode m_ZoomMode;
        [TooltipAttribute("The speed at which the FOV tends toward the target FOV.")]
        [SerializeField]
        float m_FOVLerpRate = 10.0f;
        [TooltipAttribute("The distance of a tracked object from the average tracked position at which FOV is MinFOV.")]
        [SerializeField]
        float m_DistanceAtMinFOV = 1.0f;
        [TooltipAttribute("The distance of a tracked object from the average tracked position at which FOV is MaxFOV.")]
        [SerializeField]
        float m_DistanceAtMaxFOV = 10.0f;
        [TooltipAttribute("The minimum FOV when the furthest tracked object is DistanceAtMinFOV units away from the average tracked position.")]
        [SerializeField]
        float m_MinFOV = 27.0f;
        [SerializeField]
        [TooltipAttribute("The maximum FOV when the furthest tracked object is DistanceAtMaxFOV units away from the average tracked position.")]
        float m_MaxFOV = 100.0f;
        [TooltipAttribute("The curve used to interpolate the FOV between MinFOV and MaxFOV by distance.")]
        [SerializeField]
        AnimationCurve m_FOVInterpolationCurve = AnimationCurve.Linear(0, 0, 1, 1);

        /// <summary>
        /// Written by UpdateTrackTarget and UpdateZoomValues and read on the same frame by
        /// UpdateModule.
        /// </summary>
        float m_FurthestDistanceFromAvgPos = 0;
        float m_TargetFOV = 0;

        //-------------------------------------------------------------------------

        [SerializeField]
        List<GameObject> m_TrackedObjects = new List<GameObject>();

        /// <summary>
        /// The tracked point, and the unnormalised vector from the camera to that point plus
        /// m_LookAtOffset.
        /// </summary>
        Vector3 m_TrackedObjectsAvgWorldPos = Vector3.zero;
        Vector3 m_TrackedObjectsAvgRelDir = Vector3.zero;

        //-------------------------------------------------------------------------

        protected override void Awake()
        {
            base.Awake();

            // Marks the module initialised when the serialized list has any entries, even null
            // ones; otherwise it waits for an Initialise call.
            if (m_TrackedObjects.Count != 0)
            {
                b_Initialised = true;
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Sets the pose through the base class and keeps the caller's list by reference, so later
        /// edits the caller makes to that list change what is tracked. An empty list still sets the
        /// flag.
        /// </summary>
        public void Initialise(Vector3 pos, Quaternion rot, List<GameObject> objectsToTrack)
        {
            base.SetPosAndRot(pos, rot);

            m_TrackedObjects = objectsToTrack;

            b_Initialised = true;
        }

        /// <summary>
        /// Same as the other overload but keeps the current pose.
        /// </summary>
        public void Initialise(List<GameObject> objectsToTrack)
        {
            m_TrackedObjects = objectsToTrack;

            b_Initialised = true;
        }

        public override void UpdateModule()
        {
            // Runs first so all three stages use this frame's tracked values; with an empty list
            // it changes nothing and the stages reuse the previous values.
            UpdateTrackTarget();

            if (b_EnableRotation)
            {
                UpdateRotationValues();
                transform.rotation = Quaternion.Slerp(transform.rotation, m_TargetRot, m_RotLerp * Time.deltaTime);
            }

            if (b_EnableTranslation)
            {
                UpdateTranslationValues();
                // Moves a fraction of the remaining gap each frame: speed 1 at 0.02 s closes 2% of
                // it, and the clamp stops a long frame from overshooting the target.
                transform.position = transform.position + (m_TargetPos - transform.position) * Mathf.Clamp01(m_TranslationSpeed * Time.deltaTime);
            }

            if (b_EnableZoom)
            {
                UpdateZoomValues();
                if (m_ZoomMode == ZoomMode.FOV)
                {
                    // Same easing applied to the field of view: rate 10 at 0.016 s closes 16% of
                    // the FOV gap per frame.
                    PreviewCamera.fieldOfView = PreviewCamera.fieldOfView + (m_TargetFOV - PreviewCamera.fieldOfView) * Mathf.Clamp01(m_FOVLerpRate * Time.deltaTime);
                }
            }
        }

        void UpdateRotationValues()
        {
            Vector3 _LookDir = m_TrackedObjectsAvgRelDir;

            if (b_NoLocalYRotation)
            {
                _LookDir = GetLookDirNoLocalYRotation(_LookDir);
            }

            // A zero direction, from the camera sitting on the tracked point or from flattening a
            // purely sideways direction, keeps the previous target rotation.
            if (_LookDir != Vector3.zero)
            {
                m_TargetRot = Quaternion.LookRotation(_LookDir);
            }

            float _RotLerp = 1.0f;

            switch (m_RotLerpMode)
            {
                case LerpMode.CONSTANT:
                    _RotLerp = m_RotationSpeed;
                    break;
                case LerpMode.CURVE:

                    // Uses the unflattened direction even when b_NoLocalYRotation is set; a zero
                    // direction normalises to zero, giving a dot of 0 and a curve input of 0.5.
                    Vector3 _LookDirNormalized = m_TrackedObjectsAvgRelDir.normalized;

                    float _DotToLookDir = Vector3.Dot(transform.forward, _LookDirNormalized);

                    // Maps the dot product from [-1,1] to [1,0]: facing the target gives 0,
                    // perpendicular gives 0.5 and facing away gives 1.
                    float _Input = 1.0f - (_DotToLookDir + 1.0f) / 2.0f;

                    float _CurveOutput = m_RotCurve.Evaluate(_Input);

                    // Example: min 1, max 3, linear curve and a perpendicular view give a rate of
                    // 1 + 2 × 0.5 = 2.
                    _RotLerp = m_RotCurveMin + (m_RotCurveMax - m_RotCurveMin) * _CurveOutput;

                    break;
            }

            m_RotLerp = _RotLerp;
        }

        void UpdateTranslationValues()
        {
            switch (m_TranslationMode)
            {
                case TranslationMode.FOLLOW_TRANSFORM:

                    // A null follow transform leaves the previous target in place.
                    if (m_FollowTransform != null)
                    {
                        m_TargetPos = m_FollowTransform.position + m_TargetPosOffset;
                    }
                    break;
                case TranslationMode.TRACKED_RELATIVE:

                    if (m_OffsetDirWorld != Vector3.zero)
                    {
                        // Example: tracked point (0,0,0), direction (-2,0,0) normalised to
                        // (-1,0,0), distance 3 and no offset give a target of (-3,0,0).
                        m_TargetPos = m_TrackedObjectsAvgWorldPos + m_OffsetDirWorld.normalized * m_OffsetDistance + m_TargetPosOffset;
                    }
                    break;
            }
        }

        void UpdateZoomValues()
        {
            float _ZoomReferenceDistance = 0;

            // Uses either the straight distance from the tracked point to the object furthest from
            // it, or the absolute sideways part, along the camera's right axis, of the vector
            // between the look-at point and the object furthest from that point; the two can be
            // different objects.
            if (!b_UseZoomDistanceAlongCameraLocalRight)
            {
                _ZoomReferenceDistance = m_FurthestDistanceFromAvgPos;
            }
            else
            {
                _ZoomReferenceDistance = Mathf.Abs(Vector3.Dot(m_FurthestRelativePosFromLookAt, transform.right));
            }

            // Example: distances 1 and 10, reference 5.5 → (5.5 − 1) / 9 = 0.5; with a linear
            // curve and FOV 27 to 100, the target is 27 + 73 × 0.5 = 63.5.
            float _FOVInterpolationValue = Mathf.Clamp01((_ZoomReferenceDistance - m_DistanceAtMinFOV) / (m_DistanceAtMaxFOV - m_DistanceAtMinFOV));

            if (m_ZoomMode == ZoomMode.FOV)
            {
                m_TargetFOV = m_MinFOV + (m_MaxFOV - m_MinFOV) * m_FOVInterpolationCurve.Evaluate(_FOVInterpolationValue);
            }
        }

        /// <summary>
        /// The Vector3 becomes a Vector4 with w of 0, so both matrices apply rotation and scale but
        /// no translation; the final normalise restores unit length, and a direction with only
        /// local X comes out zero.
        /// </summary>
        Vector3 GetLookDirNoLocalYRotation(Vector3 _LookDir)
        {
            Vector3 _NewLookDir = _LookDir;
            _NewLookDir = transform.worldToLocalMatrix * _NewLookDir;
            _NewLookDir.x = 0;
            _NewLookDir = transform.localToWorldMatrix * _NewLookDir;
            _NewLookDir.Normalize();

            return _NewLookDir;
        }

        /// <summary>
        /// Refreshes all shared tracking values in one pass; with an empty list it returns without
        /// touching them.
        /// </summary>
        void UpdateTrackTarget()
        {
            if (m_TrackedObjects.Count > 0)
            {
                m_TrackedObjectsAvgWorldPos = Vector3.zero;

                Vector3 _max = Vector3.zero;
                // In center mode, with no live entry the bounds stay at the world origin.
                Vector3 _min = Vector3.zero;

                // Centre mode takes the midpoint of the axis-aligned box around live objects:
                // objects at x = 0, 2 and 10 give 5, where mean mode gives 4.
                if (m_FollowCenter == true)
                {
                    // FindIndex gives -1 when every entry is null, so the loop below then starts
                    // at 0 and skips all of them.
                    int _First = m_TrackedObjects.FindIndex(o => o != null);
                    if (_First >= 0)
                    {
                        _max = new Vector3(m_TrackedObjects[_First].transform.position.x, m_TrackedObjects[_First].transform.position.y, m_TrackedObjects[_First].transform.position.z);
                        _min = new Vector3(m_TrackedObjects[_First].transform.position.x, m_TrackedObjects[_First].transform.position.y, m_TrackedObjects[_First].transform.position.z);
                    }

                    // Starts after the first live entry, which seeded the bounds.
                    for (int i = _First + 1; i < m_TrackedObjects.Count; i++)
                    {
                        if (m_TrackedObjects[i] == null)
                            continue;

                        if (m_TrackedObjects[i].transform.position.x > _max.x)
                            _max.x = m_TrackedObjects[i].transform.position.x;
                        if (m_TrackedObjects[i].transform.position.y > _max.y)
                            _max.y = m_TrackedObjects[i].transform.position.y;
                        if (m_TrackedObjects[i].transform.position.z > _max.z)
                            _max.z = m_TrackedObjects[i].transform.position.z;

                        if (m_TrackedObjects[i].transform.position.x < _min.x)
                            _min.x = m_TrackedObjects[i].transform.position.x;
                        if (m_TrackedObjects[i].transform.position.y < _min.y)
                            _min.y = m_TrackedObjects[i].transform.position.y;
                        if (m_TrackedObjects[i].transform.position.z < _min.z)
                            _min.z = m_TrackedObjects[i].transform.position.z;
                    }

                    m_TrackedObjectsAvgWorldPos = new Vector3(_max.x + _min.x, _max.y + _min.y, _max.z + _min.z) / 2.0f;
                }
                else
                {
                    // If every entry is null the sum stays zero and the tracked point is the world
                    // origin.
                    int _LiveCount = 0;
                    for (int i = 0; i < m_TrackedObjects.Count; i++)
                    {
                        if (m_TrackedObjects[i] != null)
                        {
                            m_TrackedObjectsAvgWorldPos += m_TrackedObjects[i].transform.position;
                            _LiveCount++;
                        }
                    }

                    // Divides by the count of live entries only, so null entries are ignored.
                    if (_LiveCount > 0)
                        m_TrackedObjectsAvgWorldPos = m_TrackedObjectsAvgWorldPos / _LiveCount;
                }

                // Not normalised; UpdateRotationValues normalises it where needed.
                m_TrackedObjectsAvgRelDir = (m_TrackedObjectsAvgWorldPos + m_LookAtOffset - transform.position);

                RaycastHit _HitInfo;
                // Look-at point is whatever the forward ray hits within 100 units, or the point 100
                // units ahead.
                if (Physics.Raycast(transform.position, transform.forward, out _HitInfo, 100.0f))
                {
                    // The ray uses the default layer mask, so any collider ahead, a tracked
                    // object's included, can set this point.
                    m_LookAtPos = _HitInfo.point;
                }
                else
                {
                    m_LookAtPos = transform.position + transform.forward * 100.0f;
                }

                // Squared distances avoid a square root per object, so only the winner is rooted;
                // the strict comparison means ties keep the earlier object.
                float _FurthestSqrDist = 0;
                Vector3 _FurthestSqrDistVec = Vector3.zero;
                float _FurthestSqrDistToLookAt = 0;
                Vector3 _FurthestSqrDistToLookAtVec = Vector3.zero;

                for (int i = 0; i < m_TrackedObjects.Count; i++)
                {
                    if (m_TrackedObjects[i] != null)
                    {
                        // Points from the object to the tracked point; the sign does not matter
                        // because only its length is compared.
                        Vector3 _ObjVecToOrigin = (m_TrackedObjectsAvgWorldPos - m_TrackedObjects[i].transform.position);
                        float _SqrDist = _ObjVecToOrigin.sqrMagnitude;

                        if (_SqrDist > _FurthestSqrDist)
                        {
                            _FurthestSqrDist = _SqrDist;
                            _FurthestSqrDistVec = _ObjVecToOrigin;
                        }

                        Vector3 _ObjVecToLookAtPos = (m_LookAtPos - m_TrackedObjects[i].transform.position);
                        float _SqrDistToLookAt = _ObjVecToLookAtPos.sqrMagnitude;

                        if (_SqrDistToLookAt > _FurthestSqrDistToLookAt)
                        {
                            _FurthestSqrDistToLookAtVec = _ObjVecToLookAtPos;
                            _FurthestSqrDistToLookAt = _SqrDistToLookAt;
                        }
                    }
                }

                m_FurthestDistanceFromAvgPos = Mathf.Sqrt(_FurthestSqrDist);
                // Stored as a vector rather than a length so UpdateZoomValues can project it on
                // the camera's right axis.
                m_FurthestRelativePosFromLookAt = _FurthestSqrDistToLookAtVec;
            }
        }

        public override void LoadSettings(BaseCameraModuleSettings settings)
        {
            // Throws InvalidCastException when given another settings type. The curves and follow
            // transform are assigned by reference, so the module shares them with the settings
            // object.
            TrackingCameraModuleSettings _TrackingCameraModuleSettings = (TrackingCameraModuleSettings)settings;

            b_EnableRotation = _TrackingCameraModuleSettings.enableRotation;
            b_NoLocalYRotation = _TrackingCameraModuleSettings.noLocalYRotation;
            m_RotLerpMode = _TrackingCameraModuleSettings.rotLerpMode;
            m_RotationSpeed = _TrackingCameraModuleSettings.rotSpeed;
            m_RotCurveMin = _TrackingCameraModuleSettings.rotCurveMin;
            m_RotCurveMax = _TrackingCameraModuleSettings.rotCurveMax;
            m_RotCurve = _TrackingCameraModuleSettings.rotCurve;
            m_LookAtOffset = _TrackingCameraModuleSettings.lookAtOffset;
            b_EnableTranslation = _TrackingCameraModuleSettings.enableTranslation;
            m_TargetPosOffset = _TrackingCameraModuleSettings.targetPosOffset;
            m_TranslationSpeed = _TrackingCameraModuleSettings.translationSpeed;
            m_TranslationMode = _TrackingCameraModuleSettings.translationMode;
            m_FollowTransform = _TrackingCameraModuleSettings.followTransform;
            m_OffsetDirWorld = _TrackingCameraModuleSettings.offsetDirWorld;
            m_OffsetDistance = _TrackingCameraModuleSettings.offsetDistance;
            b_EnableZoom = _TrackingCameraModuleSettings.enableZoom;
            b_UseZoomDistanceAlongCameraLocalRight = _TrackingCameraModuleSettings.useLocalXZoomDistance;
            m_ZoomMode = _TrackingCameraModuleSettings.zoomMode;
            m_FOVLerpRate = _TrackingCameraModuleSettings.fovLerpRate;
            m_DistanceAtMinFOV = _TrackingCameraModuleSettings.minFOVDistance;
            m_DistanceAtMaxFOV = _TrackingCameraModuleSettings.maxFOVDistance;
            m_MinFOV = _TrackingCameraModuleSettings.minFOV;
            m_MaxFOV = _TrackingCameraModuleSettings.maxFOV;
            m_FOVInterpolationCurve = _TrackingCameraModuleSettings.fovInterpolationCurve;
        }

        public override BaseCameraModuleSettings GetCurrentSettings()
        {
            // Copies the same fields back; the curves and follow transform are shared by reference
            // with the returned object, so editing a curve there edits the module's.
            TrackingCameraModuleSettings _Settings = new TrackingCameraModuleSettings();

            {
                _Settings.enableRotation = b_EnableRotation;
                _Settings.noLocalYRotation = b_NoLocalYRotation;
                _Settings.rotLerpMode = m_RotLerpMode;
                _Settings.rotSpeed = m_RotationSpeed;
                _Settings.rotCurveMin = m_RotCurveMin;
                _Settings.rotCurveMax = m_RotCurveMax;
                _Settings.rotCurve = m_RotCurve;
                _Settings.lookAtOffset = m_LookAtOffset;

                _Settings.enableTranslation = b_EnableTranslation;
                _Settings.targetPosOffset = m_TargetPosOffset;
                _Settings.translationSpeed = m_TranslationSpeed;
                _Settings.translationMode = m_TranslationMode;
                _Settings.followTransform = m_FollowTransform;
                _Settings.offsetDirWorld = m_OffsetDirWorld;
                _Settings.offsetDistance = m_OffsetDistance;

                _Settings.enableZoom = b_EnableZoom;
                _Settings.useLocalXZoomDistance = b_UseZoomDistanceAlongCameraLocalRight;
                _Settings.zoomMode = m_ZoomMode;
                _Settings.fovLerpRate = m_FOVLerpRate;
                _Settings.minFOVDistance = m_DistanceAtMinFOV;
                _Settings.maxFOVDistance = m_DistanceAtMaxFOV;
                _Settings.minFOV = m_MinFOV;
                _Settings.maxFOV = m_MaxFOV;
                _Settings.fovInterpolationCurve = m_FOVInterpolationCurve;
            }

            return _Settings;
        }
    }
}
