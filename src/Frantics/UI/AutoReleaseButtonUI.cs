/*
 * Forces a pointer release on a UI element after it has been held for a set time. Awake adds
 * pointer-down and pointer-up entries to the required EventTrigger. A press schedules a synthetic
 * pointer-up after m_ReleaseTime seconds, and a real release cancels the pending call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Frantics.UI
{
    [RequireComponent(typeof(EventTrigger))]
    public class AutoReleaseButtonUI : MonoBehaviour
    {
        [SerializeField]
        float m_ReleaseTime;
        EventTrigger eventTrigger;

        void Awake()
        {
            eventTrigger = GetComponent<EventTrigger>();
            var buttonDown = new EventTrigger.Entry();
            buttonDown.eventID = EventTriggerType.PointerDown;
            buttonDown.callback = new EventTrigger.TriggerEvent();
            UnityEngine.Events.UnityAction<BaseEventData> buttonDownCallback = OnButtonDown;
            buttonDown.callback.AddListener(buttonDownCallback);
            eventTrigger.triggers.Add(buttonDown);

            var buttonUp = new EventTrigger.Entry();
            buttonUp.eventID = EventTriggerType.PointerUp;
            buttonUp.callback = new EventTrigger.TriggerEvent();
            UnityEngine.Events.UnityAction<BaseEventData> buttonUpCallback = CancelAutoReleaseButton;
            buttonUp.callback.AddListener(buttonUpCallback);
            eventTrigger.triggers.Add(buttonUp);
        }

        void OnButtonDown(BaseEventData eventData)
        {
            // Invoke is string-based, so renaming AutoReleaseButton would stop the release from
            // happening.
            Invoke("AutoReleaseButton", m_ReleaseTime);
        }

        void CancelAutoReleaseButton(BaseEventData eventData)
        {
            // Cancels every pending Invoke on this component, not only the auto-release.
            CancelInvoke();
        }

        void AutoReleaseButton()
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            // Sends pointerUp to this GameObject's handlers. The EventTrigger is one of them, so
            // it also runs the pointer-up entry added in Awake, which cancels invokes.
            ExecuteEvents.Execute(gameObject, data, ExecuteEvents.pointerUpHandler);
        }
    }
}
