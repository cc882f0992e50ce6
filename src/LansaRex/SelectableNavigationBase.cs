/*
 * Switches UI navigation on and off for all Selectables under this object. Awake records the
 * Canvas sort order and snapshots each child's Navigation. DisableNavigation remembers which child
 * was selected, restores the sort order and sets every child's navigation mode to None.
 * EnableNavigation raises the canvas above all others, restores the snapshots and reselects the
 * remembered or first child. m_IsEnabled starts false, so the first call that does anything is
 * EnableNavigation, and repeated calls in the same direction return early.
 */
using System.Collections.Generic;
using System.Linq;
using GalvoNor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LansaRex
{
	public class SelectableNavigationBase : BaseGameObject, ISelectableNavigation
	{
		protected List<Selectable> m_ChildSelectables = new List<Selectable>();
		protected GameObject m_LastSelected;
		protected Canvas m_Canvas;
		protected int m_CanvasOriginalSortOrder;

		/// <summary>
		/// Navigation settings captured by RefreshNavigation, keyed by selectable; entries are
		/// updated but never removed.
		/// </summary>
		protected Dictionary<Selectable, Navigation> m_Navigations = new Dictionary<Selectable, Navigation>();
        [SerializeField]
        protected bool m_RefreshNavigationOnDisable = true; //Other controllers refresh its navigation (due to enabling them or repositioning them)
		protected bool m_IsEnabled;
		protected bool m_HandleSelection = true;
		protected bool m_HandleVisibility = true;

		protected override void Awake()
		{
			base.Awake();
			m_Canvas = GetComponent<Canvas>();
			if (m_Canvas)
			{
				m_CanvasOriginalSortOrder = m_Canvas.sortingOrder;
			}
			RefreshNavigation();
		}

		/// <summary>
		/// Assumes a Canvas on this GameObject, as looked up in Awake.
		/// </summary>
		public virtual bool IsVisible { get { return m_Canvas.isActiveAndEnabled; } }

		public virtual void DisableNavigation()
		{
			if (!m_IsEnabled)
			{
				return;
			}

			m_IsEnabled = false;
            if (m_Canvas && m_HandleVisibility)
            {
                m_Canvas.sortingOrder = m_CanvasOriginalSortOrder;
            }
            
            // Refreshing before the modes are set to None captures the working navigation; a
            // refresh after that loop would save None, and EnableNavigation would then restore
            // None.
            if (m_RefreshNavigationOnDisable)
            {
                RefreshNavigation();
            }

			if (m_ChildSelectables.Count == 0)
			{
				return;
			}

			// Only a selection that is one of this object's children is remembered.
			if (m_HandleSelection && EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
			{
				var current = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
				if (m_ChildSelectables.Contains(current))
				{
					m_LastSelected = current.gameObject;
				}
			}

			foreach (var selectable in m_ChildSelectables)
			{
				if (selectable == null)
				{
					continue;
				}
				// Navigation is a struct, so changing mode here leaves the stored snapshot intact
				// for EnableNavigation.
				Navigation nav = m_Navigations[selectable];
				nav.mode = Navigation.Mode.None;
				selectable.navigation = nav;
			}
		}

		public virtual void EnableNavigation()
		{
			if (m_IsEnabled)
			{
				return;
			}

			m_IsEnabled = true;
			//Keep Canvas on top always, final button should be visible
			if (m_Canvas && m_HandleVisibility)
			{
				// Every canvas counts, this one included, so each enable places it one above the
				// current highest order; for example, a highest order of 5 gives 6.
				var currentCanvases = new List<Canvas>(FindObjectsOfType<Canvas>());
				if(currentCanvases != null)
                    m_Canvas.sortingOrder = currentCanvases.Max(c => c.sortingOrder) + 1;
			}

			if (m_ChildSelectables.Count == 0) //No options, reset selected object
			{
				D.CoreLog("Setting selected GameObject to null", null);
				EventSystem.current.SetSelectedGameObject(null);
				return;
			}

			foreach (var selectable in m_ChildSelectables)
			{
				if (selectable == null)
				{
					continue;
				}
				Navigation nav = m_Navigations[selectable];
				selectable.navigation = nav;
			}

			// Falls back to the first child found by RefreshNavigation.
			if (m_LastSelected == null)
			{
				var first = m_ChildSelectables.FirstOrDefault();
				if (first != null)
				{
					m_LastSelected = first.gameObject;
				}
			}
			// Selects only when the selection differs, so an already selected child is not
			// selected again.
			if (m_HandleSelection && m_LastSelected != null && EventSystem.current.currentSelectedGameObject != m_LastSelected)
			{
				D.CoreLog("Restoring last selected " + m_LastSelected.name + " for " + gameObject.name + ", currentInputModule: " + EventSystem.current.currentInputModule, null);
				EventSystem.current.SetSelectedGameObject(m_LastSelected);
			}
		}

		protected void RefreshNavigation()
		{
			m_ChildSelectables.Clear();
			// Includes inactive children and any Selectable on this GameObject itself.
			m_ChildSelectables.AddRange(GetComponentsInChildren<Selectable>(true));

			foreach (Selectable selectable in m_ChildSelectables)
			{
				if (!m_Navigations.ContainsKey(selectable))
				{
					m_Navigations.Add(selectable, selectable.navigation);
				}
				else
				{
					m_Navigations[selectable] = selectable.navigation;
				}
			}
		}
	}
}
