using Frantics;
using GalvoNor;

/// <summary>
/// This class tracks the GameObject that it is attached to with Activation and Deactivation,
/// which sends off a notification when there is a transition when it was previously disabled.
/// </summary>
public class NotificationSender : ExtendedMonoBehaviour
{
    /// <summary>
    /// False at Awake, so the first enable does not notify. Only a re-enable after a disable does.
    /// </summary>
    private bool m_WasPreviouslyDisabled;

    protected override void Awake()
    {
        base.Awake();
        m_WasPreviouslyDisabled = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (m_WasPreviouslyDisabled)
        {
            SendNotification();
            // Cleared so that only the next disable and re-enable pair notifies again.
            m_WasPreviouslyDisabled = false;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_WasPreviouslyDisabled = true;
    }

    private void SendNotification()
    {
        KNEvents.Instance.Raise(new Notification_ActivationEvent()); 
    }
}

namespace Frantics
{

    public class Notification_ActivationEvent : KNBaseEvent
    {

    }

}
