// Stand-in for the engine's Behaviour (UnityEngine): a component that can be enabled and disabled
// (a script gets OnEnable/OnDisable when that changes while its object is active).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                World.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.IsLive; }
        }
    }
}
