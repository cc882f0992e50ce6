/*
 * Colours Graphic components of type T with one of a player's colours, chosen by the serialized
 * PlayerColorType. SetPlayer picks the colour, and SetColor applies it to an explicit component
 * list. When that list is empty, SetColor instead colours every T in the children, inactive ones
 * included, or only the T on this object.
 */
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UI
{
    public class PlayerColoredBase<T> : MonoBehaviour, IPlayerColored where T : Graphic
    {
        [SerializeField]
        T[] m_specificComponents;
        [SerializeField]
        PlayerColorType m_ColorType;
        [SerializeField]
        Color m_defaultColor = Color.white;
        [SerializeField]
        bool b_AffectChildren = true;

        public void SetPlayer(PlayerData player)
        {
            // m_defaultColor is kept when m_ColorType matches none of the three cases.
            Color targetColor = m_defaultColor;
            switch (m_ColorType)
            {
                case PlayerColorType.AvatarColor:
                    targetColor = player.AvatarColor;
                    break;
                case PlayerColorType.UIPrimaryColor:
                    targetColor = player.UIColor;
                    break;
                case PlayerColorType.UISecondaryColor:
                    targetColor = player.UISecondaryColor;
                    break;
            }
            
            SetColor(targetColor);
        }

        void SetColor(Color color)
        {
            if (m_specificComponents == null || m_specificComponents.Length == 0)
            {
                if (b_AffectChildren)
                {
                    // Passing true includes inactive children, so hidden graphics are coloured as
                    // well.
                    foreach (var comp in GetComponentsInChildren<T>(true))
                    {
                        comp.color = color;
                    }
                }
                else
                {
                    // Needs a T on this same GameObject; with none, comp is null and the
                    // assignment throws.
                    var comp = GetComponent<T>();
                    comp.color = color;
                }
            }
            else
            {
                foreach (var comp in m_specificComponents)
                {
                    // Null entries are reported through D.UIError and skipped, and the remaining
                    // components are still coloured.
                    if (comp == null)
                    {
                        D.UIError("PlayerColoredBase on " + gameObject + " has missing specificComponent!", gameObject);
                    }
                    else
                    {
                        comp.color = color;
                    }
                }
            }
        }
    }
}
