/*
 * Listens for Notification_ActivationEvent and makes the handheld vibrate at most once per
 * one-second window. The first event vibrates and sets a flag, later events in the window are
 * absorbed, and Update clears the flag after one second has built up.
 */
using Frantics;
using GalvoNor;
using UnityEngine;

public class NotificationController : BaseGameObject
{
    private bool m_HaveReceiveNotification;
    private float m_Timer = 0;

    protected override void Start()
    {
        base.Start();

        KNEvents.Instance.AddListener<Notification_ActivationEvent>(ReceiveNotification);

        m_Timer = 0;
        m_HaveReceiveNotification = false;
    }

    private void ReceiveNotification(Notification_ActivationEvent activationEvent)
    {
        if (!m_HaveReceiveNotification)
        {
            ShowNotification();
        }
        // Events within the window neither vibrate nor restart the timer, so events at 0 s and 0.4
        // s give one vibration.
        m_HaveReceiveNotification = true;
    }

    private void ShowNotification()
    {
        Handheld.Vibrate();
    }


    private void Update()
    {
        if (m_HaveReceiveNotification)
        {
            m_Timer += Time.deltaTime;
            // After about one second of frame time the window closes, so an event at 1.2 s
            // vibrates again.
            if (m_Timer >= 1.0f)
            {
                m_HaveReceiveNotification = false;
                m_Timer = 0;
            }
        }
    }
}
