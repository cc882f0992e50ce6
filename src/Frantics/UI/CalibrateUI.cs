/*
 * Hosts a CalibrationWidget instance and polls it every frame. Once the widget reports success, it
 * raises a calibration-complete event through KNEvents. The send-once flag is reset in OnEnable,
 * so the event can fire again each time the UI is re-enabled.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.UI
{
    public class CalibrateUI : ExtendedMonoBehaviour
    {
        [SerializeField]
        CalibrationWidget m_CalibrationWidgetPrefab;

        CalibrationWidget m_CalibrationWidget;

        bool m_DidSendEvent;

        protected override void Awake()
        {
            base.Awake();

            // The widget is created as a child in Awake, so it exists before Update runs.
            m_CalibrationWidget = Instantiate(m_CalibrationWidgetPrefab, transform);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            m_DidSendEvent = false;
        }

        void Update()
        {
            if (m_CalibrationWidget.UpdateCalibration())
            {
                if (!m_DidSendEvent)
                {
                    KNEvents.Instance.Raise(new OnCalibrationCompleteEvent(this.gameObject));
                    m_DidSendEvent = true;
                }
            }
        }

        public void SetCalibrationWidgetVibrateOnServerPaused(bool vibrateOnServerPaused)
        {
            // Covers a call that arrives before Awake has created the widget.
            if (m_CalibrationWidget != null)
            {
                m_CalibrationWidget.VibrateOnServerPaused = vibrateOnServerPaused;
            }
        }
    }
}
