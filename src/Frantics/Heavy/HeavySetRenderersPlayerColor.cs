/*
 * Tints a fixed list of renderers with one color through a shared MaterialPropertyBlock, so no
 * material is duplicated per renderer. Both the Awake path and each SetColor call run Initialize
 * lazily, which lets SetColor work even when it is called before this object's Awake has run; the
 * flag keeps the setup to a single run.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavySetRenderersPlayerColor : BaseGameObject
    {
        [SerializeField]
        [Tooltip("Name of the shader property that will be changed.")]
        private string m_ShaderColorPropertyName = "_Color";
        [SerializeField]
        [Tooltip("List of renderers that should be recolored according to the player they belong to.")]
        private Renderer[] m_PlayerColorRenderers = null;

        private bool m_Initialized = false;
        private MaterialPropertyBlock m_MaterialPropertyBlock;
        private int m_ColorPropertyID;

        protected override void Awake()
        {
            base.Awake();
            if (!m_Initialized)
                Initialize();
        }

        private void Initialize()
        {
            // Set first so a later Awake or SetColor skips the setup.
            m_Initialized = true;
            m_MaterialPropertyBlock = new MaterialPropertyBlock();
            // Resolved once from the serialized name; changing the name after initialization has
            // no effect.
            m_ColorPropertyID = Shader.PropertyToID(m_ShaderColorPropertyName);
        }

        public void SetColor(HeavyPlayer player)
        {
            if (!m_Initialized)
                Initialize();

            for (int i = 0; i < m_PlayerColorRenderers.Length; i++)
            {
                // Cleared each time so only the color property is carried into the renderer's
                // block.
                m_MaterialPropertyBlock.Clear();
                m_MaterialPropertyBlock.SetColor(m_ColorPropertyID, player.PlayerData.AvatarColor);
                m_PlayerColorRenderers[i].SetPropertyBlock(m_MaterialPropertyBlock);
            }
        }

        public void SetColor(Color color)
        {
            if (!m_Initialized)
                Initialize();

            for (int i = 0; i < m_PlayerColorRenderers.Length; i++)
            {
                m_MaterialPropertyBlock.Clear();
                m_MaterialPropertyBlock.SetColor(m_ColorPropertyID, color);
                m_PlayerColorRenderers[i].SetPropertyBlock(m_MaterialPropertyBlock);
            }
        }
    }
}
