/*
 * Shows a disconnection screen and a timed notification bar. ShowDisconnected is called from
 * outside and opens the main panel with a disconnected message. Update watches
 * Application.internetReachability. When it changes from NotReachable to any reachable state,
 * Update shows the reconnected bar and closes both panels. Any bar message hides itself after 3
 * seconds.
 */
using GalvoNor;
using TMPro;
using UnityEngine;

public class UIClientWiFiDisconnection : BaseGameObject
{
	[Header("Panels")]
	[SerializeField]
	private GameObject m_MainPanel = null;
	[SerializeField]
	private GameObject m_HelpPanel = null;

	[Header("Top Bar")]
	[SerializeField]
	private GameObject m_TopBar = null;
	[SerializeField]
	private Animator m_TopBarAnimator = null;
	[SerializeField]
	private TMP_Text m_TopBarText = null;
	private bool m_TopBarShowing = false;
	private float m_TimeSinceTopBarShown = 0f;

	/// <summary>
	/// Recorded in Awake and refreshed every Update, so a reconnect is detected on the first frame
	/// reachability leaves NotReachable.
	/// </summary>
	private NetworkReachability m_PreviousNetworkReachability;


	protected override void Awake() {
		base.Awake();
		m_PreviousNetworkReachability = Application.internetReachability;
	}

	[ContextMenu("Show disconnected")]
	public void ShowDisconnected()
	{
		D.NetLog("\n\nNo wifi connection", null);
		cachedGameObject.SetActive(true);
		m_MainPanel.SetActive(true);
		m_HelpPanel.SetActive(false);

		ShowTopBar("GEN_Client_DisconnectedNotification".NapLocalized());
	}

	[ContextMenu("Show connected")]
	public void ShowConnected()
	{
	    // If the object was inactive, it is turned on with both panels hidden, so only the top bar
	    // appears.
	    if (!cachedGameObject.activeInHierarchy)
	    {
	        cachedGameObject.SetActive(true);
	        m_MainPanel.SetActive(false);
	        m_HelpPanel.SetActive(false);
	    }

	    ShowTopBar("GEN_Client_ReconnectedNotification".NapLocalized());
	}

	public void ShowTopBar(string message)
	{
		m_TopBar.SetActive(true);
		m_TopBarText.SetNapText(message);
		m_TopBarAnimator.SetBool("ShowTopBar", true);
		// The timer resets on every message, so a new message gets the full 3 seconds.
		m_TimeSinceTopBarShown = 0f;
		m_TopBarShowing = true;
	}

	private void HideTopBar()
	{
		m_TopBarAnimator.SetBool("ShowTopBar", false);
		m_TopBarShowing = false;
	}

	void Update()
	{
		if (m_TopBarShowing)
		{
			m_TimeSinceTopBarShown += Time.deltaTime;
			if (m_TimeSinceTopBarShown > 3f)
			{
				HideTopBar();
			}
		}
		if(Application.internetReachability != NetworkReachability.NotReachable && m_PreviousNetworkReachability == NetworkReachability.NotReachable)
		{
			ShowConnected();
			// Panels are closed here even when ShowConnected found the object already active.
			m_MainPanel.SetActive(false);
			m_HelpPanel.SetActive(false);
		}
		m_PreviousNetworkReachability = Application.internetReachability;
	}
}
