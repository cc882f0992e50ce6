/*
 * Shows, hides and dims seven controller-button hint objects using two bitmasks: one for which
 * hints are shown and one for which are faded. Every setter and Change/Set method edits a mask and
 * then reapplies it to all seven objects, so the objects mirror the masks. Awake builds the
 * flag-to-object map and the default localized labels, so SetButtonText and
 * SetAllButtons(dictionary) work only after Awake has run. The bar also hides itself while the
 * options screen is open, unless IgnoreOptionsVisibility is set.
 */
using System.Collections.Generic;

using Frantics.UIServer;

using GalvoNor;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Frantics
{
	public class UIButtonsAvailable : BaseGameObject
	{
		[SerializeField] GameObject m_TriangleInfo;
		[SerializeField] public GameObject m_SelectInfo;
		[SerializeField] public GameObject m_CircleInfo;
		[SerializeField] public GameObject m_SquareInfo;
		[SerializeField] public GameObject m_CrossInfo;
		[SerializeField] public GameObject m_L1Info;
		[SerializeField] public GameObject m_R1Info;

		/// <summary>
		/// Records whether the bar was active when the options screen opened, so closing options
		/// reactivates only a bar that this class hid itself.
		/// </summary>
		private bool m_WasVisible = false;
		/// <summary>
		/// When true, options visibility events are ignored and the bar keeps whatever active state
		/// it has.
		/// </summary>
		private bool m_IgnoreOptionsVisibility = false;
		public bool IgnoreOptionsVisibility { get{return m_IgnoreOptionsVisibility;} set{m_IgnoreOptionsVisibility = value;} }

		ButtonsAvailableType m_ButtonsAvailable = ButtonsAvailableType.NONE;

		public ButtonsAvailableType ButtonsAvailable
		{ get{return m_ButtonsAvailable;}
			set{m_ButtonsAvailable = value; RefreshButtonsAvailable();}
		}

		/// <summary>
		/// Independent of m_ButtonsAvailable, so a hidden hint can already be marked faded and will
		/// appear dimmed once it is shown.
		/// </summary>
		ButtonsAvailableType m_ButtonsFaded = ButtonsAvailableType.NONE;

		public ButtonsAvailableType ButtonsFaded
		{
			get{return m_ButtonsFaded;}
			set{m_ButtonsFaded = value; RefreshButtonsFaded();}
		}

		/// <summary>
		/// Holds one entry per single-button flag after Awake, so a lookup with NONE or with a
		/// combined flag finds no key.
		/// </summary>
		private Dictionary<ButtonsAvailableType, GameObject> m_allButtons = new Dictionary<ButtonsAvailableType, GameObject>();

		protected override void Awake()
		{
			base.Awake();

			m_allButtons.Add(ButtonsAvailableType.TRIANGLE, m_TriangleInfo);
			m_allButtons.Add(ButtonsAvailableType.SELECT, m_SelectInfo);
			m_allButtons.Add(ButtonsAvailableType.CIRCLE, m_CircleInfo);
			m_allButtons.Add(ButtonsAvailableType.SQUARE, m_SquareInfo);
			m_allButtons.Add(ButtonsAvailableType.CROSS, m_CrossInfo);
			m_allButtons.Add(ButtonsAvailableType.L1, m_L1Info);
			m_allButtons.Add(ButtonsAvailableType.R1, m_R1Info);

			SetButtonText(ButtonsAvailableType.TRIANGLE, "BTN_ChangeGameMode".NapLocalized());
			SetButtonText(ButtonsAvailableType.SELECT, "BTN_Settings".NapLocalized());
			SetButtonText(ButtonsAvailableType.CIRCLE, "BTN_Back".NapLocalized());
			SetButtonText(ButtonsAvailableType.SQUARE, "BTN_Help".NapLocalized());
			SetButtonText(ButtonsAvailableType.CROSS, "BTN_Select".NapLocalized());
			SetButtonText(ButtonsAvailableType.L1, "BTN_RemoveAI".NapLocalized());
			SetButtonText(ButtonsAvailableType.R1, "BTN_AddAI".NapLocalized());

			KNEvents.Instance.AddListener<UIOptions.VisibilityChanged>(OnOptionsVisibilityChanged);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			KNEvents.Instance.RemoveListener<UIOptions.VisibilityChanged>(OnOptionsVisibilityChanged);
		}

		/// <summary>
		/// Adds or removes only the given bits and then refreshes. For example, with CIRCLE|CROSS
		/// shown, calling with CROSS and false leaves only CIRCLE. A combined flag changes several
		/// buttons at once.
		/// </summary>
		public void ChangeButtonsAvailable(ButtonsAvailableType buttonAvailable, bool available = true)
		{
			if (available)
			{
				m_ButtonsAvailable = m_ButtonsAvailable | buttonAvailable;
			}
			else
			{
				m_ButtonsAvailable = m_ButtonsAvailable & ~buttonAvailable;
			}

			RefreshButtonsAvailable();
		}

		public void ChangeButtonsFaded(ButtonsAvailableType buttonFaded, bool isFaded = true)
		{
			if (isFaded)
			{
				m_ButtonsFaded = m_ButtonsFaded | buttonFaded;
			}
			else
			{
				m_ButtonsFaded = m_ButtonsFaded & ~buttonFaded;
			}

			RefreshButtonsFaded();
		}

		public void SetAllButtons(ButtonsAvailableType buttonAvailable)
		{
			m_ButtonsAvailable = buttonAvailable;
			RefreshButtonsAvailable();
		}

		public void SetAllButtonsFaded(ButtonsAvailableType buttonAvailable)
		{
			m_ButtonsFaded = buttonAvailable;
			RefreshButtonsFaded();
		}

		/// <summary>
		/// True if any bit of the argument is set, so a combined flag is true when at least one of
		/// its buttons is shown; NONE always gives false.
		/// </summary>
		public bool IsButtonAvailable(ButtonsAvailableType buttonAvailable)
		{
			return (m_ButtonsAvailable & buttonAvailable) != 0;
		}

		public bool IsButtonFaded(ButtonsAvailableType buttonFaded)
		{
			return (m_ButtonsFaded & buttonFaded) != 0;
		}


		/// <summary>
		/// The type must be one of the seven single flags registered in Awake, or the dictionary
		/// indexer throws. The text search includes inactive children, so hidden hints can still be
		/// relabeled.
		/// </summary>
		private void SetButtonText(ButtonsAvailableType buttonType, string text)
		{
			m_allButtons[buttonType].GetComponentInChildren<TextMeshProUGUI>(true).SetNapText(text);
		}

		/// <summary>
		/// Shows exactly the keyed buttons and hides the rest. For example, passing only CROSS with
		/// a Skip label leaves the cross hint visible with that text and hides the other six.
		/// </summary>
		public void SetAllButtons(Dictionary<ButtonsAvailableType, string> buttonsAvailableDict)
		{
			//Reset all of them to 0 since we don't want to add to existing ones
			m_ButtonsAvailable = ButtonsAvailableType.NONE;

			foreach (KeyValuePair<ButtonsAvailableType, string> KVP in buttonsAvailableDict)
			{
				m_ButtonsAvailable = m_ButtonsAvailable | KVP.Key;

				SetButtonText(KVP.Key, KVP.Value);
			}

			RefreshButtonsAvailable();
		}

		private void RefreshButtonsAvailable()
		{
			bool trianglePressable = (m_ButtonsAvailable & ButtonsAvailableType.TRIANGLE) != 0;
			bool selectPressable = (m_ButtonsAvailable & ButtonsAvailableType.SELECT) != 0;
			bool circlePressable = (m_ButtonsAvailable & ButtonsAvailableType.CIRCLE) != 0;
			bool squarePressable = (m_ButtonsAvailable & ButtonsAvailableType.SQUARE) != 0;
			bool crossPressable = (m_ButtonsAvailable & ButtonsAvailableType.CROSS) != 0;
			bool L1Pressable = (m_ButtonsAvailable & ButtonsAvailableType.L1) != 0;
			bool R1Pressable = (m_ButtonsAvailable & ButtonsAvailableType.R1) != 0;

			m_TriangleInfo.SetActive(trianglePressable);
			m_SelectInfo.SetActive(selectPressable);
			m_CircleInfo.SetActive(circlePressable);
			m_SquareInfo.SetActive(squarePressable);
			m_CrossInfo.SetActive(crossPressable);
			m_L1Info.SetActive(L1Pressable);
			m_R1Info.SetActive(R1Pressable);
		}

		/// <summary>
		/// Each hint object needs a CanvasGroup; faded hints get alpha 0.3 and all others full
		/// opacity.
		/// </summary>
		private void RefreshButtonsFaded()
		{
			bool trianglePressable = (m_ButtonsFaded & ButtonsAvailableType.TRIANGLE) != 0;
			bool selectPressable = (m_ButtonsFaded & ButtonsAvailableType.SELECT) != 0;
			bool circlePressable = (m_ButtonsFaded & ButtonsAvailableType.CIRCLE) != 0;
			bool squarePressable = (m_ButtonsFaded & ButtonsAvailableType.SQUARE) != 0;
			bool crossPressable = (m_ButtonsFaded & ButtonsAvailableType.CROSS) != 0;
			bool L1Pressable = (m_ButtonsFaded & ButtonsAvailableType.L1) != 0;
			bool R1Pressable = (m_ButtonsFaded & ButtonsAvailableType.R1) != 0;

			m_TriangleInfo.GetComponent<CanvasGroup>().alpha = trianglePressable ? 0.3f : 1f;
			m_SelectInfo.GetComponent<CanvasGroup>().alpha = selectPressable ? 0.3f : 1f;
			m_CircleInfo.GetComponent<CanvasGroup>().alpha = circlePressable ? 0.3f : 1f;
			m_SquareInfo.GetComponent<CanvasGroup>().alpha = squarePressable ? 0.3f : 1f;
			m_CrossInfo.GetComponent<CanvasGroup>().alpha = crossPressable ? 0.3f : 1f;
			m_L1Info.GetComponent<CanvasGroup>().alpha = L1Pressable ? 0.3f : 1f;
			m_R1Info.GetComponent<CanvasGroup>().alpha = R1Pressable ? 0.3f : 1f;
		}

		/// <summary>
		/// Opening options hides an active bar and remembers that it did so. Closing options
		/// restores the bar only if it was hidden here, so an already inactive bar stays inactive.
		/// </summary>
		private void OnOptionsVisibilityChanged(UIOptions.VisibilityChanged e)
		{
			if (m_IgnoreOptionsVisibility)
				return;
			if (e.Visible)
			{
				m_WasVisible = gameObject.activeInHierarchy;
				if (m_WasVisible)
					gameObject.SetActive(false);
			}
			else
			{
				if (m_WasVisible)
					gameObject.SetActive(m_WasVisible);
			}
			
		}
	}
}
