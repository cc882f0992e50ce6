/*
 * Client scene context for the GTBasic level. It exposes typed views of members it inherits, each
 * fetched on first access and kept in a field.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.GTBasic
{
    public class GTBasicClientSceneContext : ClientSceneContext
    {
        GTBasicRules m_GTBasicRules;
        GTBasicNetworking m_GTBasicNetworking;
        GTBasicClientUI m_SpecificClientUI;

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
                // The cast throws InvalidCastException if GameRules holds another rules type. A
                // null GameRules leaves the field null, so the cast is tried again on the next
                // access.
                if (m_GTBasicRules == null)
                {
                    m_GTBasicRules = (GTBasicRules)GameRules;
                }
                return m_GTBasicRules;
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
        public GTBasicClientUI SpecificClientUI
        {
            get
            {
                if (m_SpecificClientUI == null)
                {
                    // Searches this object and its children. A null result is not kept, so each
                    // later access searches again.
                    m_SpecificClientUI = GetComponentInChildren<GTBasicClientUI>();
                }
                return m_SpecificClientUI;
            }
        }
    }
}
