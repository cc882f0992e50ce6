using System.Net;
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using LansaRex;
using UnityEngine;

namespace Frantics.Lobby
{
    /// <summary>
    /// The phone's join screen: while it is shown it looks for TVs on the network, lists them in
    /// its server list (refreshed every m_RefreshInterval seconds of real time) and joins the one
    /// the player presses. Discovery stops when the screen hides or a join starts.
    /// </summary>
    public class ServerSelect : BaseGameObject
    {
        #region Variables

        [SerializeField] private UIClientServerList m_ServerList;
        [SerializeField] private float m_RefreshInterval = 1f;

        private SCECompanionDiscoveryManager m_Discovery = new SCECompanionDiscoveryManager();
        private float m_NextRefreshTime;
        private bool m_IsConnecting;

        #endregion // Variables

        #region Getters/Setters

        #endregion // Getters/Setters

        #region MonoBehaviour

        protected override void OnEnable()
        {
            base.OnEnable();

            m_IsConnecting = false;
            if (m_ServerList != null)
            {
                m_ServerList.ServerSelect = this;
                m_ServerList.ClearList();
            }
            m_Discovery.StartDiscovery();
            // The first refresh comes on the next Update.
            m_NextRefreshTime = 0f;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            m_Discovery.StopDiscovery();
        }

        void Update()
        {
            if (m_IsConnecting || !m_Discovery.IsSearching)
            {
                return;
            }

            if (Time.realtimeSinceStartup >= m_NextRefreshTime)
            {
                m_NextRefreshTime = Time.realtimeSinceStartup + m_RefreshInterval;
                RefreshServers();
            }
        }

        #endregion // MonoBehaviour

        #region Methods

        /// <summary>
        /// Hands the hosts found so far to the list, which adds the new ones and greys out those
        /// that are no longer reported.
        /// </summary>
        public void RefreshServers()
        {
            if (m_ServerList != null)
            {
                m_ServerList.UpdateServers(m_Discovery.GetServers());
            }
        }

        /// <summary>
        /// Discovery can report an IPv4 host as an IPv6-mapped address ("::ffff:192.168.0.2");
        /// that is turned back into its IPv4 form. Any other text is returned as it was.
        /// </summary>
        public static string ReplaceToIPv4(string ip)
        {
            IPAddress address;
            if (!string.IsNullOrEmpty(ip) && IPAddress.TryParse(ip, out address) && address.IsIPv4MappedToIPv6)
            {
                return address.MapToIPv4().ToString();
            }
            return ip;
        }

        /// <summary>
        /// Joins the TV at this address: discovery stops and the network manager connects to it.
        /// </summary>
        public void SpecificIPButtonPressed(string ip)
        {
            D.NetLog("ServerSelect: joining " + ip);

            m_IsConnecting = true;
            m_Discovery.StopDiscovery();

            MyNetworkManager.Instance.ConnectToServer(ip);
        }

        #endregion // Methods
    }
}
