/*
 * Positions a Unity Camera from camera modules. One current module drives position, rotation and
 * optionally field of view, LoadModule can blend to a next module over a duration, and additive
 * modules add offsets on top. Each Update refreshes the modules, then either blends or copies the
 * current module's pose, records that pose as the non-additive pose, and finally applies the
 * additive offsets. Blends start from the recorded non-additive pose, so additive offsets are not
 * baked into a transition. Modules are told about loading and unloading through SetLoaded, with
 * this camera passed on load.
 */
using System.Collections.Generic;
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace LansaRex.CameraSystem
{
	[RequireComponent (typeof(Camera))]
	public class ModularCamera : BaseGameObject
	{
		[HideInInspector][SerializeField] BaseCameraModule m_CurrentModule = null;
        [HideInInspector][SerializeField] BaseCameraModule m_NextModule = null;

        [SerializeField] private AnimationCurve m_DefaultInterpolationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        /// <summary>
        /// When false, FOV is left alone during loads and blends. SetValuesFromModule still writes
        /// it.
        /// </summary>
        [SerializeField] bool b_FOVFromModules = true;

        private float m_CurrentInterpolationDuration;
        private AnimationCurve m_CurrentInterpolationCurve;
        private float m_InterpolationTimer;

        private bool b_InterpolatingBetweenModules;

        private Vector3 m_InterpolationStartPosition = Vector3.zero;
        private Quaternion m_InterpolationStartRotation = Quaternion.identity;
        private float m_InterpolationStartFOV = 60f;

        /// <summary>
        /// Three parallel lists: index i of each belongs to the same additive module, so every add
        /// and remove touches all three.
        /// </summary>
        private List<BaseAdditiveCameraModule> m_AdditiveModules = new List<BaseAdditiveCameraModule>();
        private List<float> m_AdditiveTimers = new List<float>();
        private List<float> m_AdditiveDurations = new List<float>();

        private Vector3 m_NonAdditivePosition = Vector3.zero;
        private Quaternion m_NonAdditiveRotation = Quaternion.identity;

        private Camera m_Camera;
        public Camera Cam
        {
            get
            {
                // Caches the Camera component on first use. RequireComponent makes sure one
                // exists.
                if (!m_Camera)
                {
                    m_Camera = GetComponent<Camera>();
                }

                return m_Camera;
            }
        }

        public Vector3 NonAdditivePosition
        {
            get { return m_NonAdditivePosition; }
        }

        public BaseCameraModule CurrentModule
        {
            get { return m_CurrentModule; }
        }

        public BaseCameraModule NextModule
        {
            get { return m_NextModule; }
        }

        /// <summary>
        /// Loads a module with optional interpolation from the currently available module
        /// </summary>
        /// <param name="module"></param>
        /// <param name="interpolationDuration"></param>
        /// <param name="interpolationCurve"></param>
        public float LoadModule(BaseCameraModule module, float interpolationDuration = 0f, AnimationCurve interpolationCurve = null)
        {
            // First module: snap straight to its pose with no blend, whatever duration was asked
            // for.
            if(m_CurrentModule == null)
            {
                transform.position = module.GetPosition();
                transform.rotation = module.GetRotation();
                if (b_FOVFromModules) Cam.fieldOfView = module.GetFOV();

                m_CurrentModule = module;
                m_CurrentModule.SetLoaded(true, this);
                m_CurrentInterpolationDuration = 0f;
            }
            else if (interpolationDuration > 0)
            {
                // Blend case: the current module stays loaded and keeps updating until Update
                // finishes the blend.
                m_InterpolationTimer = 0f;

                m_NextModule = module;
                m_NextModule.SetLoaded(true, this);

                m_CurrentInterpolationDuration = interpolationDuration;

                b_InterpolatingBetweenModules = true;

                // Start from the pose before additive offsets, so a running offset isn't frozen
                // into the start point.
                m_InterpolationStartPosition = m_NonAdditivePosition;
                m_InterpolationStartRotation = m_NonAdditiveRotation;
                m_InterpolationStartFOV = Cam.fieldOfView;

                if (interpolationCurve == null)
                {
                    m_CurrentInterpolationCurve = m_DefaultInterpolationCurve;
                }
                else
                {
                    m_CurrentInterpolationCurve = interpolationCurve;
                }
            }
            else
            {
                // Zero or negative duration: cut immediately, dropping any pending next module and
                // unloading the current one.
                b_InterpolatingBetweenModules = false;
                m_CurrentInterpolationDuration = 0;

                m_NextModule = null;

                m_CurrentModule.SetLoaded(false, null);

                m_CurrentModule = module;
                m_CurrentModule.SetLoaded(true, this);
                SetValuesFromModule(m_CurrentModule);
            }

            // Returns the blend length actually used: the duration for a blend, or 0 for a first
            // load or a cut.
            return m_CurrentInterpolationDuration;
        }

		/// <summary>
		/// Loads and enables an additive camera module which offsets the camera and runs in parallel to the interpolated or normal module
		/// </summary>
		/// <param name="addModule"></param>
		/// <param name="duration"></param>
		public void LoadAdditiveModule (BaseAdditiveCameraModule addModule, float duration = -1f)
		{
			// A module already in the list is ignored, so its timer and duration are not
			// restarted.
			if (!m_AdditiveModules.Contains(addModule))
			{
				addModule.SetLoaded(true, this);
				// worldPositionStays false keeps the module's local transform when it is parented
				// under the camera.
				addModule.transform.SetParent(transform, false);

				m_AdditiveModules.Add(addModule);
				m_AdditiveTimers.Add(0);
				// A negative duration, the default -1, means the module stays until
				// RemoveAdditiveModule is called.
				m_AdditiveDurations.Add(duration);
			}
		}

		private void UpdateAdditiveModules ()
		{
			for (int i = 0; i < m_AdditiveModules.Count; i++)
			{
				AddFromAdditive(m_AdditiveModules[i]);
				// Timed on TimeManager's PlatypusDeltaTime rather than Time.deltaTime. The timer
				// grows after the offset is applied, so a duration of 0 still applies the offset
				// for one frame.
				m_AdditiveTimers[i] += TimeManager.Instance.PlatypusDeltaTime;
			}

			// Walks backwards so RemoveAt doesn't shift entries that are still to be checked.
			for (int i = m_AdditiveModules.Count - 1; i >= 0; i--)
			{
				if (m_AdditiveDurations[i] >= 0 && m_AdditiveTimers[i] >= m_AdditiveDurations[i])
					RemoveAdditiveModule(m_AdditiveModules[i]);
			}
		}

		private void AddFromAdditive (BaseAdditiveCameraModule addModule)
		{
			// Offsets are added to the pose Update has just set from the main modules, so they
			// stack in list order.
			transform.position += addModule.GetPosition();
			transform.rotation *= addModule.GetRotation();
		}

		public void RemoveAdditiveModule (BaseAdditiveCameraModule addModule)
		{
			if (m_AdditiveModules.Contains(addModule))
			{
				int index = m_AdditiveModules.IndexOf(addModule);
				RemoveAdditiveModule(index);
			}
		}

		private void RemoveAdditiveModule (int index)
		{
			m_AdditiveModules[index].transform.SetParent(null);
			m_AdditiveModules[index].SetLoaded(false, null);
			m_AdditiveModules.RemoveAt(index);

			m_AdditiveDurations.RemoveAt(index);
			m_AdditiveTimers.RemoveAt(index);
		}

		public virtual void SetValuesFromModule (BaseCameraModule module)
		{
            // When called from LoadModule, m_CurrentModule is module itself, so these two calls
            // copy its own values back into it.
            m_CurrentModule.SetPosAndRot(module.GetPosition(), module.GetRotation());
            m_CurrentModule.SetFOV(module.GetFOV());

            transform.position = module.GetPosition();
			transform.rotation = module.GetRotation();
			Cam.fieldOfView = module.GetFOV();
		}

		void Update ()
		{
			// Update modules.
			if (m_CurrentModule != null) m_CurrentModule.UpdateModule();
			if (m_NextModule != null) m_NextModule.UpdateModule();

			// Interpolate
			if (b_InterpolatingBetweenModules)
            {
                // The timer is increased after this check, so the first frame evaluates at 0 and
                // the frame where the timer reaches the duration ends the blend.
                if(m_InterpolationTimer < m_CurrentInterpolationDuration)
                {
                    // Example: a duration of 2 and a timer of 1 give 0.5, which on the default
                    // ease-in-out curve is the halfway pose. Curve output is clamped to 0..1, so
                    // overshooting curves don't pass either end.
                    float relativeElapsedTime = Mathf.Clamp01(m_InterpolationTimer / m_CurrentInterpolationDuration);
                    // Aims at the next module's live pose, so a moving module is followed during
                    // the blend.
                    Vector3 currentPos = m_InterpolationStartPosition + (m_NextModule.GetPosition() - m_InterpolationStartPosition) * Mathf.Clamp01(m_CurrentInterpolationCurve.Evaluate(relativeElapsedTime));
                    Quaternion currentRot = Quaternion.Slerp(m_InterpolationStartRotation, m_NextModule.GetRotation(), Mathf.Clamp01(m_CurrentInterpolationCurve.Evaluate(relativeElapsedTime)));
                    float currentFOV = m_InterpolationStartFOV + (m_NextModule.GetFOV() - m_InterpolationStartFOV) * Mathf.Clamp01(m_CurrentInterpolationCurve.Evaluate(relativeElapsedTime));

                    transform.position = currentPos;
                    transform.rotation = currentRot;
                    if (b_FOVFromModules) Cam.fieldOfView = currentFOV;
                }
                else
                {
                    // Ending the blend falls through to the block below in the same frame, which
                    // snaps to the new current module.
                    b_InterpolatingBetweenModules = false;

                    m_CurrentModule.SetLoaded(false, null);
                    m_CurrentModule = m_NextModule;
                    m_NextModule = null;
                }

                m_InterpolationTimer += Time.deltaTime;
            }

			if (!b_InterpolatingBetweenModules && m_CurrentModule != null)
			{
				transform.position = m_CurrentModule.GetPosition();
				transform.rotation = m_CurrentModule.GetRotation();
				
                if(b_FOVFromModules) Cam.fieldOfView = m_CurrentModule.GetFOV();
            }

			// Recorded before additive offsets, so blends and NonAdditivePosition leave them out.
			m_NonAdditivePosition = transform.position;
			m_NonAdditiveRotation = transform.rotation;

			UpdateAdditiveModules();
		}

        private void OnDrawGizmos()
        {
            // Draws only in play mode. While blending it draws a yellow line and spheres from the
            // blend start to the next module and a red sphere for the outgoing module; otherwise a
            // green sphere marks the current module.
            if (!Application.isPlaying) return;

            if (b_InterpolatingBetweenModules )
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(m_InterpolationStartPosition, m_NextModule.transform.position);

                Gizmos.DrawSphere(m_NextModule.transform.position, 1.5f);
                Gizmos.DrawSphere(m_InterpolationStartPosition, 1.5f);

                if (m_CurrentModule != null)
                {
                    Gizmos.color = Color.red;

                    
                    Gizmos.DrawSphere(m_CurrentModule.transform.position, 1);
                }
            }
            else if (m_CurrentModule != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(m_CurrentModule.transform.position, 1.5f);
            }

            
        }
    }
}
