// Stand-in for the Android Wi-Fi binder AndroidNetworkBinder (LansaRex.Android): a component that on a phone binds the
// app's sockets to Wi-Fi and holds a Wi-Fi lock. There is no phone radio here: it keeps whether the lock is held.
using UnityEngine;

namespace LansaRex.Android
{
    public class AndroidNetworkBinder : MonoBehaviour
    {
        private bool m_WifiLocked;

        public void SetWifiLock(bool locked)
        {
            m_WifiLocked = locked;
        }
    }
}
