/*
 * Describes a boost-item vehicle part: a serialized type, a default flag and a display name, plus
 * a cached Rigidbody2D and a visuals transform. Initialize stores the owning player and the scene
 * context, which stay null until it is called. It is virtual, so subclasses can add their own
 * setup.
 */
using System;
using GalvoNor;
using UnityEngine;
using Frantics.Particles;
using Random = UnityEngine.Random;

namespace Frantics.Hot
{
    public class HotVehicleBoostItem : BaseGameObject, IHotVehiclePart
    {
        [Serializable]
        public enum BoostItemType : byte
        {
            DEFAULT,
            POINTY_HAT
        }

        [SerializeField]
        private bool m_IsDefault;
        public bool IsDefault => m_IsDefault;

        [SerializeField]
        private BoostItemType m_Type;
        public BoostItemType Type => m_Type;

        [SerializeField]
        private string m_DisplayName;
        public string DisplayName => m_DisplayName;

        public HotVehiclePartType PartType => HotVehiclePartType.BOOST_ITEM;

        public Transform Transform => transform;

        private Rigidbody2D m_Body;
        public Rigidbody2D Body
        {
            get
            {
                // Fetched on first access; Unity's null check is also true for a destroyed
                // component, so it is fetched again then.
                if (m_Body == null)
                {
                    m_Body = GetComponent<Rigidbody2D>();
                }

                return m_Body;
            }
        }

        [SerializeField]
        private Transform m_Visuals;
        public Transform Visuals => m_Visuals;

        private HotPlayer m_Player;
        public HotPlayer Player => m_Player;

        private HotSceneContext m_SceneContext;
        public HotSceneContext SceneContext => m_SceneContext;

        public virtual void Initialize(HotPlayer player, HotSceneContext sceneContext)
        {
            m_Player = player;
            m_SceneContext = sceneContext;
        }
    }
}
