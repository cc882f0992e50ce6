// Stand-in for the engine's EventSystem (UnityEngine.EventSystems): the current selection and the input module; current is the last enabled one.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        [SerializeField]
        private GameObject m_FirstSelected;

        [SerializeField]
        private bool m_sendNavigationEvents = true;

        private GameObject m_CurrentSelected;
        private BaseInputModule m_CurrentInputModule;
        private bool m_SelectionGuard;
        private BaseEventData m_DummyData;

        /// <summary>
        /// Unity keeps the current system at the front of its list, so there the first enabled one
        /// stays current, and assigning an unknown system logs an error instead of being ignored.
        /// </summary>
        public static EventSystem current
        {
            get { return m_EventSystems.Count > 0 ? m_EventSystems[m_EventSystems.Count - 1] : null; }
            set
            {
                int index = m_EventSystems.IndexOf(value);
                if (index >= 0)
                {
                    m_EventSystems.RemoveAt(index);
                    m_EventSystems.Add(value);
                }
            }
        }

        public bool sendNavigationEvents
        {
            get { return m_sendNavigationEvents; }
            set { m_sendNavigationEvents = value; }
        }

        public BaseInputModule currentInputModule
        {
            get { return m_CurrentInputModule; }
        }

        public GameObject firstSelectedGameObject
        {
            get { return m_FirstSelected; }
            set { m_FirstSelected = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        private BaseEventData baseEventDataCache
        {
            get
            {
                if (m_DummyData == null)
                {
                    m_DummyData = new BaseEventData(this);
                }
                return m_DummyData;
            }
        }

        /// <summary>
        /// Deselects the old object (its IDeselectHandler components are called), then selects the new one
        /// (its ISelectHandler components are called). Selecting from inside a select callback is refused.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }

            m_SelectionGuard = true;
            if (selected == m_CurrentSelected)
            {
                m_SelectionGuard = false;
                return;
            }

            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, baseEventDataCache);
        }

        /// <summary>No raycasters exist in the stand-in, so the pointer is never over a UI object.</summary>
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }

            m_EventSystems.Remove(this);
            base.OnDisable();
        }

        /// <summary>As the engine: only the current event system runs; its first active module is activated and processed.</summary>
        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }

            BaseInputModule[] modules = GetComponents<BaseInputModule>();
            foreach (BaseInputModule module in modules)
            {
                if (module != null && module.IsActive())
                {
                    module.UpdateModule();
                }
            }

            BaseInputModule active = null;
            foreach (BaseInputModule module in modules)
            {
                // Chosen by IsActive and IsModuleSupported, so an override of ShouldActivateModule
                // has no effect here; Unity picks by IsModuleSupported and ShouldActivateModule.
                if (module != null && module.IsActive() && module.IsModuleSupported())
                {
                    active = module;
                    break;
                }
            }

            // A null choice deactivates the old module, and a new one is processed on the frame it
            // is activated; Unity falls back to the first supported module and skips Process on a
            // frame where the module changes.
            if (active != m_CurrentInputModule)
            {
                ChangeEventModule(active);
            }

            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.Process();
            }
        }

        private void ChangeEventModule(BaseInputModule module)
        {
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
            }

            if (module != null)
            {
                module.ActivateModule();
            }
            m_CurrentInputModule = module;
        }

        public override string ToString()
        {
            return "Selected: " + currentSelectedGameObject;
        }
    }
}
