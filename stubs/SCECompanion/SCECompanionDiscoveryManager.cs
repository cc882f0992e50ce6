// Stand-in for the companion-app discovery SCECompanionDiscoveryManager (LansaRex): the real one listens for the consoles
// that announce themselves on the local network. Here the only TV is the one started on this machine: while discovery
// runs it reports one server at LocalServerAddress (loopback unless the host sets another address).
using System.Collections.Generic;
using System.Net;

namespace LansaRex
{
    public class SCECompanionDiscoveryManager
    {
        /// <summary>One host found on the network.</summary>
        public class ServerInfo
        {
            public string IP;
            public string Name;
        }

        /// <summary>The address the local TV is reported at (a setting; loopback by default).</summary>
        public static string LocalServerAddress = IPAddress.Loopback.ToString();

        /// <summary>The name the local TV is reported with.</summary>
        public static string LocalServerName = System.Environment.MachineName;

        private bool m_IsSearching;

        public bool IsSearching
        {
            get { return m_IsSearching; }
        }

        public void StartDiscovery()
        {
            m_IsSearching = true;
        }

        public void StopDiscovery()
        {
            m_IsSearching = false;
        }

        /// <summary>The servers found so far: the local TV while searching, nothing otherwise. A new list each call.</summary>
        public List<ServerInfo> GetServers()
        {
            var servers = new List<ServerInfo>();
            if (m_IsSearching)
            {
                servers.Add(new ServerInfo { IP = LocalServerAddress, Name = LocalServerName });
            }
            return servers;
        }
    }
}
