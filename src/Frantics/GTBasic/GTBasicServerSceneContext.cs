/*
 * Server scene context for the GTBasic level. It reports the level name and exposes typed views of
 * inherited members (rules, game state, networking and player manager), plus the server UI found
 * among its children. Each of these is resolved on first access and kept in a field.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.GTBasic
{
    public class GTBasicServerSceneContext : ServerSceneContext
    {
        GTBasicRules m_GTBasicRules;
        GTBasicGameState m_SpecificGameState;
        GTBasicNetworking m_GTBasicNetworking;
        GTBasicPlayerManager m_SpecificPlayerManager;
        GTBasicServerUI m_SpecificServerUI;

        public override string LevelName
        {
            get
            {
                return "GTBasic";
            }
        }

        public GTBasicRules GTBasicRules
        {
            get
            {
                if (m_GTBasicRules == null)
                {
                    // Throws InvalidCastException if GameRules is another rules type. A null
                    // result is not kept, so the next access tries again.
                    m_GTBasicRules = (GTBasicRules)GameRules;
                }
                return m_GTBasicRules;
            }
        }
        public GTBasicGameState SpecificGameState
        {
            get
            {
                if (m_SpecificGameState == null)
                {
                    m_SpecificGameState = (GTBasicGameState)GameState;
                }
                return m_SpecificGameState;
            }
        }
        public GTBasicNetworking SpecificNetworking
        {
            get
            {
                if (m_GTBasicNetworking == null)
                {
                    m_GTBasicNetworking = (GTBasicNetworking)LevelNetworking;
                }
                return m_GTBasicNetworking;
            }
        }
        public GTBasicPlayerManager SpecificPlayerManager
        {
            get
            {
                if (m_SpecificPlayerManager == null)
                {
                    // Same lazy cast as the rules. SpecificGameState and SpecificNetworking work
                    // the same way.
                    m_SpecificPlayerManager = (GTBasicPlayerManager)PlayerManager;
                }
                return m_SpecificPlayerManager;
            }
        }
        public GTBasicServerUI SpecificServerUI
        {
            get
            {
                if (m_SpecificServerUI == null)
                {
                    // Searches this object and its children. With no result, the search repeats on
                    // every access.
                    m_SpecificServerUI = GetComponentInChildren<GTBasicServerUI>();
                }
                return m_SpecificServerUI;
            }
        }
    }
}
