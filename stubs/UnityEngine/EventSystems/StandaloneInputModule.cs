// Stand-in for the engine's StandaloneInputModule (UnityEngine.EventSystems): keyboard/pad navigation from the Input axes and buttons; the pointer finds no targets (no raycasters).
namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : PointerInputModule
    {
        private float m_PrevActionTime;
        private Vector2 m_LastMoveVector;
        private int m_ConsecutiveMoveCount;

        [SerializeField]
        private string m_HorizontalAxis = "Horizontal";

        [SerializeField]
        private string m_VerticalAxis = "Vertical";

        [SerializeField]
        private string m_SubmitButton = "Submit";

        [SerializeField]
        private string m_CancelButton = "Cancel";

        [SerializeField]
        private float m_InputActionsPerSecond = 10;

        [SerializeField]
        private float m_RepeatDelay = 0.5f;

        public float inputActionsPerSecond
        {
            get { return m_InputActionsPerSecond; }
            set { m_InputActionsPerSecond = value; }
        }

        public float repeatDelay
        {
            get { return m_RepeatDelay; }
            set { m_RepeatDelay = value; }
        }

        public string submitButton
        {
            get { return m_SubmitButton; }
            set { m_SubmitButton = value; }
        }

        public string cancelButton
        {
            get { return m_CancelButton; }
            set { m_CancelButton = value; }
        }

        public override bool IsModuleSupported()
        {
            return true;
        }

        public override bool ShouldActivateModule()
        {
            // Unlike Unity, which activates this module only when a navigation axis, the submit or
            // cancel button or the mouse is in use, or when it is forced active, this stub
            // activates it whenever the base class allows.
            return base.ShouldActivateModule();
        }

        /// <summary>Selects the current selection again, or the event system's first selected object.</summary>
        public override void ActivateModule()
        {
            base.ActivateModule();

            GameObject toSelect = eventSystem.currentSelectedGameObject;
            if (toSelect == null)
            {
                toSelect = eventSystem.firstSelectedGameObject;
            }

            eventSystem.SetSelectedGameObject(toSelect, GetBaseEventData());
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            ClearSelection();
        }

        public override void Process()
        {
            bool usedEvent = SendUpdateEventToSelectedObject();

            if (eventSystem.sendNavigationEvents)
            {
                if (!usedEvent)
                {
                    usedEvent |= SendMoveEventToSelectedObject();
                }

                if (!usedEvent)
                {
                    SendSubmitEventToSelectedObject();
                }
            }

            // Touches are never processed here; Unity's module handles touch input before it falls
            // back to the mouse.
            ProcessMouseEvent();
        }

        /// <summary>Submit and cancel buttons pressed this frame go to the selected object.</summary>
        protected bool SendSubmitEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null)
            {
                return false;
            }

            BaseEventData data = GetBaseEventData();
            if (Input.GetButtonDown(m_SubmitButton))
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            }

            if (Input.GetButtonDown(m_CancelButton))
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
            }
            return data.used;
        }

        /// <summary>A move along the axes goes to the selected object, repeated after repeatDelay, then inputActionsPerSecond times a second.</summary>
        protected bool SendMoveEventToSelectedObject()
        {
            float time = Time.realtimeSinceStartup;

            // This stub reads the smoothed Input.GetAxis values, while Unity's module reads the
            // raw axes (GetAxisRaw) for navigation.
            Vector2 movement = new Vector2(Input.GetAxis(m_HorizontalAxis), Input.GetAxis(m_VerticalAxis));
            if (Mathf.Approximately(movement.x, 0f) && Mathf.Approximately(movement.y, 0f))
            {
                m_ConsecutiveMoveCount = 0;
                return false;
            }

            bool similarDir = movement.x * m_LastMoveVector.x + movement.y * m_LastMoveVector.y > 0;
            bool allow;
            if (similarDir && m_ConsecutiveMoveCount == 1)
            {
                allow = time > m_PrevActionTime + m_RepeatDelay;
            }
            else
            {
                allow = !similarDir || time > m_PrevActionTime + 1f / m_InputActionsPerSecond;
            }

            if (!allow)
            {
                return false;
            }

            AxisEventData axisEventData = GetAxisEventData(movement.x, movement.y, 0.6f);
            if (axisEventData.moveDir != MoveDirection.None)
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);
                if (!similarDir)
                {
                    m_ConsecutiveMoveCount = 0;
                }
                m_ConsecutiveMoveCount++;
                m_PrevActionTime = time;
                m_LastMoveVector = movement;
            }
            else
            {
                m_ConsecutiveMoveCount = 0;
            }

            return axisEventData.used;
        }

        protected bool SendUpdateEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null)
            {
                return false;
            }

            BaseEventData data = GetBaseEventData();
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
            return data.used;
        }

        protected void ProcessMouseEvent()
        {
            ProcessMouseEvent(0);
        }

        /// <summary>
        /// The stand-in has no raycasters, so the mouse is over nothing and no pointer event is sent.
        /// Pointer events reach objects only when the host sends them (ExecuteEvents.Execute).
        /// </summary>
        protected void ProcessMouseEvent(int id)
        {
        }
    }
}
