/*
 * Server scene context for the Secret level that exposes the shared rules, networking and server
 * UI as their Secret-specific types. Each property resolves on first access and caches the result,
 * trying again on later accesses while the result is still null.
 */
using Frantics.Core;

namespace Frantics.Secret
{
    public class SecretSceneContext : ServerSceneContext
    {
        public override string LevelName { get { return "Secret"; } }

        private SecretRules m_SecretRules;
        public SecretRules SecretRules
        {
            get
            {
                if( m_SecretRules == null )
                {
                    // The explicit cast throws InvalidCastException if the assigned rules are not
                    // SecretRules.
                    m_SecretRules = (SecretRules) GameRules;
                };

                return m_SecretRules;
            }
        }

        private SecretNetworking m_SecretNetworking;
        public SecretNetworking Networking
        {
            get
            {
                if( m_SecretNetworking == null )
                {
                    m_SecretNetworking = (SecretNetworking) LevelNetworking;
                };

                return m_SecretNetworking;
            }
        }

        private SecretServerUI m_SecretServerUI;
        public SecretServerUI SecretServerUI
        {
            get
            {
                if( m_SecretServerUI == null )
                {
                    // Searches this object and its children, and returns null if none is found.
                    m_SecretServerUI = GetComponentInChildren<SecretServerUI>();
                };

                return m_SecretServerUI;
            }
        }
    }
}
