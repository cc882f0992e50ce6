/*
 * Camera for the secret scene. On Start it takes over the current module from a handed-off
 * previous scene. It then offers zoom steps onto the caller and onto the fox before and after the
 * call, each loading a module with its configured transition. Each zoom returns that duration so
 * callers can wait on it. Zooming on the caller adds the start additive module, and both fox zooms
 * remove it.
 */
using Frantics;
using Frantics.Core;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Secret
{
public class SecretCameraController : BaseGameCameraController, ISecretSceneContextInjector
{
	[SerializeField] BaseCameraModule m_ZoomOnFoxBeforeCallModule;

	[SerializeField] Transform m_ZoomOnCallerHolder;
	[SerializeField] BaseCameraModule m_ZoomOnCallerModule;
	[SerializeField] BaseCameraModule m_ZoomOnFoxAfterCallModule;

	[SerializeField] float m_ZoomOnFoxBeforeCallTransitionDuration = 2f;
	[SerializeField] float m_ZoomOnCallerTransitionDuration = 2f;
	[SerializeField] float m_ZoomOnFoxAfterCallTransitionDuration = 2f;

	public SecretSceneContext SecretSceneContext { get; set; }

	protected override void Awake()
	{
		base.Awake();
		this.Inject(gameObject);
	}

	protected override void Start()
	{
		base.Start();
		AdditiveHandOffInfo handOffInfo = FlowManager.Instance.HandOffActiveScene();

		if (handOffInfo != null)
		{
			// The handed-off module replaces the start module, so LoadStartModule later returns to
			// it.
			m_StartModule = handOffInfo.CameraController.NextOrCurrentModule;
			LoadModule(handOffInfo.CameraController.NextOrCurrentModule);
		}
	}

	[ContextMenu("LoadStartModule")]
	public void LoadStartModule(bool animated = false)
	{
		// Animated loads take 2 seconds; otherwise the switch is instant.
		LoadModule(m_StartModule, animated ? 2f : 0f);
	}

	public void SetCaller(Transform caller)
	{
		// Only the caller's x is taken; the holder keeps its own y and z.
		m_ZoomOnCallerHolder.position = new Vector3(caller.position.x, m_ZoomOnCallerHolder.position.y, m_ZoomOnCallerHolder.position.z);
	}

	public float ZoomInOnCaller()
	{
		// The start additive module is added here with a duration of -1f and removed by both fox
		// zooms.
		LoadAdditiveModule(m_StartAdditiveModule, -1f);
		LoadModule(m_ZoomOnCallerModule, m_ZoomOnCallerTransitionDuration);

		return m_ZoomOnCallerTransitionDuration;
	}

	public float ZoomInOnFoxBeforeCall()
	{
		RemoveAdditiveModule(m_StartAdditiveModule);
		LoadModule(m_ZoomOnFoxBeforeCallModule, m_ZoomOnFoxBeforeCallTransitionDuration, null);

		return m_ZoomOnFoxBeforeCallTransitionDuration;
	}

	[ContextMenu("LoadWalkOffModule")]
	public float ZoomInOnFoxAfterCall()
	{
		RemoveAdditiveModule(m_StartAdditiveModule);

		LoadModule(m_ZoomOnFoxAfterCallModule, m_ZoomOnFoxAfterCallTransitionDuration, null);

		// Handle blurry camera: Reset depth of field aperture for Phone call animation
		var settings = SecretSceneContext.CameraEffectsController.DepthOfFieldSettings;
		settings.aperture = 5.0f;
		// The changed settings are assigned back through the property after the aperture is set.
		SecretSceneContext.CameraEffectsController.DepthOfFieldSettings = settings;
		return m_ZoomOnFoxAfterCallTransitionDuration;
	}
}
}
