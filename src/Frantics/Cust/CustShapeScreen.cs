/*
 * Counts shakes reported by the screen manager and swaps the uncrate panel for the shape panel
 * once three have arrived. The count survives leaving the screen and is cleared only on
 * disconnect.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Cust
{
    public class CustShapeScreen : MonoBehaviour, ICustClientScreen
    {
        [SerializeField]
        private bool m_IsNavigatable;

        [SerializeField]
        private RectTransform m_UncratePanel;
        [SerializeField]
        private RectTransform m_ShapePanel;

        private int m_ShakesPerformed = 0;

        [SerializeField]
        private bool m_ShowAvatarWidget;
        [SerializeField]
        private RectTransform m_WidgetPosition;

        public int ScreenIdx { get; set; }

        public CustScreenManager ScreenManager { get; set; }

        public bool IsNavigatable { get { return m_IsNavigatable; } }

        public bool ShowAvatarWidget
        {
            get { return m_ShowAvatarWidget; }
        }

        public RectTransform WidgetPosition
        {
            get { return m_WidgetPosition; }
        }

        private void Awake()
        {
            KNEvents.Instance.AddListener<BaseClientManager.ClientDisconnected>(OnDisconnected);
        }

        private void OnDisconnected(BaseClientManager.ClientDisconnected e)
        {
            m_ShakesPerformed = 0;
        }

        public void EnableScreen(bool enable)
        {
            this.gameObject.SetActive(enable);
            if (enable)
            {
                m_UncratePanel.gameObject.SetActive(true);
                m_ShapePanel.gameObject.SetActive(false);

                // Showing the screen turns shake detection on; hiding the screen leaves detection
                // as it is.
                ScreenManager.EnableShaking(true);

                // Applies the current count at once, so returning after three shakes shows the
                // shape panel directly.
                UpdateShakes();
            }
        }

        public void ShakePerformed()
        {
            m_ShakesPerformed++;

            UpdateShakes();
        }

        private void UpdateShakes()
        {
            // Three matches the manager's automatic timeout, which sends exactly three shakes.
            if(m_ShakesPerformed >= 3)
            {
                m_UncratePanel.gameObject.SetActive(false);
                m_ShapePanel.gameObject.SetActive(true);
            }
        }
    }
}
