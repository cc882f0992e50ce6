/*
 * Tints renderers with a player's avatar colour when SetPlayer is called. The targets are the
 * listed renderers if any are set; otherwise all renderers under this object, inactive ones
 * included, or just the one on this object. Each target is tinted through MaterialPropertyChanger,
 * or by editing chosen material slots directly.
 */
using UnityEngine;
using System.Collections.Generic;
using Frantics.UI;
using Frantics.Core;

namespace Frantics.Avatars
{
    public class PlayerColoredRenderer : MonoBehaviour, IPlayerColored
    {
        [SerializeField]
        private Renderer[] m_specificComponents;
        /// <summary>
        /// Used only when m_OnlyColorFirstMaterial is false; indexes outside a renderer's material
        /// count are logged and skipped.
        /// </summary>
        [SerializeField]
        private List<int> m_MaterialIndexesToColor;
        [SerializeField]
        [Tooltip("Specify tint/color name if using custom shader (otherwise leave blank)")]
        private string m_ColorName;
        [SerializeField]
        private Color m_defaultColor = Color.white;
        [SerializeField]
        private bool b_AffectChildren = true;
        /// <summary>
        /// When true, m_MaterialIndexesToColor is ignored and the change goes to
        /// MaterialPropertyChanger, using the property named m_ColorName or _Color if that name is
        /// blank.
        /// </summary>
        [SerializeField]
        private bool m_OnlyColorFirstMaterial = true;

        public void SetPlayer(Frantics.Core.PlayerData player)
        {
            SetColor(player.AvatarColor);
        }

        void SetColor(Color color)
        {
            if (m_specificComponents == null || m_specificComponents.Length == 0)
            {
                if (b_AffectChildren)
                {
                    foreach (Renderer rend in this.GetComponentsInChildren<Renderer>(true))
                    {
                        ColorRendererMaterial(rend, color);
                    }
                }
                else
                {
                    Renderer rend = this.GetComponent<Renderer>();
                    ColorRendererMaterial(rend, color);
                }
            }
            else
            {
                foreach (Renderer rend in m_specificComponents)
                {
                    ColorRendererMaterial(rend, color);
                }
            }
        }

        void ColorRendererMaterial(Renderer rend, Color color)
        {
            if (m_OnlyColorFirstMaterial)
            {
                if (string.IsNullOrEmpty(m_ColorName))
                {
                    MaterialPropertyChanger.Instance.SetColor(rend, "_Color", color);
                }
                else
                {
                    MaterialPropertyChanger.Instance.SetColor(rend, m_ColorName, color);
                }
            }
            else
            {
                // Each rend.materials read returns the renderer's own material instances, so edits
                // stay on this renderer. For example, with two materials and indexes 0 and 2, slot
                // 0 is tinted and index 2 is logged and skipped.
                foreach (int i in m_MaterialIndexesToColor)
                {
                    if (i < 0 || i >= rend.materials.Length)
                    {
                        D.CoreError("Not valid idx!");
                        continue;
                    }

                    if (string.IsNullOrEmpty(m_ColorName))
                    {
                        rend.materials[i].color = color;
                    }
                    else
                    {
                        rend.materials[i].SetColor(m_ColorName, color);
                    }
                }
            }
        }
    }
}
