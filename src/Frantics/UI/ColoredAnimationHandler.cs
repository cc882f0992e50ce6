/*
 * Tints a UI Graphic toward m_TintColor by a blend value, in edit mode as well as at runtime.
 * Update applies Color.Lerp from the colour captured in Awake, and only when m_ColorValue has
 * changed since the last application. The dirty callbacks registered on the Graphic only log.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Graphic))]
    public class ColoredAnimationHandler : MonoBehaviour
    {
        [SerializeField]
        Color m_TintColor = Color.white;
        [SerializeField]
        [HideInInspector]
        float m_ColorValue = 0.0f;

        /// <summary>
        /// Starts at 0, so a blend value of 0 is not applied until the value first changes.
        /// </summary>
        float m_LastColorValue;
        Color m_CurrentColor = Color.magenta;

        Graphic m_Graphic;

        void Awake()
        {
            m_Graphic = GetComponent<Graphic>();
            m_Graphic.RegisterDirtyLayoutCallback(OnDirtyLayout);
            m_Graphic.RegisterDirtyMaterialCallback(OnDirtyMaterial);
            // Base colour for the blend, taken from the Graphic when the component wakes.
            m_CurrentColor = m_Graphic.color;
        }

        void OnDestroy()
        {
            // Removes the same two callbacks that Awake added.
            m_Graphic.UnregisterDirtyLayoutCallback(OnDirtyLayout);
            m_Graphic.UnregisterDirtyMaterialCallback(OnDirtyMaterial);
        }

        void OnDirtyMaterial()
        {
            D.CoreLog.Invoke("OnDirtyMaterial - color: " + m_Graphic.color + ", m_ColorValue: " + m_ColorValue, gameObject);
        }

        void OnDirtyVertices()
        {
            D.CoreLog.Invoke("OnDirtyVertices - color: " + m_Graphic.color + ", m_ColorValue: " + m_ColorValue, gameObject);
            m_CurrentColor = m_Graphic.color;
        }

        void OnDirtyLayout()
        {
            D.CoreLog.Invoke("OnDirtyLayout - color: " + m_Graphic.color + ", m_ColorValue: " + m_ColorValue, gameObject);
        }

        void Update()
        {
            if (m_LastColorValue == m_ColorValue)
                return;
                
            m_Graphic.color = Color.Lerp(m_CurrentColor, m_TintColor, m_ColorValue);
            m_LastColorValue = m_ColorValue;
        }
    }
}
