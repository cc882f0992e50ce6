/*
 * Runs a scrolling credits screen built from a tab-separated text asset. Start splits the text
 * into lines and groups them into pages by the summed heights of their prefab types, creating one
 * inactive object per page without spawning any lines. While the component is enabled, Update
 * moves the content up each frame, fills each page as it enters a vertical window and deactivates
 * pages that pass above it. Show resets the scroll, fades in, takes focus and starts music. Hide
 * reverses this and raises CreditsEndRolling; it is triggered by the end of the text, a skip key
 * or a full-game restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using GalvoNor;
using GalvoNor.Audio;

using LansaRex;

using Frantics.UIServer;
using Frantics.PELLERIXGameAnalytics;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UIServer
{
	public class CreditsEndRolling : KNBaseEvent
	{

	}

	public class UICredits : SelectableNavigationBase
	{
		private static UICredits m_Instance = null;

		[SerializeField]
		[Tooltip("The content that is rolling.")]
		private GameObject m_Content;

		[SerializeField]
		private RectTransform m_CreditsContainer;

		private RectTransform m_ContentTransform;

		/// <summary>
		/// Start overwrites the inspector value with the summed height of all valid lines, and
		/// Update compares this with the content's anchored y to detect the end.
		/// </summary>
		[SerializeField]
		[Tooltip("y position of content that determines end of credits rolling")]
		private float m_YEndPosition;

		[SerializeField]
		private GameObject m_UIButtonsAvailablePrefab;

		[SerializeField]
		private RawImage m_WinnerRenderImage;

		private RectTransform m_WinnerRenderTransform;

		/// <summary>
		/// Added to the content position every frame without Time.deltaTime, so the scroll per
		/// second grows with the frame rate.
		/// </summary>
		[SerializeField]
		[Range(0, 100)]
		private float m_RollSpeed = 1f;

		public UIButtonsAvailable UIButtonsAvailable { get { return m_UIButtonsAvailable; } }
		private UIButtonsAvailable m_UIButtonsAvailable;

		[SerializeField]
		private float m_ShowFadeDuration = 1f;

		private Coroutine m_HideRoutine = null;

		private float m_YOriginalPos;
		private CanvasGroup m_CanvasGroup;

		private float m_CreditsStartTime;

		[SerializeField]
		private TextAsset m_Credits;
		private string[] m_CreditsSplit;
		private float m_SpawnY;

		/// <summary>
		/// Start skips one line only while this is false, so with the initial true every line is
		/// read.
		/// </summary>
		private bool m_IgnoredFirstLine = true;
		private AudioClipHandle m_MusicHandle;

		[SerializeField] private Animator m_SpritesAnimator;

		[SerializeField] private List<UICreditsObject> m_UIObjects = new List<UICreditsObject>();
		private Dictionary<string, GameObject> m_Prefabs = new Dictionary<string, GameObject>();

		private List<Page> m_Pages = new List<Page>();
		/// <summary>
		/// Serves both as the line height collected per page in Start and as the page height in
		/// Update's visibility test.
		/// </summary>
		private float m_PageSize = 500f;

		public static UICredits Instance {get {return m_Instance;}}

		private struct Page
		{
			public GameObject m_Object;
			public int m_FirstLine;
			public int m_LastLine;
		}

		public override bool IsVisible
		{
			get
			{
				return m_Canvas.isActiveAndEnabled && isActiveAndEnabled;
			}
		}

		protected override void Awake()
		{
			KNEvents.Instance.AddListener<RestartFullGameEvent>(OnRestartGame);
			// Created before base.Awake, showing only the cross hint labeled Skip. It ignores
			// options visibility so it stays on screen with the credits.
			m_UIButtonsAvailable = UnityEngine.Object.Instantiate(m_UIButtonsAvailablePrefab, transform).GetComponent<UIButtonsAvailable>(); //add a UIButtonsAvailable component for credits
			m_UIButtonsAvailable.transform.localPosition = Vector3.zero;
			m_UIButtonsAvailable.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
			m_UIButtonsAvailable.IgnoreOptionsVisibility = true;
			m_UIButtonsAvailable.SetAllButtons(new Dictionary<ButtonsAvailableType, string> {
				{ButtonsAvailableType.CROSS, "BTN_Skip".NapLocalized()}
			});

			base.Awake();

			if (m_Instance == null)
			{
				m_Instance = this;
			}

			m_ContentTransform = m_Content.GetComponent<RectTransform>();
			// Places the content one screen height below its anchor so the credits roll in from
			// the bottom; Show restores the world y stored next.
			m_ContentTransform.anchoredPosition = new Vector2(0, -GetComponent<RectTransform>().rect.height);
			m_YOriginalPos = m_Content.transform.position.y;
			m_CanvasGroup = GetComponent<CanvasGroup>();
			m_CanvasGroup.alpha = 0f;
			enabled = false;
			m_CanvasGroup.blocksRaycasts = false;

			if (m_SpritesAnimator != null)
			{
				m_SpritesAnimator.enabled = false;
			}
			m_WinnerRenderTransform = m_WinnerRenderImage.GetComponent<RectTransform>();
			m_WinnerRenderTransform.Translate(Vector3.down * 800f);

			foreach (UICreditsObject uiObject in m_UIObjects)
			{
				m_Prefabs.Add(uiObject.type, uiObject.gameObject);
			}
		}

		/// <summary>
		/// Creates new line objects on each call, stacking them downward from the page origin by
		/// each instance's height. Empty lines, and lines whose first column names no known prefab,
		/// are logged and take no space.
		/// </summary>
		private void LoadPage(Page page)
		{
			float position = 0f;
			for (int y = page.m_FirstLine; y <= page.m_LastLine; y++)
			{
				string str = m_CreditsSplit[y];
				if (string.IsNullOrEmpty(str) == false)
				{
					string[] data = str.Split('\t');
					//the first data we care about it the type
					if (data == null || data.Length == 0 || string.IsNullOrEmpty(data[0]) || !m_Prefabs.ContainsKey(data[0]))
					{
						Debug.Log("Credits has empty line: " + data.Length + "x" + data[0]);
					}
					else
					{
						//add this credit line
						GameObject line = GameObject.Instantiate(m_Prefabs[data[0]], page.m_Object.transform);

						//populate it with the data
						UICreditsObject uiCreditsObject = line.GetComponent<UICreditsObject>();

						// Columns are type, data, data2, width, height, separated by tabs;
						// missing trailing columns are treated as empty.
						string lineName = data.Length >= 2 ? data[0]+data[1] : data[0];
						// Naming examples: columns Two, Lead, Name give "Lead: Name"; Two, empty,
						// Name give "Name"; One, Title give "OneTitle".
						if (data.Length >= 3 && !string.IsNullOrEmpty(data[2]))
						{
							lineName = string.IsNullOrEmpty(data[1]) ? data[2] : data[1] +": "+data[2];
						}
						line.name = lineName;

						//update line position
						RectTransform lineTransform = line.GetComponent<RectTransform>();
						Vector3 anchoredPosition = lineTransform.localPosition;
						anchoredPosition.y = position;
						lineTransform.localPosition = anchoredPosition;
						position -= lineTransform.sizeDelta.y;
						if (uiCreditsObject)
						{
							uiCreditsObject.data = data.Length >= 2 ? data[1] : String.Empty;
							if (data.Length >= 3 && string.IsNullOrEmpty(data[2]) == false)
							{
								uiCreditsObject.data2 = data[2];
							}
                            else
                            {
                            	uiCreditsObject.data2 = String.Empty;
                            }

							float size = 0f;
                            if (data.Length >= 4 && string.IsNullOrEmpty(data[3]) == false)
							{
								uiCreditsObject.width = float.TryParse(data[3], out size) ? size : 0f;
							}
                            else
                            {
                            	uiCreditsObject.width = 0f;
							}
							
							if (data.Length >= 5 && string.IsNullOrEmpty(data[4]) == false)
							{
								uiCreditsObject.height = float.TryParse(data[4], out size) ? size : 0f;
							}
                            else
                            {
                            	uiCreditsObject.height = 0f;
							}

							uiCreditsObject.Init();
						}
					}
				}
			}
		}

		protected override void Start()
		{
			base.Start();
			// m_SpawnY has not been assigned before this point, so pages are laid out from 0
			// downward.
			m_YEndPosition = m_ContentTransform.rect.height;

			float initialSpawnY = m_SpawnY;
			m_CreditsSplit = m_Credits.text.Split('\n');
			if (m_Credits != null && m_CreditsSplit.Length > 0)
			{
				//does not load gameobjects here, just prepares the data
				int page = 1;
				// The value -1 marks a page that has not yet received its first valid line; that
				// line sets the page's position.
				float startPagePos = -1f;
				float pageYPos = 0f;
				Page uiPage = new Page();
				uiPage.m_Object = new GameObject();
				uiPage.m_FirstLine = 0;
				uiPage.m_Object.transform.SetParent(m_CreditsContainer);
				uiPage.m_Object.SetActive(false);
				for (int i = 0; i < m_CreditsSplit.Length; i++)
				{
					string str = m_CreditsSplit[i];
					if (m_IgnoredFirstLine == false)
					{
						m_IgnoredFirstLine = true;
						continue;
					}

					if (string.IsNullOrEmpty(str) == false)
					{
						string[] data = str.Split('\t');
						//the first data we care about it the type
						if (data == null || data.Length == 0 || string.IsNullOrEmpty(data[0]) || !m_Prefabs.ContainsKey(data[0]))
						{
							Debug.Log("Credits has empty line: " + data.Length + "x" + data[0]);
						}
						else
						{
							RectTransform lineTransform = m_Prefabs[data[0]].GetComponent<RectTransform>();
							if (startPagePos == -1f)
							{
								startPagePos = m_SpawnY;
								pageYPos = 0f;
								uiPage.m_Object.transform.localPosition = new Vector3(lineTransform.localPosition.x, startPagePos,
									0f); //update page position
							}
							m_SpawnY -= lineTransform.sizeDelta.y;
							pageYPos -= lineTransform.sizeDelta.y;

							// A page closes once the total height since the start reaches the next
							// multiple of m_PageSize. With 100-unit lines, the first page ends on
							// the fifth valid line (500), and the next page starts at the
							// following index.
							if (initialSpawnY - m_SpawnY >= m_PageSize * page)
							{
								uiPage.m_LastLine = i;
								m_Pages.Add(uiPage);
								uiPage = new Page();
								uiPage.m_Object = new GameObject();
								uiPage.m_FirstLine = i + 1;
								uiPage.m_Object.transform.SetParent(m_CreditsContainer);
								uiPage.m_Object.SetActive(false);
								startPagePos = -1;
								page++;
							}
						}
					}
				}
				// Whatever lines remain form a final page, even if none of them is valid.
				uiPage.m_LastLine = m_CreditsSplit.Length - 1;
				m_Pages.Add(uiPage);
			}

			m_YEndPosition = initialSpawnY - m_SpawnY;
			Debug.Log("YEnd Position: " + m_YEndPosition);
			Debug.Log("Start Position: " + initialSpawnY);
			Debug.Log("m_SpawnY: " + m_SpawnY);
		}

		protected void Update()
		{
			m_Content.transform.Translate(Vector3.up * m_RollSpeed);

			foreach (Page page in m_Pages)
			{
				float y = page.m_Object.transform.position.y;
				// A page is shown while its top is above -100 and its bottom, taken as m_PageSize
				// lower, is under 1080. For example, a top at 1200 gives a bottom of 700 and stays
				// shown; a top at 1700 gives 1200 and is deactivated. Pages that drop below -100
				// keep their current state.
				if (y > -100f && y - m_PageSize < 1080f)
				{
                    if (page.m_Object.activeSelf == false)
					{
						page.m_Object.SetActive(true);
						LoadPage(page);
					}
				}
				else if (y - m_PageSize > 1080f)
				{
					if (page.m_Object.activeSelf == true)
					{
						page.m_Object.SetActive(false);
					}
				}
			}

			// Once Hide clears blocksRaycasts, the end and skip checks stop, while the pages keep
			// updating.
			if (!m_CanvasGroup.blocksRaycasts)
				return;

			if (m_ContentTransform.anchoredPosition.y >= m_YEndPosition)
			{
				Hide();
			}

			// Circle, X, Escape or Return skip the credits; Hide's guard makes a second call in
			// the same frame return early.
			if (WindowFocusManager.GetKeyDownWithoutModifiers(cachedTransform, PS4ControllerMap.BUTTON_CIRCLE) ||
				WindowFocusManager.GetKeyDownWithoutModifiers(cachedTransform, PS4ControllerMap.BUTTON_X) ||
				WindowFocusManager.GetKeyDown(cachedTransform, KeyCode.Escape) ||
				WindowFocusManager.GetKeyDown(cachedTransform, KeyCode.Return))
			{
				Hide();
			}
		}

		[ContextMenu("Show")]
		public void Show(bool withMusic = true)
		{
			// Restores only the world y, so a repeated Show starts again from the bottom.
			m_Content.transform.position = new Vector3(m_Content.transform.position.x, m_YOriginalPos, m_Content.transform.position.z);

			m_CanvasGroup.DOFade(1f, m_ShowFadeDuration); // Show the credits screen.
			m_CanvasGroup.blocksRaycasts = true;

			enabled = true;
			WindowFocusManager.Instance.PushFocus(this);

			if (m_HideRoutine != null)
			{
				StopCoroutine(m_HideRoutine);
				m_HideRoutine = null;
			}

			m_CreditsStartTime = Time.time;

			if (withMusic)
			{
				if (m_MusicHandle != null)
				{
					AudioHelper.StopAudio(m_MusicHandle);
					m_MusicHandle = null;
				}

				m_MusicHandle = AudioHelper.PlayAudio(AudioList.Sounds.GEN_CREDITS_MUSIC);
			}

			if (m_SpritesAnimator != null)
			{
				m_SpritesAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
				// Sprite children are hidden each time before the animator, running in unscaled
				// time, is enabled.
				foreach (Transform sprite in m_SpritesAnimator.transform.GetChildren())
				{
					sprite.gameObject.SetActive(false);
				}
				m_SpritesAnimator.enabled = true;
			}

			WWSGAHelper.SendMenuScreen(this.GetType().ToString());
		}

		[ContextMenu("Hide")]
		public void Hide()
		{
			// HideCoroutine runs up to its first yield inside StartCoroutine, so the handle
			// returned afterwards overwrites the null it assigns. m_HideRoutine therefore stays
			// set, and later Hide calls return here until Show clears it.
			if (m_HideRoutine != null)
				return;
			m_CanvasGroup.blocksRaycasts = false;
			WindowFocusManager.Instance.PopFocus(this);

			KNEvents.Instance.Raise(new CreditsEndRolling());
			m_HideRoutine = StartCoroutine(HideCoroutine());

			if (m_MusicHandle != null)
			{
				AudioHelper.StopAudio(m_MusicHandle);
			}

			// Reports viewing time since Show in whole seconds, truncated, so 42.7 s reports 42.
			WWSGAHelper.SendCreditsViewed((int)(Time.time - m_CreditsStartTime));
		}

		public void SetWinnerAnimalRenderTexture(RenderTexture renderTexture)
		{
			m_WinnerRenderImage.texture = renderTexture;
		}

		IEnumerator HideCoroutine()
		{
			// The fade runs on its own tween while the component is disabled at once, so the
			// content stops scrolling as it fades out.
			m_CanvasGroup.DOFade(0f, m_ShowFadeDuration);

			if (m_SpritesAnimator != null)
			{
				m_SpritesAnimator.enabled = false;
				foreach (Transform sprite in m_SpritesAnimator.transform.GetChildren())
				{
					sprite.gameObject.SetActive(false);
				}
			}
			enabled = false;
			m_HideRoutine = null;

			yield return null;
		}

		private void OnRestartGame(RestartFullGameEvent e)
		{
			// Hides only when the credits are showing, since enabled is true only between Show and
			// Hide.
			if (enabled)
				Hide();
		}
	}
}
