/*
 * Holds one chain link. It looks up its SpringJoint lazily and forwards color changes to its
 * player-color component.
 */
using UnityEngine;

using GalvoNor;

namespace Frantics.Heavy
{
    public class HeavyChainLink : BaseGameObject
    {
        private SpringJoint m_cachedSpringJoint;
        public SpringJoint cachedSpringJoint
        {
            get
            {
                // Looked up only while nothing is cached, so a joint added after spawning is found
                // on first access.
                if (m_cachedSpringJoint == null)
                {
                    m_cachedSpringJoint = GetComponent<SpringJoint>();
                }

                return m_cachedSpringJoint;
            }
        }

        public void SetColor(Color color)
        {
            GetComponent<HeavySetRenderersPlayerColor>().SetColor(color);
        }
    }
}
