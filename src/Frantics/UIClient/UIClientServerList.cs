/*
 * Keeps one button per discovered server in a scroll list. UpdateServers merges each discovery
 * result, matched by IP, into a list that only grows. It creates buttons for servers not yet shown
 * and greys out buttons whose IP is missing from the latest result. Clicking a button passes the
 * server's IPv4 form to the assigned ServerSelect. ClearList is the only way to drop servers and
 * buttons.
 */
using System.Collections.Generic;
using Frantics.Core;
using Frantics.Lobby;
using GalvoNor;
using LansaRex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UIClient
{
    public class UIClientServerList : BaseGameObject
    {
        [SerializeField] private GameObject m_ButtonPrefab;
        [SerializeField] private RectTransform m_Content;
        private ServerSelect m_ServerSelect;

        /// <summary>
        /// Keyed by the ServerInfo instance that created the button, but every lookup in this class
        /// walks the entries and compares IPs instead.
        /// </summary>
        private Dictionary<SCECompanionDiscoveryManager.ServerInfo, Button>
            m_IPButtonsDictionary = new Dictionary<SCECompanionDiscoveryManager.ServerInfo, Button>();

        /// <summary>
        /// Every server seen since the last ClearList, one entry per IP. The first ServerInfo seen
        /// for an IP is kept.
        /// </summary>
        private List<SCECompanionDiscoveryManager.ServerInfo> m_Servers =
            new List<SCECompanionDiscoveryManager.ServerInfo>();

        public ServerSelect ServerSelect
        {
            get
            {
                return m_ServerSelect;
            }
            set
            {
                m_ServerSelect = value;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            var scrollRect = GetComponentInChildren<ScrollRect>(true);
            // A value of 1 scrolls the list to the top each time it is shown.
            scrollRect.verticalNormalizedPosition = 1f;
        }

        public void UpdateServers(List<SCECompanionDiscoveryManager.ServerInfo> servers)
        {
            // Adds only IPs not yet known. Servers missing from this call stay in the list.
            for (int i = 0; i < servers.Count; i++)
            {
                if (m_Servers.Find((s) => s.IP == servers[i].IP) == null)
                {
                    m_Servers.Add(servers[i]);
                }
            }
            // Creates a button for each known server whose IP has none yet. The dictionary is
            // filled in SetupButton, so a second call with the same servers makes no new buttons.
            for (int i = 0; i < m_Servers.Count; i++)
            {
                bool exists = false;
                foreach (var kvp in m_IPButtonsDictionary)
                {
                    if (kvp.Key.IP == m_Servers[i].IP)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    GameObject button = Instantiate(m_ButtonPrefab);
                    button.transform.SetParent(m_Content);
                    button.transform.localScale = Vector3.one;
                    SetupButton(button.GetComponent<Button>(), m_Servers[i]);
                }
            }
            // A button stays clickable only if its IP is in the current call's list. A server that
            // drops out keeps its button, disabled, until it is reported again or ClearList runs.
            foreach (var kvp in m_IPButtonsDictionary)
            {
                string key = kvp.Key.IP;
                bool exists = false;
                for (int i = 0; i < servers.Count; i++)
                {
                    string serverIp = servers[i].IP;
                    if (key == serverIp)
                    {
                        exists = true;
                        break;
                    }
                }
                kvp.Value.interactable = exists;
            }
        }

        public void ClearList()
        {
            m_Servers.Clear();
            foreach (var kvp in m_IPButtonsDictionary)
            {
                kvp.Value.onClick.RemoveAllListeners();
                Destroy(kvp.Value.gameObject);
            }
            m_IPButtonsDictionary.Clear();
        }

        private void SetupButton(Button button, SCECompanionDiscoveryManager.ServerInfo serverInfo)
        {
            // Throws if this ServerInfo instance is already a key. UpdateServers avoids that by
            // checking IPs first.
            m_IPButtonsDictionary.Add(serverInfo, button);
            button.onClick.RemoveAllListeners();
            // The IP is converted to IPv4 form when the click happens, not when the button is
            // built.
            button.onClick.AddListener(() => OnButtonClick(ServerSelect.ReplaceToIPv4(serverInfo.IP)));
            TextMeshProUGUI buttonText = button.GetComponentInChildren<TextMeshProUGUI>();
            buttonText.SetNapText(serverInfo.Name);
        }

        private void OnButtonClick(string ip)
        {
            D.CoreLog("Clicked button with IP = " + ip, null);
            ServerSelect.SpecificIPButtonPressed(ip);
        }
    }
}
