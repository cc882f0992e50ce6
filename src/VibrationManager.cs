using GalvoNor;
using UnityEngine;

/// <summary>
/// Keeps the phone's view of the TV's state that decides whether vibrating makes sense: whether
/// the TV is paused and whether it runs in the background, as the TV reports them
/// (OnServerPauseChangedEvent, OnServerBackgroundStateChangedEvent). Lives on the phone's boot
/// object; if none is there, it is created on first use on its own object that survives scene
/// loads (it then knows only the reports that come after).
/// </summary>
public class VibrationManager : BaseGameObject
{
	#region Variables

	private static VibrationManager m_Instance = null;

	private bool m_IsServerPaused;
	private bool m_IsServerInBackground;

	#endregion // Variables

	#region Getters/Setters

	public static VibrationManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				var go = new GameObject("VibrationManager");
				DontDestroyOnLoad(go);
				m_Instance = go.AddComponent<VibrationManager>();
			}
			return m_Instance;
		}
	}

	public bool IsServerPaused
	{
		get { return m_IsServerPaused; }
	}

	public bool IsServerInBackground
	{
		get { return m_IsServerInBackground; }
	}

	#endregion // Getters/Setters

	#region MonoBehaviour

	protected override void Awake()
	{
		base.Awake();

		m_Instance = this;
		KNEvents.Instance.AddListener<OnServerPauseChangedEvent>(OnServerPauseChanged);
		KNEvents.Instance.AddListener<OnServerBackgroundStateChangedEvent>(OnServerBackgroundStateChanged);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		KNEvents.Instance.RemoveListener<OnServerPauseChangedEvent>(OnServerPauseChanged);
		KNEvents.Instance.RemoveListener<OnServerBackgroundStateChangedEvent>(OnServerBackgroundStateChanged);
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	#endregion // MonoBehaviour

	#region Event handlers

	private void OnServerPauseChanged(OnServerPauseChangedEvent e)
	{
		m_IsServerPaused = e.Paused;
	}

	private void OnServerBackgroundStateChanged(OnServerBackgroundStateChangedEvent e)
	{
		m_IsServerInBackground = e.InBackground;
	}

	#endregion // Event handlers
}
