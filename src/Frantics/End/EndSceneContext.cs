/*
 * Server scene context for the level named End. EndRules and Networking cast the base GameRules
 * and LevelNetworking to their end-scene types on first use and cache the result; a cast throws if
 * the base object is of another type.
 */
using Frantics.Core;

namespace Frantics.End
{
    public class EndSceneContext : ServerSceneContext
    {
        public override string LevelName { get { return "End"; } }

        EndRules m_EndRules;
        public EndRules EndRules
        {
            get
            {
                if(m_EndRules == null)
                {
                    m_EndRules = (EndRules)GameRules;
                }
                return m_EndRules;
            }
        }

     

        EndNetworking m_EndNetworking;
        public EndNetworking Networking
        {
            get
            {
                if (m_EndNetworking == null)
                {
                    m_EndNetworking = (EndNetworking)LevelNetworking;
                }
                return m_EndNetworking;
            }
        }


        
    }
}
