// Stand-in for UnityEngine.EventSystems.EventSystem and BaseInputModule: the current event
// system keeps the selected GameObject (OnDeselect to the old one, OnSelect to the new one) and
// each frame runs the Process of its first active input module.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem()
        {
            Engine.ResetHooks += () => systems.Clear();
        }

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;
        private GameObject m_CurrentSelected;
        private BaseInputModule m_CurrentInputModule;
        private bool m_SelectionGuard;
        private BaseEventData m_DummyData;

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set
            {
                if (systems.Remove(value))
                {
                    systems.Insert(0, value);
                }
            }
        }

        public bool sendNavigationEvents
        {
            get { return m_sendNavigationEvents; }
            set { m_sendNavigationEvents = value; }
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

        public BaseInputModule currentInputModule
        {
            get { return m_CurrentInputModule; }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                {
                    return;
                }
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_DummyData == null)
            {
                m_DummyData = new BaseEventData(this);
            }
            m_DummyData.Reset();
            SetSelectedGameObject(selected, m_DummyData);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }
            systems.Remove(this);
            base.OnDisable();
        }

        // The first active module becomes current (a disabled current module stays current but
        // is not processed); a module is processed from the frame after it became current.
        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            BaseInputModule active = null;
            // This stub takes the first module whose IsActive is true, while Unity first calls
            // UpdateModule on every module and then chooses by IsModuleSupported and
            // ShouldActivateModule, which BaseInputModule here does not have.
            foreach (BaseInputModule module in GetComponents<BaseInputModule>())
            {
                if (module.IsActive())
                {
                    active = module;
                    break;
                }
            }
            if (active != null && active != m_CurrentInputModule)
            {
                if (m_CurrentInputModule != null)
                {
                    m_CurrentInputModule.DeactivateModule();
                }
                m_CurrentInputModule = active;
                active.ActivateModule();
                return;
            }
            if (m_CurrentInputModule != null && m_CurrentInputModule.IsActive())
            {
                m_CurrentInputModule.Process();
            }
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();

        public virtual void ActivateModule()
        {
        }

        public virtual void DeactivateModule()
        {
        }
    }
}
